/*
 * Copies a form's ID, template name and page type into public fields. Load keeps the form, then
 * LoadProperties reads the three values; before a load the fields hold Guid.Empty, an empty string
 * and PAGE_INVALID.
 */
using System;
using Microsoft.SharePoint;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class FormProperties
    {
        public Guid ID = Guid.Empty;
        public string TemplateName = string.Empty;
        public PAGETYPE Type = PAGETYPE.PAGE_INVALID;


        #region IPropertySheet Members
        private SPForm _currentForm = null;

        public FormProperties()
        {
        }

        public FormProperties(SPForm form)
        {
            Load(form);
        }

        public void Load(SPForm form)
        {
            _currentForm = form;
            LoadProperties(form);
        }

        public void LoadProperties(SPForm form)
        {
            // A null form throws on this first read, before any field changes.
            ID = form.ID;
            TemplateName = form.TemplateName;
            Type = form.Type;
        }

        public void Update(ContentTypeProperties properties)
        {
        }

        private void UpdateProperties(ContentTypeProperties properties)
        {
        }
        #endregion IPropertySheet Members
    }
}

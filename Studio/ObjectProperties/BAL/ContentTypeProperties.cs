/*
 * Copies a SharePoint content type into plain public fields plus lists of wrappers for its event
 * receivers, fields and workflow associations, and can later add fields another copy has but this
 * one lacks. Load keeps the live content type, copies its scalar settings, then fills the three
 * child lists. Update walks the other copy's fields, matching them to this copy's by internal
 * name, and adds each missing one to the live content type by looking up a site field of the same
 * title in the parent web. Field creation reads the content type saved by Load, so Load (or the
 * SPContentType constructor) must run before Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Publishing;
using System.Web;
using Microsoft.SharePoint.Workflow;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class ContentTypeProperties
    {
        #region Fields
        public string Description = string.Empty;
        public string DisplayFormUrl = string.Empty;
        public string DocumentTemplate = string.Empty;
        public string DocumentTemplateUrl = string.Empty;
        public string EditFormTemplateName = string.Empty;
        public string EditFormUrl = string.Empty;
        public string Group = string.Empty;
        public bool Hidden = false;
        public Guid Id = Guid.Empty;
        public string Name = string.Empty;
        public string NewDocumentControl = string.Empty;
        public string NewFormTemplateName = string.Empty;
        public string NewFormUrl = string.Empty;
        public string ParentContentTypeName = string.Empty;
        public bool ReadOnly = false;
        public bool RequireClientRenderingOnNew = false;
        public string Scope = string.Empty;
        public bool Sealed = false;
        public int Version = 0;
        /// <summary>
        /// Live object saved by Load; CreateChildField adds field links through it and reaches its
        /// parent web, so it must be set before any field is created.
        /// </summary>
        private SPContentType _currentContentType = null;
        /// <summary>
        /// The Load methods only append to these lists and never clear them, so loading the same
        /// instance twice holds each child twice.
        /// </summary>
        public List<EventReceiverProperties> EventReceivers = new List<EventReceiverProperties>();
        public List<FieldProperties> Fields = new List<FieldProperties>();
        public List<WorkflowAssociationProperties> WorkflowAssociations = new List<WorkflowAssociationProperties>();
        #endregion

        #region Constructors
        public ContentTypeProperties()
        {

        }

        public ContentTypeProperties(SPContentType contentType)
        {
            // Fills every field and child list in one step, the same as the parameterless
            // constructor followed by Load.
            Load(contentType);
        }
        #endregion

        #region Methods
        public void Load(SPContentType contentType)
        {
            // Stored first so that the live content type is available to later field creation even
            // if a child load below throws.
            _currentContentType = contentType;
            LoadProperties(contentType);
            LoadChildElements(contentType);
        }

        public void LoadProperties(SPContentType contentType)
        {
            Description = contentType.Description;
            DisplayFormUrl = contentType.DisplayFormUrl;
            DocumentTemplate = contentType.DocumentTemplate;
            DocumentTemplateUrl = contentType.DocumentTemplateUrl;
            EditFormTemplateName = contentType.EditFormTemplateName;
            EditFormUrl = contentType.EditFormUrl;
            Group = contentType.Group;
            Hidden = contentType.Hidden;
            Name = contentType.Name;
            NewDocumentControl = contentType.NewDocumentControl;
            NewFormTemplateName = contentType.NewFormTemplateName;
            NewFormUrl = contentType.NewFormUrl;
            // Only the parent's name is kept, not its id, and reading it needs Parent to be
            // non-null.
            ParentContentTypeName = contentType.Parent.Name;
            ReadOnly = contentType.ReadOnly;
            RequireClientRenderingOnNew = contentType.RequireClientRenderingOnNew;
            Scope = contentType.Scope;
            Sealed = contentType.Sealed;
            Version = contentType.Version;
        }

        public void LoadChildElements(SPContentType contentType)
        {
            LoadEventReceivers(contentType);
            LoadFields(contentType);
            LoadWorkflowAssociations(contentType);
        }

        public void LoadEventReceivers(SPContentType contentType)
        {
            // With no receiver collection the list stays empty rather than the loop throwing.
            if (contentType.EventReceivers != null)            
                foreach (SPEventReceiverDefinition eventReceiver in contentType.EventReceivers)
                    EventReceivers.Add(new EventReceiverProperties(eventReceiver));            
        }

        public void LoadFields(SPContentType contentType)
        {
            // If one field fails to wrap, the fields added before it stay in the list and the rest
            // are skipped; the error is logged with the content type name.
            try
            {
                foreach (SPField field in contentType.Fields)
                    Fields.Add(new FieldProperties(field));
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Fields cannot be loaded", string.Format("list = {0}", contentType.Name));
            }
        }

        /// <summary>
        /// No guard here, so an exception from the collection or a wrapper propagates out of Load.
        /// </summary>
        public void LoadWorkflowAssociations(SPContentType contentType)
        {
            foreach (SPWorkflowAssociation workflowAssociation in contentType.WorkflowAssociations)
                WorkflowAssociations.Add(new WorkflowAssociationProperties(workflowAssociation));
        }

        /// <summary>
        /// The field is found by display name among the parent web's fields, not created; type and
        /// required only go into the log. On any failure the error is logged and null is returned,
        /// so callers cannot tell a missing site field from another error.
        /// </summary>
        private FieldProperties CreateChildField(string displayName, SPFieldType type, bool required)
        {
            Log.WriteElementCreating("Field");
            FieldProperties result = null;
            // The parent web belongs to the caller, so it stays open.
            SPWeb web = _currentContentType.ParentWeb;
            try
            {
                SPField field = web.Fields[displayName];
                _currentContentType.FieldLinks.Add(new SPFieldLink(field));
                result = new FieldProperties(field);
                Fields.Add(result);
                Log.WriteElementCreated("Field");
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Field cannot be created", string.Format("displayName = {0}, type = {1}, required = {2}", displayName, type, required));
            }
            return result;
        }

        /// <summary>
        /// Only fields are brought across; no other setting of the content type is changed.
        /// </summary>
        public void Update(ContentTypeProperties properties)
        {
            Log.WriteElementUpgrading("Content Type");
            UpdateFields(properties);
            Log.WriteElementUpgraded("Content Type");
        }

        public void UpdateFields(ContentTypeProperties properties)
        {
            Log.WriteElementUpgrading("Fields");

            // Example: if the other copy has fields with internal names A and B and this one has
            // only a, A counts as present and only B is added, using its Title.
            foreach (FieldProperties field in properties.Fields)
            {
                // Do we already have that field...
                FieldProperties fieldProperties = GetFieldProperties(field.InternalName);
                if (fieldProperties != null) continue;

                // Ok, we don't have that field, so create it
                CreateChildField(field.Title, field.Type, field.Required);
            }

            Log.WriteElementUpgraded("Fields");
        }

        private void UpdateProperties(ContentTypeProperties properties)
        {

        }

        /// <summary>
        /// Compares lower-cased names, so "Title" and "title" match; the first match wins, and null
        /// is returned when there is none.
        /// </summary>
        private FieldProperties GetFieldProperties(string internalName)
        {
            foreach (FieldProperties field in Fields)
                if (field.InternalName.ToLower() == internalName.ToLower())
                    return field;

            return null;
        }
        #endregion
    }
}

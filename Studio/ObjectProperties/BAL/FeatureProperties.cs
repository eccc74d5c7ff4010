/*
 * Wraps a feature and exposes its definition as a FeatureDefinitionProperties snapshot. The
 * constructor that takes a feature goes through Load, which keeps the feature and then builds that
 * snapshot.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class FeatureProperties
    {
        public FeatureDefinitionProperties Definition = null;


        #region IPropertySheet Members
        private SPFeature _currentFeature = null;

        public FeatureProperties()
        {
        }

        public FeatureProperties(SPFeature feature)
        {
            Load(feature);
        }

        public void Load(SPFeature feature)
        {
            _currentFeature = feature;
            LoadProperties(feature);
        }

        public void LoadProperties(SPFeature feature)
        {
            // When the feature has no definition, Definition is left as it was, which is null for
            // a new instance; a null feature throws here.
            if (feature.Definition != null)
                Definition = new FeatureDefinitionProperties(feature.Definition);
        }

        public void LoadChildElements()
        {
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

/*
 * Holds one name and text value pair. FieldProperties fills a list of these from a field's extra
 * members and later writes each one back as a custom property.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Navigation;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
  public class SpecificProperty
  {
    public string PropertyName = string.Empty;
    public string Value = string.Empty;

    public SpecificProperty() { }

    public SpecificProperty(string propertyName, string value)
    {
      PropertyName = propertyName;
      Value = value;
    }
  }
}

/*
 * Takes a snapshot of an SPFeatureDefinition's settings into public fields that can be written to
 * and read back from XML. Both constructors can be used: the one taking a definition runs Load,
 * which keeps the definition and then copies its values, while the parameterless one leaves every
 * field at its default. The XML serializer skips the Version field itself, so the value is carried
 * as text through VersionText.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Navigation;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
  public class FeatureDefinitionProperties
  {
    public bool ActivateOnDefault = false;
    public bool AlwaysForceInstall = false;
    public bool AutoActivateInCentralAdmin = false;
    public string DefaultResourceFile = string.Empty;
    public string DisplayName = string.Empty;
    public bool Hidden = false;
    public Guid Id = Guid.Empty;
    public string Name = string.Empty;
    public string ReceiverAssembly = string.Empty;
    public string ReceiverClass = string.Empty;
    /// <summary>
    /// Holds -1 cast to SPFeatureScope until LoadProperties copies the definition's real scope.
    /// </summary>
    public SPFeatureScope Scope = (SPFeatureScope)(-1);
    public Guid SolutionId = Guid.Empty;
    public SPObjectStatus Status = SPObjectStatus.Disabled;
    public string TypeName = string.Empty;
    /// <summary>
    /// Stays null until Load runs. The XML serializer cannot write a Version (its parts are
    /// read-only), so the file carries it as text through VersionText.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public Version Version = null;

    [System.Xml.Serialization.XmlElement("Version")]
    public string VersionText
    {
      // Returns null when no version is loaded, otherwise the dotted form, for example 1.0.0.0.
      get { return Version == null ? null : Version.ToString(); }
      // Null clears Version; any other text is parsed by the Version constructor, so "2.1" gives
      // major 2 and minor 1, and text that is not a version throws.
      set { Version = value == null ? null : new Version(value); }
    }

    private SPFeatureDefinition _currentFeature = null;

    public FeatureDefinitionProperties() { }

    public FeatureDefinitionProperties(SPFeatureDefinition feature)
    {
      Load(feature);
    }

    public void Load(SPFeatureDefinition feature)
    {
      _currentFeature = feature;

      LoadProperties(feature);
      LoadChildElements(feature);
    }

    public void LoadProperties(SPFeatureDefinition feature)
    {
      ActivateOnDefault = feature.ActivateOnDefault;
      AlwaysForceInstall = feature.AlwaysForceInstall;
      AutoActivateInCentralAdmin = feature.AutoActivateInCentralAdmin;
      DefaultResourceFile = feature.DefaultResourceFile;
      DisplayName = feature.DisplayName;
      Hidden = feature.Hidden;
      Id = feature.Id;
      Name = feature.Name;
      ReceiverAssembly = feature.ReceiverAssembly;
      ReceiverClass = feature.ReceiverClass;
      Scope = feature.Scope;
      SolutionId = feature.SolutionId;
      Status = feature.Status;
      TypeName = feature.TypeName;
      // This copy is what VersionText turns into text when the object is serialized.
      Version = feature.Version;
    }

    public void LoadChildElements(SPFeatureDefinition feature)
    {
      // Note: nothing exists for now
    }

    public void Update(ContentTypeProperties properties)
    {
    }

    private void UpdateProperties(ContentTypeProperties properties)
    {
    }
  }
}

/*
 * Mirrors an SPField as a serializable set of values and writes such a set back onto a live field.
 * Building from an SPField stores it in _currentField and copies its well-known settings into the
 * public fields. It then uses reflection to gather the field's other readable, writable and
 * serializable members into SpecificProperties. Update is called on an instance built that way,
 * with a second instance holding the target values. It writes the changed common settings, the
 * lookup target and the FieldRefs schema, then applies the specific properties as custom
 * properties. Lookup lists are stored by title where an ID can be resolved, through
 * LookupListName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using System.Reflection;
using Microsoft.SharePoint.Administration;
using System.Xml;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Navigation;
using System.Runtime.Serialization;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
  public class FieldProperties
  {
    public string AggregationFunction = string.Empty;
    public Nullable<bool> AllowDeletion = false;
    public bool AllowMultipleValues = false;
    public string[] FieldReferences;
    public bool CanBeDeleted = false;
    public bool CanToggleHidden = false;
    public string DefaultFormula = string.Empty;
    public string DefaultValue = string.Empty;
    public object DefaultValueTyped = null;
    public string Description = string.Empty;
    public string DisplaySize = string.Empty;
    public string Group = string.Empty;
    public bool Hidden = false;
    public Guid ID = Guid.Empty;
    public bool Indexed = false;
    public bool NoCrawl = false;
    public bool ReadOnlyField = false;
    public string RelatedField = string.Empty;
    public bool Required = false;
    public string StaticName = string.Empty;
    public string Title = string.Empty;
    public string InternalName = string.Empty;
    public SPFieldType Type = SPFieldType.Invalid;
    public string TypeAsString = string.Empty;
    public int Version = 0;
    public Nullable<bool> ShowInDisplayForm = false;
    public Nullable<bool> ShowInEditForm = false;
    public Nullable<bool> ShowInNewForm = false;
    public Nullable<bool> ShowInVersionHistory = false;
    public Nullable<bool> ShowInListSettings = false;
    public Nullable<bool> ShowInViewForms = false;
    public string LookupField = string.Empty;
    public string LookupListTitle = string.Empty;
    /// <summary>
    /// Name and value pairs for members of the field's runtime type that are not already among the
    /// public fields of this class; filled by LoadSpecificProperties.
    /// </summary>
    public List<SpecificProperty> SpecificProperties = new List<SpecificProperty>();
    public string FieldTypeName = string.Empty;
    /// <summary>
    /// Parameter names of the first constructor that reflection returns for the field's runtime
    /// type, recorded at load time alongside FieldTypeName.
    /// </summary>
    public List<string> ConstructorParamsFieldNames = new List<string>();

    /// <summary>
    /// Set only by Load. UpdateProperties, UpdateSpecificProperties and LookupListName all read it,
    /// so they need an instance built from a live field.
    /// </summary>
    private Microsoft.SharePoint.SPField _currentField = null;

    public FieldProperties() { }

    public FieldProperties(Microsoft.SharePoint.SPField field)
    {
      Load(field);
    }

    private void Load(Microsoft.SharePoint.SPField field)
    {
      _currentField = field;

      LoadCommonProperties(field);
      LoadSpecificProperties(field);
    }

    private void LoadSpecificProperties(Microsoft.SharePoint.SPField field)
    {
      System.Collections.Generic.List<string> SPFieldCommonProperties = new System.Collections.Generic.List<string>();

      // Prepare a list of the SPField common properties (to avoid display them twice, with a custom value)
      foreach (FieldInfo fieldInfo in this.GetType().GetFields())
        SPFieldCommonProperties.Add(fieldInfo.Name);

      // Get the specific properties
      foreach (PropertyInfo propertyInfo in field.GetType().GetProperties())
      {
        if (!propertyInfo.CanRead || !propertyInfo.CanWrite) continue; // not both readable and writable
        // The comparison with these names is case-sensitive, so only an exact match such as Title
        // is skipped.
        if (SPFieldCommonProperties.Contains(propertyInfo.Name)) continue; // common properties, not display

        // Only values of serializable types are kept.
        if (!propertyInfo.PropertyType.IsSerializable) continue;


        // Each value is read by name through the field's GetProperty, so the pair holds the text
        // that call returns, not the typed property value.
        SpecificProperties.Add(new SpecificProperty(propertyInfo.Name, field.GetProperty(propertyInfo.Name)));
      }
      // Public fields of the runtime type get the same treatment, minus the read-write test, which
      // fields do not need.
      foreach (FieldInfo fieldInfo in field.GetType().GetFields())
      {
        if (SPFieldCommonProperties.Contains(fieldInfo.Name)) continue;
        if (!fieldInfo.FieldType.IsSerializable) continue;

        SpecificProperties.Add(new SpecificProperty(fieldInfo.Name, field.GetProperty(fieldInfo.Name)));
      }
    }

    private void UpdateSpecificProperties(FieldProperties properties)
    {
      Log.WriteElementUpgrading("Specific Properties");
      try
      {
        // Each pair becomes a custom property of the field, and one Update commits them all. The
        // first exception skips the remaining pairs and the Update, and is only logged.
        foreach (SpecificProperty property in properties.SpecificProperties)
          _currentField.SetCustomProperty(property.PropertyName, property.Value);
        _currentField.Update();
      }
      catch (Exception ex)
      {
        Log.WriteException(ex, "Cannot apply a property", string.Empty);
      }
      Log.WriteElementUpgraded("Specific Properties");
    }

    private void LoadCommonProperties(Microsoft.SharePoint.SPField field)
    {
      AggregationFunction = field.AggregationFunction;
      AllowDeletion = field.AllowDeletion;
      // Only user fields have AllowMultipleValues read here; for other types it keeps its default
      // of false.
      if (field.Type == SPFieldType.User) AllowMultipleValues = ((SPFieldUser)field).AllowMultipleValues;
      CanBeDeleted = field.CanBeDeleted;
      CanToggleHidden = field.CanToggleHidden;
      DefaultFormula = field.DefaultFormula;
      DefaultValue = field.DefaultValue;
      DefaultValueTyped = field.DefaultValueTyped;
      Description = field.Description;
      DisplaySize = field.DisplaySize;
      FieldReferences = field.FieldReferences;
      Group = field.Group;
      Hidden = field.Hidden;
      ID = field.Id;
      Indexed = field.Indexed;
      NoCrawl = field.NoCrawl;
      ReadOnlyField = field.ReadOnlyField;
      RelatedField = field.RelatedField;
      Required = field.Required;
      StaticName = field.StaticName;
      Title = field.Title;
      InternalName = field.InternalName;
      Type = field.Type;
      TypeAsString = field.TypeAsString;
      Version = field.Version;
      ShowInDisplayForm = field.ShowInDisplayForm;
      ShowInEditForm = field.ShowInEditForm;
      ShowInListSettings = field.ShowInListSettings;
      ShowInNewForm = field.ShowInNewForm;
      ShowInVersionHistory = field.ShowInVersionHistory;
      ShowInViewForms = field.ShowInViewForms;
      // The assembly-qualified name of the runtime type, not TypeAsString, so a subclass is named
      // together with its assembly.
      FieldTypeName = field.GetType().AssemblyQualifiedName;
      // GetConstructors returns only public constructors; a type with none leaves
      // ConstructorParamsFieldNames empty.
      if (field.GetType().GetConstructors().Length > 0)
      {
        System.Reflection.ParameterInfo[] parameterInfos = field.GetType().GetConstructors()[0].GetParameters();
        foreach (System.Reflection.ParameterInfo parameterInfo in parameterInfos)
          ConstructorParamsFieldNames.Add(parameterInfo.Name);
      }

      if (field.Type == SPFieldType.Lookup)
      {
        SPFieldLookup fieldLookup = (SPFieldLookup)field;
        LookupField = fieldLookup.LookupField;
        // LookupListName turns a list ID into that list's title and normalizes the Docs, Self and
        // UserInfo keywords, so the stored value is readable text.
        LookupListTitle = LookupListName(fieldLookup.LookupList);
      }
    }

    public void Update(FieldProperties properties)
    {
      Log.WriteElementUpgrading(string.Format("Field (title = {0})", properties.Title));

      // Common settings are written and committed before the custom properties. Each step catches
      // and logs its own failures, so a failure in one does not stop the other.
      UpdateProperties(properties);
      UpdateSpecificProperties(properties);

      Log.WriteElementUpgraded("Field");
    }

    private void UpdateProperties(FieldProperties properties)
    {
      Log.WriteElementUpgrading("Properties");
      try
      {
        // Each setting is assigned only when it differs from the target, and nothing is saved
        // until the Update after the lookup block.
        if (_currentField.AggregationFunction != properties.AggregationFunction) _currentField.AggregationFunction = properties.AggregationFunction;
        if (_currentField.AllowDeletion != properties.AllowDeletion) _currentField.AllowDeletion = properties.AllowDeletion;
        if (_currentField.DefaultFormula != properties.DefaultFormula) _currentField.DefaultFormula = properties.DefaultFormula;
        // A null DefaultValue in the target leaves the field's default untouched, whereas the
        // other settings are copied whenever they differ, null included.
        if (properties.DefaultValue != null && _currentField.DefaultValue != properties.DefaultValue) _currentField.DefaultValue = properties.DefaultValue;
        if (_currentField.Description != properties.Description) _currentField.Description = properties.Description;
        if (_currentField.DisplaySize != properties.DisplaySize) _currentField.DisplaySize = properties.DisplaySize;
        if (_currentField.Group != properties.Group) _currentField.Group = properties.Group;
        if (_currentField.Hidden != properties.Hidden) _currentField.Hidden = properties.Hidden;
        if (_currentField.Indexed != properties.Indexed) _currentField.Indexed = properties.Indexed;
        if (_currentField.NoCrawl != properties.NoCrawl) _currentField.NoCrawl = properties.NoCrawl;
        if (_currentField.ReadOnlyField != properties.ReadOnlyField) _currentField.ReadOnlyField = properties.ReadOnlyField;
        if (_currentField.RelatedField != properties.RelatedField) _currentField.RelatedField = properties.RelatedField;
        if (_currentField.Required != properties.Required) _currentField.Required = properties.Required;
        if (_currentField.StaticName != properties.StaticName) _currentField.StaticName = properties.StaticName;
        if (_currentField.Title != properties.Title) _currentField.Title = properties.Title;
        if (_currentField.ShowInDisplayForm != properties.ShowInDisplayForm) _currentField.ShowInDisplayForm = properties.ShowInDisplayForm;
        if (_currentField.ShowInEditForm != properties.ShowInEditForm) _currentField.ShowInEditForm = properties.ShowInEditForm;
        if (_currentField.ShowInNewForm != properties.ShowInNewForm) _currentField.ShowInNewForm = properties.ShowInNewForm;
        if (_currentField.ShowInVersionHistory != properties.ShowInVersionHistory) _currentField.ShowInVersionHistory = (bool)properties.ShowInVersionHistory;
        if (_currentField.ShowInListSettings != properties.ShowInListSettings) _currentField.ShowInListSettings = properties.ShowInListSettings;
        if (_currentField.ShowInViewForms != properties.ShowInViewForms) _currentField.ShowInViewForms = properties.ShowInViewForms;
        // Uses the target's Type, not the live field's. The cast to SPFieldLookup below throws for
        // a non-lookup field; the inner catch logs it and the rest continues.
        if (properties.Type == SPFieldType.Lookup)
        {
          try
          {

            var lookupField = ((SPFieldLookup)_currentField);
            // Both sides pass through LookupListName, so an ID on the field and a title in the
            // target compare equal when they name the same list.
            if (LookupListName(lookupField.LookupList) != properties.LookupListTitle)
            {
              // The keywords Docs/Self/UserInfo are assigned directly; any other title is looked
              // up in the parent web and that list's ID is used.
              if (new[] { "Docs", "Self", "UserInfo" }.Contains(LookupListName(properties.LookupListTitle)))
                lookupField.LookupList = LookupListName(properties.LookupListTitle);
              else
                lookupField.LookupList = _currentField.ParentList.ParentWeb.Lists[LookupListName(properties.LookupListTitle)].ID.ToString();
            }
            // Applied even when the list did not change, but skipped if resolving the list threw.
            if (lookupField.LookupField != properties.LookupField) lookupField.LookupField = properties.LookupField;
          }
          catch (Exception ex)
          {
            Log.WriteException(ex, "Cannot change LookupList", string.Format("LookupListTitle = {0}", LookupListTitle));
          }
        }
        // Commits all the common settings in one call before the schema is rewritten below.
        _currentField.Update();

        // Manage the field references
        if (properties.FieldReferences != null)
        {
          Log.WriteElementUpgrading("Field References");

          XmlDocument xmlDoc = new XmlDocument();
          // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
          // schema.
          xmlDoc.XmlResolver = null;
          xmlDoc.LoadXml(_currentField.SchemaXml);

          Log.Write("Remove existing FieldRefs and replace with the new one");

          // Collect the existing FieldRefs elements
          List<XmlNode> nodesToDelete = new List<XmlNode>();
          // FirstChild is taken as the element at the root of SchemaXml. Its direct FieldRefs
          // children are collected first, because removing nodes while walking ChildNodes would
          // shift the live list.
          foreach (XmlNode node in xmlDoc.FirstChild.ChildNodes)
          {
            if (node.Name == "FieldRefs")
            {
              nodesToDelete.Add(node);
            }
          }
          // Remove them
          foreach (XmlNode node in nodesToDelete)
            xmlDoc.FirstChild.RemoveChild(node);

          // Prepare the new FieldRefs to insert
          XmlElement fieldRefsElement = xmlDoc.CreateElement("FieldRefs");
          xmlDoc.FirstChild.AppendChild(fieldRefsElement);

          // One FieldRef is written per name, in order, so ["A","B"] gives two FieldRef elements
          // with Name A and Name B.
          foreach (string fieldRef in properties.FieldReferences)
          {
            XmlElement newFieldRef = xmlDoc.CreateElement("FieldRef");
            newFieldRef.SetAttribute("Name", fieldRef);
            fieldRefsElement.AppendChild(newFieldRef);
          }

          // The schema was read after the first Update, so the earlier changes are already part of
          // the XML written back here.
          _currentField.SchemaXml = xmlDoc.InnerXml;
          _currentField.Update();

          Log.WriteElementUpgraded("Field References");
        }
      }
      catch (Exception ex)
      {
        // A failure ends the writes at that point; changes already committed by an earlier Update
        // stay.
        Log.WriteException(ex, "Cannot update field", string.Empty);
      }
      Log.WriteElementUpgraded("Properties");
    }

    /// <summary>
    /// Keywords are matched case-insensitively and returned in fixed casing, so "DOCS" gives
    /// "Docs". Text that parses as a GUID gives that list's title in the parent web. Anything else
    /// is returned unchanged, including a GUID with no matching list or a field with no parent
    /// list, because the catch swallows every exception.
    /// </summary>
    private string LookupListName(string listNameOrID)
    {
      string lowerListNameOrID = listNameOrID.ToLower();

      if (lowerListNameOrID == "docs") return "Docs";
      if (lowerListNameOrID == "self") return "Self";
      if (lowerListNameOrID == "userinfo") return "UserInfo";

      try
      {
        Guid id = new Guid(lowerListNameOrID);
        return _currentField.ParentList.ParentWeb.Lists[id].Title;
      }
      catch
      {
        return (listNameOrID);
      }
    }
  }
}

// Stand-in for the server object model: site and list columns, field links and content types, kept
// in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.SharePoint
{
    public class SPField
    {
        private readonly Dictionary<string, object> _customProperties = new Dictionary<string, object>();

        /// <summary>A new column of the named type for the collection; it is stored by SPFieldCollection.Add.</summary>
        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            SPFieldType type;
            Type = Enum.TryParse(typeName, true, out type) ? type : SPFieldType.Invalid;
            TypeAsString = typeName;
            Title = displayName;
            InternalName = StaticName = fields.NewInternalName(displayName);
            ParentList = fields._list;
            Id = Guid.NewGuid();
            Version = 1;
            AllowDeletion = CanBeDeleted = CanToggleHidden = true;
            AggregationFunction = DefaultFormula = Description = DisplaySize = Group = RelatedField = string.Empty;
            SchemaXml = string.Format("<Field Type=\"{0}\" Name=\"{1}\" DisplayName=\"{2}\" />", typeName, InternalName, System.Security.SecurityElement.Escape(displayName));
        }

        public string AggregationFunction { get; set; }
        public bool? AllowDeletion { get; set; }
        public string DefaultFormula { get; set; }
        public string DefaultValue { get; set; }
        public string Description { get; set; }
        public string DisplaySize { get; set; }
        public string Group { get; set; }
        public bool Hidden { get; set; }
        public bool Indexed { get; set; }
        public bool NoCrawl { get; set; }
        public bool ReadOnlyField { get; set; }
        public string RelatedField { get; set; }
        public bool Required { get; set; }
        public string StaticName { get; set; }
        public string Title { get; set; }
        public bool? ShowInDisplayForm { get; set; }
        public bool? ShowInEditForm { get; set; }
        public bool? ShowInNewForm { get; set; }
        public bool ShowInVersionHistory { get; set; }
        public bool? ShowInListSettings { get; set; }
        public bool? ShowInViewForms { get; set; }
        public string SchemaXml { get; set; }

        public bool CanBeDeleted { get; internal set; }
        public bool CanToggleHidden { get; internal set; }
        /// <summary>
        /// Returns the DefaultValue string as it is; SharePoint's DefaultValueTyped converts it to
        /// the field's type, such as a number for a Number column.
        /// </summary>
        public object DefaultValueTyped { get { return DefaultValue; } }

        /// <summary>The names of the FieldRef elements under FieldRefs in SchemaXml, or null when there are none.</summary>
        public string[] FieldReferences
        {
            get
            {
                XmlDocument schema = new XmlDocument();
                schema.LoadXml(SchemaXml);
                string[] names = schema.SelectNodes("/Field/FieldRefs/FieldRef/@Name").Cast<XmlNode>().Select(n => n.Value).ToArray();
                return names.Length == 0 ? null : names;
            }
        }

        public Guid Id { get; private set; }
        public string InternalName { get; internal set; }
        public SPFieldType Type { get; private set; }
        public string TypeAsString { get; private set; }
        public int Version { get; private set; }
        public SPList ParentList { get; internal set; }

        public string GetProperty(string propertyName)
        {
            object value;
            return _customProperties.TryGetValue(propertyName, out value) && value != null ? value.ToString() : null;
        }

        public void SetCustomProperty(string propertyName, object propertyValue) { _customProperties[propertyName] = propertyValue; }

        /// <summary>
        /// Does nothing, since changes to the column take effect at once in memory; in SharePoint,
        /// Update saves the column's schema changes.
        /// </summary>
        public void Update() { }
    }

    public class SPFieldLookup : SPField
    {
        public SPFieldLookup(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
            LookupList = LookupField = string.Empty;
        }

        public string LookupList { get; set; }
        public string LookupField { get; set; }
        public bool AllowMultipleValues { get; set; }
    }

    public class SPFieldUser : SPFieldLookup
    {
        public SPFieldUser(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }
    }

    public class SPFieldCollection : IEnumerable
    {
        internal List<SPField> Items = new List<SPField>();
        internal readonly SPWeb _web;
        internal readonly SPList _list;

        internal SPFieldCollection(SPWeb web, SPList list)
        {
            _web = web;
            _list = list;
        }

        /// <summary>By title or internal name.</summary>
        public SPField this[string strDisplayName]
        {
            get
            {
                SPField field = Items.FirstOrDefault(f => string.Equals(f.Title, strDisplayName, StringComparison.OrdinalIgnoreCase));
                return field ?? GetFieldByInternalName(strDisplayName);
            }
        }

        public int Count { get { return Items.Count; } }

        public string Add(string strDisplayName, SPFieldType type, bool bRequired)
        {
            string typeName = type.ToString();
            SPField field = type == SPFieldType.User ? new SPFieldUser(this, typeName, strDisplayName)
                : type == SPFieldType.Lookup ? new SPFieldLookup(this, typeName, strDisplayName)
                : new SPField(this, typeName, strDisplayName);
            field.Required = bRequired;
            return Add(field);
        }

        public string Add(SPField field)
        {
            field.InternalName = NewInternalName(field.InternalName);
            field.ParentList = _list;
            Items.Add(field);
            return field.InternalName;
        }

        public string AddLookup(string displayName, Guid lookupListId, bool bRequired)
        {
            SPFieldLookup field = new SPFieldLookup(this, SPFieldType.Lookup.ToString(), displayName);
            field.LookupList = lookupListId.ToString();
            field.LookupField = "Title";
            field.Required = bRequired;
            return Add(field);
        }

        public SPField GetFieldByInternalName(string strName)
        {
            return Farm.Find(Items, f => f.InternalName, strName);
        }

        /// <summary>The display name without spaces or signs, numbered when the collection holds it already.</summary>
        internal string NewInternalName(string displayName)
        {
            // Letters and digits are kept and the rest dropped, so "Due Date" gives DueDate and a
            // second "Due Date" gives DueDate1. SharePoint instead encodes such characters, as in
            // Due_x0020_Date.
            string name = new string(displayName.Where(char.IsLetterOrDigit).ToArray());
            if (name.Length == 0) name = "Field";
            string candidate = name;
            for (int i = 1; Items.Any(f => string.Equals(f.InternalName, candidate, StringComparison.OrdinalIgnoreCase)); i++)
                candidate = name + i;
            return candidate;
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>Only the types that the sample farm uses are named, with Lookup and User.</summary>
    public enum SPFieldType
    {
        Invalid = 0,
        Integer = 1,
        Text = 2,
        Note = 3,
        DateTime = 4,
        Counter = 5,
        Choice = 6,
        Lookup = 7,
        Boolean = 8,
        Number = 9,
        Computed = 12,
        User = 20,
    }

    public class SPFieldLink
    {
        internal SPField _field;

        public SPFieldLink(SPField field) { _field = field; }
    }

    public class SPFieldLinkCollection
    {
        private readonly SPContentType _contentType;

        internal SPFieldLinkCollection(SPContentType contentType) { _contentType = contentType; }

        /// <summary>Puts the linked column among the content type's fields.</summary>
        public void Add(SPFieldLink fieldLink)
        {
            if (!_contentType.Fields.Items.Contains(fieldLink._field)) _contentType.Fields.Items.Add(fieldLink._field);
        }
    }

    public class SPContentType
    {
        /// <summary>A new content type that starts with its parent's fields.</summary>
        public SPContentType(SPContentType parentContentType, SPContentTypeCollection parentCollection, string name)
        {
            Parent = parentContentType ?? this;
            ParentWeb = parentCollection._web;
            Name = name;
            Description = DisplayFormUrl = DocumentTemplate = DocumentTemplateUrl = EditFormTemplateName = EditFormUrl = NewDocumentControl = NewFormTemplateName = NewFormUrl = string.Empty;
            Group = Parent.Group ?? string.Empty;
            Scope = ParentWeb.ServerRelativeUrl;
            Version = 1;
            Fields = new SPFieldCollection(ParentWeb, null);
            if (parentContentType != null) Fields.Items.AddRange(parentContentType.Fields.Items);
            FieldLinks = new SPFieldLinkCollection(this);
            EventReceivers = new SPEventReceiverDefinitionCollection(SPEventHostType.ContentType);
            WorkflowAssociations = new Workflow.SPWorkflowAssociationCollection();
        }

        public string Description { get; internal set; }
        public string DisplayFormUrl { get; internal set; }
        public string DocumentTemplate { get; internal set; }
        public string DocumentTemplateUrl { get; internal set; }
        public string EditFormTemplateName { get; internal set; }
        public string EditFormUrl { get; internal set; }
        public string Group { get; internal set; }
        public bool Hidden { get; internal set; }
        public string Name { get; private set; }
        public string NewDocumentControl { get; internal set; }
        public string NewFormTemplateName { get; internal set; }
        public string NewFormUrl { get; internal set; }
        public SPContentType Parent { get; private set; }
        public bool ReadOnly { get; internal set; }
        public bool RequireClientRenderingOnNew { get; internal set; }
        public string Scope { get; private set; }
        public bool Sealed { get; internal set; }
        public int Version { get; private set; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        public Workflow.SPWorkflowAssociationCollection WorkflowAssociations { get; private set; }
        public SPWeb ParentWeb { get; private set; }
        public SPFieldLinkCollection FieldLinks { get; private set; }
    }

    public class SPContentTypeCollection : IEnumerable
    {
        internal List<SPContentType> Items = new List<SPContentType>();
        internal readonly SPWeb _web;

        internal SPContentTypeCollection(SPWeb web) { _web = web; }

        public SPContentType this[string name]
        {
            get { return Farm.Find(Items, c => c.Name, name); }
        }

        public int Count { get { return Items.Count; } }

        public SPContentType Add(SPContentType contentType)
        {
            if (Items.Any(c => string.Equals(c.Name, contentType.Name, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("The content type " + contentType.Name + " already exists.");
            Items.Add(contentType);
            return contentType;
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public struct SPContentTypeId
    {
        /// <summary>
        /// Nothing sets this field, so it stays null and every id compares equal to Empty and to
        /// each other; the real struct is built from a content type id string.
        /// </summary>
        private string _value;

        public static readonly SPContentTypeId Empty;

        public static bool operator ==(SPContentTypeId leftId, SPContentTypeId rightId)
        {
            return string.Equals(leftId._value ?? string.Empty, rightId._value ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        public static bool operator !=(SPContentTypeId leftId, SPContentTypeId rightId) { return !(leftId == rightId); }

        public override bool Equals(object o) { return o is SPContentTypeId && this == (SPContentTypeId)o; }

        public override int GetHashCode() { return (_value ?? string.Empty).ToLowerInvariant().GetHashCode(); }
    }
}

// Stand-in for the server object model: lists, items, views, files and list templates, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPList
    {
        internal string _rootFolder;
        internal SPRoleAssignmentCollection _ownAssignments;

        internal SPList(SPWeb web, string title, string description, string rootFolder, int templateType, Guid featureId)
        {
            ParentWeb = web;
            Title = title;
            Description = description;
            _rootFolder = rootFolder.Trim('/');
            BaseTemplate = (SPListTemplateType)templateType;
            TemplateFeatureId = featureId;
            ID = Guid.NewGuid();
            ReadSecurity = 1;
            AllowDeletion = EnableAttachments = EnableFolderCreation = OnQuickLaunch = true;
            Fields = new SPFieldCollection(web, this);
            ContentTypes = new SPContentTypeCollection(web);
            EventReceivers = new SPEventReceiverDefinitionCollection(SPEventHostType.List);
            Views = new SPViewCollection(this);
            WorkflowAssociations = new Workflow.SPWorkflowAssociationCollection();
            Items = new SPListItemCollection();
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public bool AllowDeletion { get; set; }
        public bool AllowMultiResponses { get; set; }
        public bool ContentTypesEnabled { get; set; }
        public bool EnableAssignToEmail { get; set; }
        public bool EnableAttachments { get; set; }
        public bool EnableDeployingList { get; set; }
        public bool EnableDeployWithDependentList { get; set; }
        public bool EnableFolderCreation { get; set; }
        public bool EnableMinorVersions { get; set; }
        public bool EnableModeration { get; set; }
        public bool EnableSchemaCaching { get; set; }
        public bool EnableSyndication { get; set; }
        public bool EnableVersioning { get; set; }
        public bool ForceCheckout { get; set; }
        public bool Hidden { get; set; }
        public bool IrmEnabled { get; set; }
        public bool IrmExpire { get; set; }
        public bool IrmReject { get; set; }
        public int MajorVersionLimit { get; set; }
        public int MajorWithMinorVersionsLimit { get; set; }
        public bool NoCrawl { get; set; }
        public bool OnQuickLaunch { get; set; }
        public bool Ordered { get; set; }
        public bool ShowUser { get; set; }

        public int Version { get; internal set; }
        public bool AllowEveryoneViewItems { get; internal set; }
        public SPListTemplateType BaseTemplate { get; private set; }
        public Guid ID { get; private set; }
        public int ReadSecurity { get; internal set; }
        public bool RequestAccessEnabled { get; internal set; }
        public Guid TemplateFeatureId { get; private set; }

        /// <summary>Server-relative URL of the default view.</summary>
        public string DefaultViewUrl
        {
            get { return DefaultView == null ? string.Empty : ParentWeb.ServerRelativeUrl.TrimEnd('/') + "/" + DefaultView.Url; }
        }

        public bool HasUniqueRoleAssignments { get { return _ownAssignments != null; } }
        public SPView DefaultView { get { return Views.Items.FirstOrDefault(v => v.DefaultView) ?? Views.Items.FirstOrDefault(); } }
        public SPWeb ParentWeb { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; private set; }
        public SPViewCollection Views { get; private set; }
        public Workflow.SPWorkflowAssociationCollection WorkflowAssociations { get; private set; }
        public SPListItemCollection Items { get; private set; }

        /// <summary>Its own assignments, or its site's (not to be changed here) while it inherits.</summary>
        public SPRoleAssignmentCollection RoleAssignments { get { return _ownAssignments ?? ParentWeb.RoleAssignments.Inherited(); } }

        /// <summary>
        /// Does nothing, since settings take effect once set; SharePoint's Update saves the list's
        /// changed properties.
        /// </summary>
        public void Update() { }

        public void BreakRoleInheritance(bool copyRoleAssignments)
        {
            if (_ownAssignments == null) _ownAssignments = ParentWeb.RoleAssignments.CopyIf(copyRoleAssignments);
        }

        public void ResetRoleInheritance() { _ownAssignments = null; }
    }

    public class SPListCollection : IEnumerable
    {
        internal List<SPList> Items = new List<SPList>();
        private readonly SPWeb _web;

        internal SPListCollection(SPWeb web) { _web = web; }

        public SPList this[string title]
        {
            get { return Farm.Find(Items, l => l.Title, title); }
        }

        public SPList this[Guid uniqueID]
        {
            get
            {
                SPList list = Items.FirstOrDefault(l => l.ID == uniqueID);
                if (list == null) throw new ArgumentException("No list with id " + uniqueID);
                return list;
            }
        }

        public int Count { get { return Items.Count; } }

        /// <summary>Creates a list at the site-relative folder url, with a default view "All Items".</summary>
        public Guid Add(string title, string description, string url, string strFeatureId, int templateType, string docTemplateType)
        {
            if (Items.Any(l => string.Equals(l.Title, title, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("A list named " + title + " already exists.");
            SPList list = new SPList(_web, title, description, url, templateType, new Guid(strFeatureId));
            list.Views.Add("All Items", new StringCollection(), string.Empty, 30, true, true, SPViewCollection.SPViewType.Html, false);
            Items.Add(list);
            return list.ID;
        }

        /// <summary>
        /// fetchMetadata is ignored; the list comes from the in-memory collection either way.
        /// </summary>
        public SPList GetList(Guid uniqueID, bool fetchMetadata) { return this[uniqueID]; }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPListItem
    {
        internal SPListItem(SPFile file) { File = file; }

        internal Publishing.PublishingPage _page;

        public SPFile File { get; private set; }
    }

    public class SPListItemCollection : IEnumerable
    {
        internal List<SPListItem> Items = new List<SPListItem>();

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPListTemplate
    {
        internal SPListTemplate(int type, Guid featureId)
        {
            Type = (SPListTemplateType)type;
            FeatureId = featureId;
        }

        public Guid FeatureId { get; private set; }
        public SPListTemplateType Type { get; private set; }
    }

    /// <summary>The list templates of the farm file, the same on every site.</summary>
    public class SPListTemplateCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() { return Farm.Templates.GetEnumerator(); }
    }

    /// <summary>
    /// No members are declared, unlike SharePoint's enum, which names types such as GenericList and
    /// DocumentLibrary; here a template type exists only as a cast number.
    /// </summary>
    public enum SPListTemplateType
    {
    }

    public class SPView
    {
        private readonly SPList _list;
        private bool _defaultView;

        internal SPView(SPList list, string title, string url, SPViewCollection.SPViewType type)
        {
            _list = list;
            Title = title;
            Url = url;
            Type = type.ToString().ToUpperInvariant();
            ID = Guid.NewGuid();
            ViewFields = new SPViewFieldCollection();
            Aggregations = AggregationsStatus = Formats = GroupByFooter = GroupByHeader = Query = RowLimitExceeded = Toolbar = ViewBody = ViewData = ViewEmpty = ViewFooter = ViewHeader = ImageUrl = ToolbarTemplateName = string.Empty;
            ToolbarType = "Standard";
        }

        public string Aggregations { get; set; }
        public string AggregationsStatus { get; set; }
        public SPContentTypeId ContentTypeId { get; set; }

        /// <summary>Making a view the default takes the flag from the list's other views.</summary>
        public bool DefaultView
        {
            get { return _defaultView; }
            set
            {
                if (value) foreach (SPView view in _list.Views.Items) view._defaultView = false;
                _defaultView = value;
            }
        }

        public bool DefaultViewForContentType { get; set; }
        public string Formats { get; set; }
        public string GroupByFooter { get; set; }
        public string GroupByHeader { get; set; }
        public bool Hidden { get; set; }
        public bool IncludeRootFolder { get; set; }
        public bool MobileDefaultView { get; set; }
        public bool MobileView { get; set; }
        public bool Paged { get; set; }
        public string Query { get; set; }
        public uint RowLimit { get; set; }
        public string RowLimitExceeded { get; set; }
        public SPViewScope Scope { get; set; }
        public string Title { get; set; }
        public string Toolbar { get; set; }
        public string ViewBody { get; set; }
        public string ViewData { get; set; }
        public string ViewEmpty { get; set; }
        public string ViewFooter { get; set; }
        public string ViewHeader { get; set; }

        public Guid ID { get; private set; }
        public string ImageUrl { get; private set; }
        public bool RequiresClientIntegration { get; private set; }
        public string ToolbarTemplateName { get; private set; }
        public string ToolbarType { get; private set; }
        public string Type { get; private set; }

        /// <summary>Site-relative URL of the view page, below the list's folder.</summary>
        public string Url { get; private set; }
        public SPViewFieldCollection ViewFields { get; private set; }

        /// <summary>
        /// Does nothing; SharePoint's Update saves the changed view.
        /// </summary>
        public void Update() { }
    }

    public class SPViewCollection : IEnumerable
    {
        internal List<SPView> Items = new List<SPView>();
        private readonly SPList _list;

        internal SPViewCollection(SPList list) { _list = list; }

        public SPView Add(string strViewName, StringCollection strCollViewFields, string strQuery, uint iRowLimit, bool bPaged, bool bMakeViewDefault, SPViewType type, bool bPersonalView)
        {
            // bPersonalView is ignored, so every view is shared; in SharePoint, true makes a
            // personal view. The page name keeps only the view name's letters and digits, so "All
            // Items" gives AllItems.aspx.
            string file = new string(strViewName.Where(char.IsLetterOrDigit).ToArray()) + ".aspx";
            SPView view = new SPView(_list, strViewName, _list._rootFolder + "/" + file, type);
            foreach (string field in strCollViewFields) view.ViewFields.Add(field);
            view.Query = strQuery;
            view.RowLimit = iRowLimit;
            view.Paged = bPaged;
            Items.Add(view);
            if (bMakeViewDefault) view.DefaultView = true;
            return view;
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }

        public enum SPViewType
        {
            Html, Grid, Calendar, Recurrence, Chart, Gantt,
        }
    }

    public class SPViewFieldCollection : IEnumerable
    {
        private readonly List<string> _fields = new List<string>();

        public void Add(string strField) { _fields.Add(strField); }

        public void DeleteAll() { _fields.Clear(); }

        public IEnumerator GetEnumerator() { return _fields.GetEnumerator(); }
    }

    public enum SPViewScope
    {
        Default = 0,
    }

    public class SPForm
    {
        public Guid ID { get; private set; }
        public string TemplateName { get; private set; }
        public PAGETYPE Type { get; private set; }
    }

    public enum PAGETYPE
    {
        /// <summary>
        /// Only the invalid value is declared; SharePoint's enum also names the display, edit and
        /// new form types.
        /// </summary>
        PAGE_INVALID = -1,
    }

    public class SPFile
    {
        internal string _url;
        internal List<WebPartPages.WebPart> _webParts = new List<WebPartPages.WebPart>();

        internal SPFile(string url, string title, SPFileLevel level)
        {
            _url = url;
            Title = title;
            Level = level;
            CharSetName = "utf-8";
        }

        public string CharSetName { get; internal set; }
        public string Title { get; internal set; }
        public SPFileLevel Level { get; internal set; }

        /// <summary>
        /// Both methods set Published from any level and drop the comment; SharePoint keeps such
        /// comments in the file's version history.
        /// </summary>
        public void Publish(string comment) { Level = SPFileLevel.Published; }

        public void Approve(string comment) { Level = SPFileLevel.Published; }
    }

    public class SPFileCollection : IEnumerable
    {
        internal List<SPFile> Items = new List<SPFile>();

        public int Count { get { return Items.Count; } }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public enum SPFileLevel : byte
    {
        Published = 1,
        Draft = 2,
        Checkout = 255,
    }
}

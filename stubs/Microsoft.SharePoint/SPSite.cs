// Stand-in for the server object model: a plain in-memory farm, loaded from the file that FARM_FILE
// names (see Farm.cs), written from the calls the project makes. It is not the server program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        internal string _url;
        internal string _requestUrl;
        internal SPWeb _rootWeb;
        internal SPUserCollection _users = new SPUserCollection();
        internal SPGroupCollection _groups;
        internal SPUser _systemAccount;
        internal List<Publishing.PageLayout> _layouts = new List<Publishing.PageLayout>();

        private SPSite() { }

        internal static SPSite Create(string url)
        {
            SPSite site = new SPSite();
            site._url = site._requestUrl = url.TrimEnd('/');
            site._groups = new SPGroupCollection(site);
            site._systemAccount = site._users.Add("system", "System Account");
            return site;
        }

        /// <summary>Finds the site collection whose URL starts the given one (longest match, ignoring case).</summary>
        public SPSite(string requestUrl)
        {
            // Each SPSite opened here shares the found site's webs, users, groups and layouts by
            // reference, so a change made through one instance shows at once through every other;
            // in SharePoint, separately opened SPSite objects hold their own copies.
            SPSite site = Farm.FindSite(requestUrl);
            _url = site._url;
            _requestUrl = requestUrl;
            _rootWeb = site._rootWeb;
            _users = site._users;
            _groups = site._groups;
            _systemAccount = site._systemAccount;
            _layouts = site._layouts;
        }

        public string Url { get { return _url; } }
        public SPWeb RootWeb { get { return _rootWeb; } }
        public SPUser SystemAccount { get { return _systemAccount; } }
        public SPWebCollection AllWebs { get { return new SPWebCollection(_rootWeb.SelfAndDescendants(), null); } }

        /// <summary>The deepest site at the URL this object was opened with.</summary>
        public SPWeb OpenWeb()
        {
            return _rootWeb.SelfAndDescendants().Where(w => Farm.UrlStarts(_requestUrl, w.Url)).OrderBy(w => w.Url.Length).Last();
        }

        /// <summary>
        /// Does nothing in this stub, unlike SharePoint, where Dispose closes the site collection
        /// and frees its unmanaged resources.
        /// </summary>
        public void Dispose() { }
    }

    public class SPWeb : IDisposable
    {
        internal SPSite _site;
        internal SPWeb _parent;
        internal string _name;
        internal List<SPWeb> _children = new List<SPWeb>();
        internal SPRoleAssignmentCollection _ownAssignments;
        internal List<SPRoleDefinition> _ownDefinitions;
        private readonly bool _exists = true;

        internal SPWeb(SPSite site, SPWeb parent, string name)
        {
            _site = site;
            _parent = parent;
            _name = name;
            ID = Guid.NewGuid();
            Title = AlternateCssUrl = Description = SiteLogoUrl = SiteLogoDescription = CustomMasterUrl = MasterUrl = string.Empty;
            Language = 1033;
            WebTemplate = "STS#0";
            QuickLaunchEnabled = true;
            AllowRssFeeds = true;
            Navigation = new Navigation.SPNavigation(this);
            Lists = new SPListCollection(this);
            Fields = new SPFieldCollection(this, null);
            ContentTypes = new SPContentTypeCollection(this);
            RoleDefinitions = new SPRoleDefinitionCollection(this);
            EventReceivers = new SPEventReceiverDefinitionCollection(SPEventHostType.Web);
            Features = new SPFeatureCollection();
            Files = new SPFileCollection();
            if (parent == null)
            {
                _ownAssignments = new SPRoleAssignmentCollection();
                _ownDefinitions = new List<SPRoleDefinition>();
            }
            else parent._children.Add(this);
        }

        private SPWeb() { _exists = false; }

        internal static SPWeb Missing() { return new SPWeb(); }

        public string Title { get; set; }
        public bool AllowAutomaticASPXPageIndexing { get; set; }
        public string AlternateCssUrl { get; set; }
        public string Description { get; set; }
        public bool PresenceEnabled { get; set; }
        public bool QuickLaunchEnabled { get; set; }
        public string SiteLogoUrl { get; set; }
        public string SiteLogoDescription { get; set; }
        public bool SyndicationEnabled { get; set; }
        public bool TreeViewEnabled { get; set; }

        public Guid ID { get; private set; }
        public bool AllowRssFeeds { get; internal set; }
        public bool EffectivePresenceEnabled { get { return PresenceEnabled; } }
        public bool EventHandlersEnabled { get { return EventReceivers.Count > 0; } }
        public uint Language { get; internal set; }
        public string CustomMasterUrl { get; internal set; }
        public string MasterUrl { get; internal set; }
        public string WebTemplate { get; internal set; }
        public string Name { get { return _name; } }
        public bool Exists { get { return _exists; } }

        /// <summary>Path below the site collection, "" for the root site.</summary>
        internal string SiteRelativePath { get { return _parent == null ? string.Empty : (_parent.SiteRelativePath + "/" + _name).TrimStart('/'); } }
        public string Url { get { return SiteRelativePath.Length == 0 ? _site.Url : _site.Url + "/" + SiteRelativePath; } }
        public string ServerRelativeUrl { get { return new Uri(Url).AbsolutePath; } }

        public SPSite Site { get { return _site; } }
        /// <summary>
        /// Always the site collection's system account in this stub; in SharePoint it is the user
        /// of the current request.
        /// </summary>
        public SPUser CurrentUser { get { return _site.SystemAccount; } }
        public Navigation.SPNavigation Navigation { get; private set; }

        /// <summary>The groups that hold a role assignment on this site.</summary>
        public SPGroupCollection Groups
        {
            get
            {
                SPGroupCollection groups = new SPGroupCollection(_site);
                foreach (SPRoleAssignment assignment in RoleAssignments)
                    if (assignment.Member is SPGroup) groups.Items.Add((SPGroup)assignment.Member);
                return groups;
            }
        }

        public SPGroupCollection SiteGroups { get { return _site._groups; } }
        public SPUserCollection SiteUsers { get { return _site._users; } }
        public SPFieldCollection Fields { get; private set; }
        public SPListCollection Lists { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }
        public SPRoleDefinitionCollection RoleDefinitions { get; private set; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; private set; }
        public SPFeatureCollection Features { get; private set; }
        public SPFileCollection Files { get; private set; }
        public SPWebCollection Webs { get { return new SPWebCollection(_children, this); } }
        public SPListTemplateCollection ListTemplates { get { return new SPListTemplateCollection(); } }

        public bool HasUniqueRoleAssignments { get { return _ownAssignments != null; } }
        public bool HasUniqueRoleDefinitions { get { return _ownDefinitions != null; } }

        /// <summary>Its own assignments, or its parent's (not to be changed here) while it inherits.</summary>
        public SPRoleAssignmentCollection RoleAssignments { get { return _ownAssignments ?? _parent.RoleAssignments.Inherited(); } }

        internal List<SPRoleDefinition> DefinitionList { get { return _ownDefinitions ?? _parent.DefinitionList; } }

        /// <summary>
        /// Does nothing in this stub, where property changes take effect in memory at once;
        /// SharePoint writes them to the content database only when Update is called.
        /// </summary>
        public void Update() { }

        public void BreakRoleInheritance(bool copyRoleAssignments)
        {
            if (_ownAssignments == null) _ownAssignments = _parent.RoleAssignments.CopyIf(copyRoleAssignments);
        }

        public void ResetRoleInheritance()
        {
            if (_parent != null) _ownAssignments = null;
        }

        /// <summary>
        /// The scope argument is ignored in this stub; SharePoint uses it to choose shared or
        /// per-user personalization of the page's web parts.
        /// </summary>
        public WebPartPages.SPLimitedWebPartManager GetLimitedWebPartManager(string pageUrl, System.Web.UI.WebControls.WebParts.PersonalizationScope scope)
        {
            foreach (SPList list in Lists)
                foreach (SPListItem item in list.Items)
                    if (item.File != null && string.Equals(item.File._url.Trim('/'), pageUrl.Trim('/'), StringComparison.OrdinalIgnoreCase))
                        return new WebPartPages.SPLimitedWebPartManager(this, item.File);
            throw new FileNotFoundException("No page at " + pageUrl);
        }

        internal IEnumerable<SPWeb> SelfAndDescendants()
        {
            yield return this;
            foreach (SPWeb child in _children)
                foreach (SPWeb web in child.SelfAndDescendants()) yield return web;
        }

        /// <summary>
        /// Does nothing in this stub, unlike SharePoint, where disposing an SPWeb frees the
        /// resources it holds.
        /// </summary>
        public void Dispose() { }
    }

    public class SPWebCollection : IEnumerable
    {
        private readonly List<SPWeb> _webs;
        private readonly SPWeb _parent;

        internal SPWebCollection(IEnumerable<SPWeb> webs, SPWeb parent)
        {
            _webs = webs.ToList();
            _parent = parent;
        }

        /// <summary>The site at that URL below the site collection ("" or "/" is the root), or one whose Exists is false.</summary>
        public SPWeb this[string strUrl]
        {
            get
            {
                string path = strUrl.Trim('/');
                if (_parent != null) path = (_parent.SiteRelativePath + "/" + path).Trim('/');
                SPWeb web = _webs.FirstOrDefault(w => string.Equals(w.SiteRelativePath, path, StringComparison.OrdinalIgnoreCase));
                return web ?? SPWeb.Missing();
            }
        }

        public int Count { get { return _webs.Count; } }

        /// <summary>
        /// bConvertIfThere is ignored in this stub, which throws whenever the name is taken;
        /// SharePoint uses it to turn an existing folder of that name into a site.
        /// </summary>
        public SPWeb Add(string strWebUrl, string strTitle, string strDescription, uint nLCID, string strWebTemplate, bool useUniquePermissions, bool bConvertIfThere)
        {
            if (_parent._children.Any(w => string.Equals(w.Name, strWebUrl, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("A site already exists at " + strWebUrl);
            SPWeb web = new SPWeb(_parent._site, _parent, strWebUrl);
            web.Title = strTitle;
            web.Description = strDescription;
            web.Language = nLCID;
            web.WebTemplate = strWebTemplate;
            if (useUniquePermissions) web.BreakRoleInheritance(false);
            _webs.Add(web);
            return web;
        }

        public IEnumerator GetEnumerator() { return _webs.GetEnumerator(); }
    }
}

/*
 * Copies a SharePoint site into a tree of plain objects, and writes such a tree back onto another
 * site. Loading copies the site's settings into public fields and builds child models for its
 * content types, lists, subsites, event receivers, features, fields, files, groups, group role
 * assignments and role definitions, recursing into every subsite. Update takes a model loaded from
 * a source site and applies it to the site this instance was loaded from. It writes settings
 * first, then groups, role definitions, role assignments, content types, lists, fields, subsites
 * and navigation, matching children by name, title, internal name or URL and creating the missing
 * ones. Each instance keeps its loaded site object as the target of every write, and a static list
 * collects the lists created by all instances.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;


namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    /// <summary>
    /// A model can be an update target only after Load has run, through the SPWeb constructor,
    /// because every write goes through the stored site object. A model built with the
    /// parameterless constructor has no site, but it can still be passed as the source, since
    /// Update reads the source's public fields and child lists.
    /// </summary>
    public class WebProperties
    {
        // Web properties
        #region Web properties

        public string Title = string.Empty;
        /// <summary>
        /// Taken from the loaded site. UpdateProperties never writes it back, so a target keeps its
        /// own identity.
        /// </summary>
        public Guid ID = Guid.Empty;
        public bool AllowAutomaticASPXPageIndexing = false;
        public bool AllowRssFeeds = false;
        public string AlternateCssUrl = string.Empty;
        public string Description = string.Empty;
        public bool EffectivePresenceEnabled = false;
        public bool EventHandlersEnabled = false;
        public bool HasUniqueRoleAssignments = false;
        public bool HasUniqueRoleDefinitions = false;
        /// <summary>
        /// Filled from SPWeb.Language. It is only used when a missing subsite is created, where it
        /// becomes that subsite's locale.
        /// </summary>
        public uint LocaleID = 0;
        public string CustomMasterUrl = string.Empty;
        public string MasterUrl = string.Empty;
        public string Name = string.Empty;
        /// <summary>
        /// Stays null until LoadProperties wraps the site's navigation. UpdateNavigation
        /// dereferences it on both the target and the source.
        /// </summary>
        public NavigationProperties Navigation = null;
        public bool PresenceEnabled = false;
        public bool QuickLaunchEnabled = false;
        public string RootFolder = string.Empty;
        public string SiteLogoUrl = string.Empty;
        public string SiteLogoDescription = string.Empty;
        public bool SyndicationEnabled = false;
        public bool TreeViewEnabled = false;
        /// <summary>
        /// The full URL as read from the site. Subsites are matched by Name, not by this value.
        /// </summary>
        public string Url = string.Empty;
        /// <summary>
        /// Read on load and passed to CreateWeb as the template for a missing subsite. An existing
        /// site's template is never changed.
        /// </summary>
        public string WebTemplate = string.Empty;



        /// <summary>
        /// The site this model was loaded from. Load sets it before any child is loaded, and every
        /// Update, Create and Get helper below reads or writes through it.
        /// </summary>
        SPWeb _currentWeb = null;

        #endregion

        // Child properties
        #region Child properties
        public List<ListProperties> Lists = new List<ListProperties>();
        /// <summary>
        /// Each entry is a fully loaded model of one subsite and holds that subsite's own site
        /// object, so this list mirrors the whole hierarchy below the site. CreateWeb appends new
        /// subsites to it.
        /// </summary>
        public List<WebProperties> Webs = new List<WebProperties>();
        public List<ContentTypeProperties> ContentTypes = new List<ContentTypeProperties>();
        public List<EventReceiverProperties> EventReceivers = new List<EventReceiverProperties>();
        public List<FeatureProperties> Features = new List<FeatureProperties>();
        public List<FieldProperties> Fields = new List<FieldProperties>();
        public List<FileProperties> Files = new List<FileProperties>();
        public List<GroupProperties> Groups = new List<GroupProperties>();
        public List<RoleDefinitionProperties> RoleDefinitions = new List<RoleDefinitionProperties>();
        /// <summary>
        /// After a load this holds only the assignments whose member is a group. Assignments made
        /// during an update are appended, even those that ended up with no bindings.
        /// </summary>
        public List<RoleAssignmentProperties> RoleAssignments = new List<RoleAssignmentProperties>();


        /// <summary>
        /// Static, so all instances share it: every list that CreateList makes, on any site in the
        /// tree, is appended here.
        /// </summary>
        public static List<SPList> newLists = new List<SPList>();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public WebProperties()
        {
        }

        /// <summary>
        /// Constructor(SPWeb web)
        /// </summary>
        /// <param name="web">SPWeb</param>
        public WebProperties(SPWeb web)
        {
            // Loads eagerly: settings and every child collection, including all subsites below
            // this one.
            Load(web);
        }

        #endregion

        /// <summary>
        /// Update("web" property content)
        /// </summary>
        /// <param name="web">SPWeb</param>
        public void Update(SPWeb web)
        {
            // The entire source tree, with its subsites, is loaded into memory before any change
            // is written to this instance's site.
            Update(new WebProperties(web));
        }
        /// <summary>
        /// Update("web" property content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        public void Update(WebProperties properties)
        {
            // Settings are applied before children because UpdateProperties may reset permission
            // inheritance, and the role assignment step depends on that state.
            Log.WriteElementUpgrading(string.Format("Web (title = {0})", properties.Title));
            UpdateProperties(properties);
            UpdateChildElements(properties);
            Log.WriteElementUpgraded("Web");
        }


        /// <summary>
        /// Update("web" properties content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateProperties(WebProperties properties)
        {
            // Only these ten settings are written back. ID, Name, Url, the master page URLs,
            // locale, template and the RSS and event handler flags are loaded but not applied.
            Log.WriteElementUpgrading("Properties");
            _currentWeb.Title = properties.Title;
            _currentWeb.AllowAutomaticASPXPageIndexing = properties.AllowAutomaticASPXPageIndexing;
            _currentWeb.AlternateCssUrl = properties.AlternateCssUrl;
            _currentWeb.Description = properties.Description;
            _currentWeb.PresenceEnabled = properties.PresenceEnabled;
            _currentWeb.QuickLaunchEnabled = properties.QuickLaunchEnabled;
            _currentWeb.SiteLogoUrl = properties.SiteLogoUrl;
            _currentWeb.SiteLogoDescription = properties.SiteLogoDescription;
            _currentWeb.SyndicationEnabled = properties.SyndicationEnabled;
            _currentWeb.TreeViewEnabled = properties.TreeViewEnabled;
            // When the source inherits permissions, the target's own assignments are discarded
            // before the child steps run, and the role assignment step leaves it inheriting.
            if (!properties.HasUniqueRoleAssignments) // if we are inherited from parent, then reset to parent
                _currentWeb.ResetRoleInheritance();
            // Commits the settings above to the content database. Without it the assignments stay
            // only on the in-memory site object.
            _currentWeb.Update();
            Log.WriteElementUpgraded("Properties");
        }

        /// <summary>
        /// Update("web" child elements content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateChildElements(WebProperties properties)
        {
            // Groups and role definitions come before role assignments because assignments look
            // both up by name on the site. Creating them first lets those lookups find the new
            // ones and not fall back to a permission match or an auto-created group.
            UpdateGroups(properties);
            UpdateRoleDefinitions(properties);
            UpdateRoleAssignments(properties);
            UpdateContentTypes(properties);
            UpdateLists(properties);
            UpdateEventReceivers(properties);
            UpdateFeatures(properties);
            UpdateFields(properties);
            UpdateFiles(properties);
            UpdateChildWebs(properties);
            UpdateNavigation(properties);
        }

        /// <summary>
        /// Update("web" navigation element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateNavigation(WebProperties properties)
        {
            // Passes the source's navigation model to this site's navigation model. Both were
            // filled by LoadProperties.
            Navigation.Update(properties.Navigation);
        }

        /// <summary>
        /// Update("web" lists element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateLists(WebProperties properties)
        {
            Log.WriteElementUpgrading("lists");

            foreach (ListProperties listProperties in properties.Lists)
            {
                // A list is neither matched nor created without a default view, because its URL is
                // derived from that view.
                if (listProperties.DefaultView == null) continue;  // if there is no list view, we dont create list

                // Normalises the view URL to the list's folder URL. For example
                // "/Lists/Tasks/AllItems.aspx" is lowercased, loses its leading slash to give
                // "lists/tasks/allitems.aspx", and is cut at the last slash to give "lists/tasks".
                // GetListProperties and CreateList apply the same steps, so both sides compare
                // equal forms.
                string defaultViewUrl = listProperties.DefaultView.Url.ToLower();
                if (defaultViewUrl.StartsWith("/")) defaultViewUrl = defaultViewUrl.Remove(0, 1);
                if (defaultViewUrl.Contains(".aspx")) defaultViewUrl = defaultViewUrl.Remove(defaultViewUrl.LastIndexOf("/"));

                // A target list matches when its title or its normalised URL equals the source's,
                // both compared case-insensitively. The first list in load order that matches
                // wins.
                ListProperties webListProperties = GetListProperties(listProperties.Title, defaultViewUrl);

                if (webListProperties != null)
                {
                    webListProperties.Update(listProperties);
                }
                else
                {
                    if (listProperties.DefaultView == null) continue;  // if there is no list view, we dont create list
                    // The raw view URL is passed on, and CreateList normalises it itself. The new
                    // list starts with no role assignments, and the following Update brings over
                    // the source list's content.
                    ListProperties newListProperties = CreateList(listProperties.Title, listProperties.Description, listProperties.DefaultView.Url, listProperties.TemplateFeatureId, listProperties.BaseTemplate);
                    newListProperties.Update(listProperties);
                }
            }
            Log.WriteElementUpgraded("Lists");
        }


        /// <summary>
        /// Update("web" childwebs element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateChildWebs(WebProperties properties)
        {
            Log.WriteElementUpgrading("Webs");

            // Each child model's Update runs this same sequence on its own subsite, so the whole
            // source hierarchy is walked depth first.
            foreach (WebProperties childWebProperties in properties.Webs)
            {
                // Subwebs are matched by Name, the URL that CreateWeb would use for a missing one.
                WebProperties webChildWebProperties = GetWebProperties(childWebProperties.Name);
                if (webChildWebProperties != null)
                {
                    // The matched child model already holds its own subsite object from the load,
                    // so its Update writes to that subsite and not to this one.
                    webChildWebProperties.Update(childWebProperties);
                }
                else
                {
                    // The source's HasUniqueRoleAssignments becomes the new subsite's
                    // useUniquePermissions. After CreateWeb loads the new site, Update applies the
                    // rest, including its own subsites.
                    WebProperties newWebProperties = CreateWeb(childWebProperties.Name, childWebProperties.Title, childWebProperties.Description, childWebProperties.LocaleID, childWebProperties.WebTemplate, childWebProperties.HasUniqueRoleAssignments);
                    newWebProperties.Update(childWebProperties);
                }
            }
            Log.WriteElementUpgraded("Webs");
        }

        /// <summary>
        /// Update("web" eventreceivers element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateEventReceivers(WebProperties properties)
        {
            Log.WriteElementUpgrading("event receivers");
            Log.Write("== Not implemented ==");
            Log.WriteElementUpgraded("Event receivers");

        }

        /// <summary>
        /// Update("web" features element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateFeatures(WebProperties properties)
        {
            Log.WriteElementUpgrading("features");
            Log.Write("== Not implemented ==");
            Log.WriteElementUpgraded("Features");
        }


        /// <summary>
        /// Update("web" fields element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateFields(WebProperties properties)
        {
            Log.WriteElementUpgrading("fields");

            foreach (FieldProperties fieldProperties in properties.Fields)
            {
                // Fields are matched by internal name. A new field is created under the source's
                // internal name, so a later run finds it.
                FieldProperties webFieldProperties = GetFieldProperties(fieldProperties.InternalName);
                if (webFieldProperties != null)
                {
                    webFieldProperties.Update(fieldProperties);
                }
                else
                {
                    // Only the internal name, type and required are given at creation; the title
                    // and the remaining settings come from the Update that follows.
                    FieldProperties newFieldProperties = CreateField(fieldProperties.InternalName, fieldProperties.Type, fieldProperties.Required);
                    newFieldProperties.Update(fieldProperties);
                }
            }
            Log.WriteElementUpgraded("Fields");
        }

        /// <summary>
        /// Update("web" files element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateFiles(WebProperties properties)
        {
            Log.WriteElementUpgrading("files");
            Log.Write("== Not implemented ==");
            Log.WriteElementUpgraded("Files");
        }

        /// <summary>
        /// Update("web" groups element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateGroups(WebProperties properties)
        {
            Log.WriteElementUpgrading("Groups");
            foreach (GroupProperties groupProperties in properties.Groups)
            {
                // Compares against groups loaded from SPWeb.Groups, case-insensitively. A group
                // that exists in the site collection but has no role on this site is not found
                // here, and CreateGroup then reuses it.
                GroupProperties webGroupProperties = GetGroupProperties(groupProperties.Name);
                if (webGroupProperties != null)
                {
                    webGroupProperties.Update(groupProperties);
                }
                else
                {
                    // Owner and default user are passed as null, so CreateGroup substitutes the
                    // site collection's system account for both.
                    GroupProperties newGroupProperties = CreateGroup(groupProperties.Name, null, null, groupProperties.Description);
                    newGroupProperties.Update(groupProperties);
                }
            }
            Log.WriteElementUpgraded("Groups");
        }

        /// <summary>
        /// Update("web" roledefinitions element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateRoleDefinitions(WebProperties properties)
        {
            Log.WriteElementUpgrading("Role definitions");
            foreach (RoleDefinitionProperties roleDefinitionProperties in properties.RoleDefinitions)
            {
                // Role definitions are matched by name, case-insensitively, against the
                // definitions loaded from this site.
                RoleDefinitionProperties webRoleDefinitionProperties = GetRoleDefinitionProperties(roleDefinitionProperties.Name);
                if (webRoleDefinitionProperties != null)
                {
                    webRoleDefinitionProperties.Update(roleDefinitionProperties);
                }
                else
                {
                    // Only the name and description are set at creation. The following Update
                    // brings over the rest, such as permissions.
                    RoleDefinitionProperties newRoleDefinitionProperties = CreateRoleDefinition(roleDefinitionProperties.Name, roleDefinitionProperties.Description);
                    newRoleDefinitionProperties.Update(roleDefinitionProperties);
                }
            }
            Log.WriteElementUpgraded("Role definitions");
        }

        /// <summary>
        /// Compares principals by ID. An inherited assignment does not count: UpdateRoleAssignment
        /// breaks inheritance without copying, which drops it.
        /// </summary>
        private bool RoleAssignmentContainsPrincipal(SPPrincipal principal)
        {
            // A site that inherits reports no assignment of its own, so the caller creates one,
            // and that creation breaks inheritance.
            if (!_currentWeb.HasUniqueRoleAssignments) return false;
            foreach (SPRoleAssignment ra in _currentWeb.RoleAssignments)
            {
                // A null principal never matches, so for it the method falls through to false.
                if (principal != null && ra.Member != null && ra.Member.ID == principal.ID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Update("web" roleassignments element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateRoleAssignments(WebProperties properties)
        {
            Log.WriteElementUpgrading("Role assignments");
            // A site that inherits carries its parent's assignments, which this site then inherits
            // as well (UpdateProperties made it inherit).
            if (properties.HasUniqueRoleAssignments)
                foreach (RoleAssignmentProperties roleAssignmentProperties in properties.RoleAssignments)
                {
                    // GetGroup creates a missing group before the check, so the principal passed
                    // here is the site collection group with that name.
                    if (RoleAssignmentContainsPrincipal( GetGroup(roleAssignmentProperties.MemberGroupName)))
                        UpdateRoleAssignment(roleAssignmentProperties.MemberGroupName, roleAssignmentProperties.RoleDefinitionBindings);
                    else
                        CreateRoleAssignment(roleAssignmentProperties.MemberGroupName, roleAssignmentProperties.RoleDefinitionBindings);
                }
            Log.WriteElementUpgraded("Role assignments");
        }


        /// <summary>
        /// Update("web" contenttypes element content)
        /// </summary>
        /// <param name="properties">WebProperties</param>
        private void UpdateContentTypes(WebProperties properties)
        {
            Log.WriteElementUpgrading("content types");

            foreach (ContentTypeProperties contentTypeProperties in properties.ContentTypes)
            {
                // Content types are matched by display name, case-insensitively, among those
                // loaded from this site.
                ContentTypeProperties webContentTypeProperties = GetContentTypeProperties(contentTypeProperties.Name);


                if (webContentTypeProperties != null)
                {
                    webContentTypeProperties.Update(contentTypeProperties);
                }
                else
                {
                    // The parent is looked up by name in the root site's content types, so a
                    // parent that exists only on an intermediate subsite is not found here.
                    ContentTypeProperties newContentTypeProperties = CreateContentType(_currentWeb.Site.RootWeb.ContentTypes[contentTypeProperties.ParentContentTypeName], contentTypeProperties.Name);
                    newContentTypeProperties.Update(contentTypeProperties);
                }
            }
            Log.WriteElementUpgraded("Content types");
        }





        /// <summary>
        /// Load(SPWeb web)
        /// </summary>
        /// <param name="web">SPWeb web</param>
        public void Load(SPWeb web)
        {
            // The format arguments are swapped on purpose so the title prints first: {1} is the
            // title and {0} the URL.
            Log.WriteElementLoading(string.Format("Web (title = {1}, url = {0})", web.Url, web.Title));
            // Stored before the children load, so the site object is already in place for the
            // later Update and Create calls on this model.
            _currentWeb = web;
            LoadProperties(web);
            LoadChildElements(web);
            Log.WriteElementLoaded("Web");
        }


        /// <summary>
        /// Load("web" properties)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadProperties(SPWeb web)
        {
            Title = web.Title;
            ID = web.ID;
            AllowAutomaticASPXPageIndexing = web.AllowAutomaticASPXPageIndexing;
            AllowRssFeeds = web.AllowRssFeeds;
            AlternateCssUrl = web.AlternateCssUrl;
            Description = web.Description;
            EffectivePresenceEnabled = web.EffectivePresenceEnabled;
            EventHandlersEnabled = web.EventHandlersEnabled;
            LocaleID = web.Language;
            CustomMasterUrl = web.CustomMasterUrl;
            MasterUrl = web.MasterUrl;
            Name = web.Name;
            Navigation = new NavigationProperties(web.Navigation);
            PresenceEnabled = web.PresenceEnabled;
            QuickLaunchEnabled = web.QuickLaunchEnabled;
            SiteLogoUrl = web.SiteLogoUrl;
            SiteLogoDescription = web.SiteLogoDescription;
            SyndicationEnabled = web.SyndicationEnabled;
            TreeViewEnabled = web.TreeViewEnabled;
            WebTemplate = web.WebTemplate;
            HasUniqueRoleAssignments = web.HasUniqueRoleAssignments;
            HasUniqueRoleDefinitions = web.HasUniqueRoleDefinitions; 
            Url = web.Url;
        }

        /// <summary>
        /// Load("web" child elements)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadChildElements(SPWeb web)
        {
            // Each loader only appends to its own list and none clears it first, so calling Load
            // twice on one instance duplicates every child entry.
            LoadContentTypes(web);
            LoadChildLists(web);
            LoadChildWebs(web);
            LoadEventReceivers(web);
            LoadFeatures(web);
            LoadFields(web);
            LoadFiles(web);
            LoadGroups(web);
            LoadRoleAssignments(web);
            LoadRoleDefinitions(web);
        }

        /// <summary>
        /// Load("web" Event Receivers)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadEventReceivers(SPWeb web)
        {
            // Like the other loaders, it logs the count, then wraps each item in its model type in
            // collection order.
            Log.WriteElementLoading(string.Format("Event Receivers (count = {0})", web.EventReceivers.Count));
            foreach (SPEventReceiverDefinition eventReceiver in web.EventReceivers)
            {
                EventReceivers.Add(new EventReceiverProperties(eventReceiver));
            }
            Log.WriteElementLoaded("Event Receivers");
        }
        /// <summary>
        /// Load("web" Features)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadFeatures(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Features (count = {0})", web.Features.Count));
            foreach (SPFeature feature in web.Features)
            {
                Features.Add(new FeatureProperties(feature));
            }
            Log.WriteElementLoaded("Features");
        }

        /// <summary>
        /// Load("web" Fields)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadFields(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Fields (count = {0})", web.Fields.Count));
            foreach (SPField field in web.Fields)
            {
                Fields.Add(new FieldProperties(field));
            }
            Log.WriteElementLoaded("Fields");

        }

        /// <summary>
        /// Load("web" Files)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadFiles(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Files (count = {0})", web.Files.Count));
            foreach (SPFile file in web.Files)
            {
                Files.Add(new FileProperties(file));
            }
            Log.WriteElementLoaded("Files");
        }

        /// <summary>
        /// Load("web" Groups)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadGroups(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Groups (count = {0})", web.Groups.Count));
            foreach (SPGroup group in web.Groups)
            {
                Groups.Add(new GroupProperties(group));
            }
            Log.WriteElementLoaded("Groups");
        }


        /// <summary>
        /// Load("web" RoleDefinition)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadRoleDefinitions(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Role Definitions (count = {0})", web.RoleDefinitions.Count));
            foreach (SPRoleDefinition roleDefinition in web.RoleDefinitions)
            {
                RoleDefinitions.Add(new RoleDefinitionProperties(roleDefinition));
            }
            Log.WriteElementLoaded("Role Definitions");
        }

        /// <summary>
        /// Load("web" RoleAssignments)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadRoleAssignments(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Role Assignments (count = {0})", web.RoleAssignments.Count));
            foreach (SPRoleAssignment roleAssignment in web.RoleAssignments)
            {
                // Assignments to individual users are dropped, so only group assignments are ever
                // carried to a target site.
                if (roleAssignment.Member is SPGroup)
                    RoleAssignments.Add(new RoleAssignmentProperties(roleAssignment));
            }
            Log.WriteElementLoaded("Role Assignments");
        }

        /// <summary>
        /// Load("web" ContentTypes)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadContentTypes(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Content Types (count = {0})", web.ContentTypes.Count));
            foreach (SPContentType contentType in web.ContentTypes)
            {
                ContentTypes.Add(new ContentTypeProperties(contentType));
            }
            Log.WriteElementLoaded("Content Types");
        }


        /// <summary>
        /// Load("web" childwebs)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadChildWebs(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Webs (count = {0})", web.Webs.Count));
            // Each child model keeps its site object for later updates, so it stays open.
            foreach (SPWeb childWeb in web.Webs)
            {
                // Each child gets a full recursive load, so loading a site loads every site below
                // it.
                Webs.Add(new WebProperties(childWeb));
            }
            Log.WriteElementLoaded("Webs");
        }

        /// <summary>
        /// Load("web" lists)
        /// </summary>
        /// <param name="web">SPWeb</param>
        private void LoadChildLists(SPWeb web)
        {
            Log.WriteElementLoading(string.Format("Lists (count = {0})", web.Lists.Count));
            foreach (SPList list in web.Lists)
            {               
                Lists.Add(new ListProperties(list));
            }
            Log.WriteElementLoaded("Lists");
        }


        /// <summary>
        /// Create group
        /// </summary>
        /// <param name="name">Group name</param>
        /// <param name="owner">Owner</param>
        /// <param name="defaultUser">Default user</param>
        /// <param name="description">Group description</param>
        /// <returns>GroupProperties</returns>
        private GroupProperties CreateGroup(string name, SPMember owner, SPUser defaultUser, string description)
        {
            // When both principals are given they are used as passed. When either is null, that
            // one is replaced by the system account; the log always shows an empty owner.
            if (owner != null && defaultUser != null)
            {
                Log.WriteElementCreating(string.Format("Group (name = {0}, owner = {1}, defaultUser = {2}, description = {3})", name, string.Empty, defaultUser.Name, description));
            }
            else
            {
                if (owner == null)
                {
                    owner = _currentWeb.Site.SystemAccount;
                    Log.Write("Owner parameter is changed to System Account");
                }
                if (defaultUser == null)
                {
                    defaultUser = _currentWeb.Site.SystemAccount;
                    Log.Write("DefaultUser parameter is changed to System Account");
                }

                Log.WriteElementCreating(string.Format("Group (name = {0}, owner = {1}, defaultUser = {2}, description = {3})", name, string.Empty, defaultUser.Name, description));
            }
            GroupProperties groupProperties = null;
            // The SPGroupCollection name indexer throws when no group has that name, so the catch
            // is the creation path. An existing site collection group is reused with its current
            // owner and description.
            try
            {
                groupProperties = new GroupProperties(_currentWeb.SiteGroups[name]);
            }
            catch (Exception)
            {
                _currentWeb.SiteGroups.Add(name, owner, defaultUser, description);
                groupProperties = new GroupProperties(_currentWeb.SiteGroups[name]);
            }
            // Recording the group in this model lets a later lookup in the same run find it.
            Groups.Add(groupProperties);
            Log.WriteElementCreated("Group");
            return groupProperties;
        }

        /// <summary>
        /// Create RoleDefinition
        /// </summary>
        /// <param name="name">RoleDefinition name</param>
        /// <param name="description">RoleDefinition description</param>
        /// <returns>RoleDefinitionProperties</returns>
        private RoleDefinitionProperties CreateRoleDefinition(string name, string description)
        {
            Log.WriteElementCreating(string.Format("Role Definition (name = {0}, description = {1})", name, description));
            
            // BreakInheritance(true, true) copies the parent's definitions and keeps the current
            // assignments, so this site gets its own collection without losing access.
            if (!_currentWeb.HasUniqueRoleDefinitions)
                _currentWeb.RoleDefinitions.BreakInheritance(true,true);

            SPRoleDefinition newRoleDefinition = new SPRoleDefinition();
            newRoleDefinition.Name = name;
            newRoleDefinition.Description = description;
            // The definition is added with only a name and description. The model is built from
            // the local object used for the add.
            _currentWeb.RoleDefinitions.Add(newRoleDefinition);
            RoleDefinitionProperties roleDefinationProperties = new RoleDefinitionProperties(newRoleDefinition);
            RoleDefinitions.Add(roleDefinationProperties);
            Log.WriteElementCreated("Role Definition");
            return roleDefinationProperties;
        }

        /// <summary>
        /// RemoveAllRoleAssignment
        /// </summary>
        private void RemoveAllRoleAssignments()
        {
            // Member names are collected first because removing assignments while enumerating
            // RoleAssignments would change the collection during the foreach. Only group members
            // are gathered.
            List<string> members = new List<string>();
            foreach (SPRoleAssignment roleAssignment in _currentWeb.RoleAssignments)
            {
                if (roleAssignment.Member is SPGroup) members.Add(roleAssignment.Member.Name);
            }
            foreach (string member in members)
            {
                RemoveRoleAssignment(member);
            }
        }

        /// <summary>
        /// Remove RoleAssignment
        /// </summary>
        /// <param name="memberGroupName">RoleAssignment member group name</param>
        private void RemoveRoleAssignment(string memberGroupName)
        {
            // GetGroup creates the group when it is missing, so removing an unknown name first
            // adds that group to the site collection.
            _currentWeb.RoleAssignments.Remove(GetGroup(memberGroupName));
        }
        /// <summary>
        /// Update RoleAssignment
        /// </summary>
        /// <param name="memberGroupName">RoleAssignment member group name</param>
        /// <param name="roleDefinitions">List of RoleDefinitionProperties("role assignment" role definitions)</param>
        /// <returns>RoleAssignmentProperties</returns>
        public RoleAssignmentProperties UpdateRoleAssignment(string memberGroupName, List<RoleDefinitionProperties> roleDefinitions)
        {
            Log.WriteElementUpgrading(string.Format("Role Assignment (memberGroupName = {0})", memberGroupName));
            // BreakRoleInheritance(false) does not copy the parent's assignments, so the site
            // keeps only what this run assigns.
            if (!_currentWeb.HasUniqueRoleAssignments)
                _currentWeb.BreakRoleInheritance(false);
            // Assumes an assignment for the group exists. UpdateRoleAssignments calls this only
            // after RoleAssignmentContainsPrincipal has returned true.
            SPRoleAssignment roleAssignment = _currentWeb.RoleAssignments.GetAssignmentByPrincipal(GetGroup(memberGroupName));

            foreach (RoleDefinitionProperties roleDefinition in roleDefinitions)
            {
                // Guest bindings are skipped, because they cannot be assigned directly. Bindings
                // are only ever added here, never removed, so extra target bindings stay.
                // A definition that matches neither by name nor by permissions is left out.
                SPRoleDefinition definition = GetRoleDefinition(roleDefinition.Name, roleDefinition.BasePermissions);
                if (roleDefinition.Type != SPRoleType.Guest && definition != null)
                    if (!roleAssignment.RoleDefinitionBindings.Contains(definition))
                        roleAssignment.RoleDefinitionBindings.Add(definition);
            }

            // A failed commit is logged and not rethrown, so one bad assignment does not stop the
            // run. An assignment with no bindings is logged and not committed, yet it is still
            // recorded in RoleAssignments below.
            try
            {
                if (roleAssignment.RoleDefinitionBindings.Count > 0)
                    roleAssignment.Update();
                else
                    Log.WriteImportant(string.Format("There is no Role definition defined for role Association (memberGroupName = {0}) on list {1}", memberGroupName, _currentWeb.Title));
            }
            catch (Exception exception)
            {
                Log.WriteException(exception, string.Format("Cannot apply Role definitions defined for role Association (memberGroupName = {0}) on list {1}", memberGroupName, _currentWeb.Title), String.Empty);
            }
            RoleAssignmentProperties roleAssignmentProperties = new RoleAssignmentProperties(roleAssignment);
            RoleAssignments.Add(roleAssignmentProperties);
            Log.WriteElementUpgraded("Role Association");
            return roleAssignmentProperties;
        }

        /// <summary>
        /// Create RoleAssignment
        /// </summary>
        /// <param name="memberGroupName">RoleAssignment member group name</param>
        /// <param name="roleDefinitions">List of RoleDefinitionProperties("role assignment" role definitions)</param>
        /// <returns>RoleAssignmentProperties</returns>
        public RoleAssignmentProperties CreateRoleAssignment(string memberGroupName, List<RoleDefinitionProperties> roleDefinitions)
        {
            Log.WriteElementCreating(string.Format("Role Association (memberGroupName = {0})", memberGroupName));
            if (!_currentWeb.HasUniqueRoleAssignments)
                _currentWeb.BreakRoleInheritance(false);
            // A new assignment object for the named group. It is attached to the site only by
            // RoleAssignments.Add below.
            SPRoleAssignment roleAssignment = new SPRoleAssignment(GetGroup(memberGroupName));

            foreach (RoleDefinitionProperties roleDefinition in roleDefinitions)
            {
                // GetRoleDefinition returns null when neither the name nor the permission set
                // matches, and that definition is left out.
                if (roleDefinition.Type != SPRoleType.Guest && GetRoleDefinition(roleDefinition.Name, roleDefinition.BasePermissions) != null)
                    roleAssignment.RoleDefinitionBindings.Add(GetRoleDefinition(roleDefinition.Name, roleDefinition.BasePermissions));
            }

            try
            {
                // An assignment is only added when at least one binding resolved. Otherwise it is
                // logged, yet it is still recorded in the model.
                if (roleAssignment.RoleDefinitionBindings.Count > 0)
                    _currentWeb.RoleAssignments.Add(roleAssignment);
                else
                    Log.WriteImportant(string.Format("There is no Role definition defined for role Association (memberGroupName = {0}) on list {1}", memberGroupName, _currentWeb.Title));
            }
            catch (Exception exception)
            {
                Log.WriteException(exception, string.Format("Cannot apply Role definitions defined for role Association (memberGroupName = {0}) on list {1}", memberGroupName, _currentWeb.Title), String.Empty);
            }
            RoleAssignmentProperties roleAssignmentProperties = new RoleAssignmentProperties(roleAssignment);
            RoleAssignments.Add(roleAssignmentProperties);
            Log.WriteElementCreated("Role Association");
            return roleAssignmentProperties;
        }

        /// <summary>
        /// Gets Role definition
        /// </summary>
        /// <param name="roleName">Role definition name</param>
        /// <param name="basePerms">Role definition base permissions</param>
        /// <returns>SPRoleDefinition</returns>
        private SPRoleDefinition GetRoleDefinition(string roleName, SPBasePermissions basePerms)
        {
            try
            {
                // The name indexer of SPRoleDefinitionCollection throws for an unknown name. The
                // catch then falls back to matching by permission set.
                return _currentWeb.RoleDefinitions[roleName];
            }
            catch (Exception)
            {
                // The fallback needs exactly the same permission flags. For example, a source
                // definition renamed on the target but with identical permissions still resolves,
                // while one that differs by a single flag gives null.
                foreach (SPRoleDefinition roleDefinition in _currentWeb.RoleDefinitions)
                {
                    if (roleDefinition.BasePermissions == basePerms)
                        return roleDefinition;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets SPGroup
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <returns>SPGroup</returns>
        private SPGroup GetGroup(string groupName)
        {
            try
            {
                // The group is looked up in the whole site collection, not only among groups with
                // a role on this site.
                return _currentWeb.SiteGroups[groupName];
            }
            catch (Exception)
            {
                // A missing group is created with the current user as owner and default user and
                // an empty description. CreateGroup uses the system account in this case.
                _currentWeb.SiteGroups.Add(groupName, _currentWeb.CurrentUser, _currentWeb.CurrentUser, string.Empty);
                return _currentWeb.SiteGroups[groupName];
            }
        }

        /// <summary>
        /// Create List
        /// </summary>
        /// <param name="title">List title</param>
        /// <param name="description">List description</param>
        /// <param name="defaultViewUrl">List default view url</param>
        /// <param name="listTemplateFeatureID">List Guid listTemplateFeatureID</param>
        /// <param name="baseTemplate">List base template</param>
        /// <returns>ListProperties</returns>
        public ListProperties CreateList(string title, string description, string defaultViewUrl, Guid listTemplateFeatureID, int baseTemplate)
        {
            // Same normalisation as in UpdateLists: "/Lists/Tasks/AllItems.aspx" becomes
            // "lists/tasks", which is used as the new list's URL.
            defaultViewUrl = defaultViewUrl.ToLower();
            if (defaultViewUrl.StartsWith("/")) defaultViewUrl = defaultViewUrl.Remove(0, 1);
            if (defaultViewUrl.Contains(".aspx")) defaultViewUrl = defaultViewUrl.Remove(defaultViewUrl.LastIndexOf("/"));

            Log.WriteElementCreating(string.Format("List (title = {2}, description = {1}, listTemplateID = {0}, url = {3})", listTemplateFeatureID, description, title, defaultViewUrl));
            // Lists.Add returns the new list's ID, and GetList with true fetches the list with its
            // metadata. The template type comes from GetListTemplateType.
            SPList list = _currentWeb.Lists.GetList(_currentWeb.Lists.Add(title, description, defaultViewUrl, listTemplateFeatureID.ToString(), GetListTemplateType(listTemplateFeatureID, baseTemplate), "100"), true);
            // Breaking without copying leaves the new list with at most the assignments that
            // SharePoint adds for the creator. The loop below removes those too.
            list.BreakRoleInheritance(false);

            // Remove role assignments, because role assignments are added only if they are defined in the source properties
            List<SPRoleAssignment> deleteRoleAssignments = new List<SPRoleAssignment>();
            // Assignments are copied to a separate list first because removing from
            // list.RoleAssignments while enumerating it would change the collection mid-loop.
            foreach (SPRoleAssignment roleAssignment in list.RoleAssignments)
            {
                deleteRoleAssignments.Add(roleAssignment);
            }
            foreach (SPRoleAssignment roleAssignment in deleteRoleAssignments)
            {
                list.RoleAssignments.Remove(roleAssignment.Member);
            }
            // Recorded in the shared static list as well as in this model's Lists.
            newLists.Add(list);
            ListProperties listProperties = new ListProperties(list);
            Lists.Add(listProperties);
            Log.WriteElementCreated("List");
            return listProperties;
        }

        /// <summary>
        /// Create ContentType
        /// </summary>
        /// <param name="parentContentType">Parent Content type</param>
        /// <param name="name">Content type name</param>
        /// <returns>ContentTypeProperties</returns>
        private ContentTypeProperties CreateContentType(SPContentType parentContentType, string name)
        {
            Log.WriteElementCreating("Content type");

            // The new content type inherits from the given parent and is created in this site's
            // collection. The model wraps the object returned by Add.
            SPContentType contentType = _currentWeb.ContentTypes.Add(new SPContentType(parentContentType, _currentWeb.ContentTypes, name));
            ContentTypeProperties contentTypeProperties = new ContentTypeProperties(contentType);
            ContentTypes.Add(contentTypeProperties);
            Log.WriteElementCreated("Content type");
            return contentTypeProperties;
        }

        /// <summary>
        /// Create field
        /// </summary>
        /// <param name="displayName">Field display name</param>
        /// <param name="type">Type</param>
        /// <param name="required">Is required</param>
        /// <returns>FieldProperties</returns>
        private FieldProperties CreateField(string displayName, SPFieldType type, bool required)
        {
            Log.WriteElementCreating("Field");
            // Fields.Add returns the internal name SharePoint assigned, which is then used to
            // fetch the field object. The model's Fields gets the new entry so a later lookup in
            // the run finds it.
            string fieldInternalName = _currentWeb.Fields.Add(displayName, type, required);
            SPField field = _currentWeb.Fields.GetFieldByInternalName(fieldInternalName);
            FieldProperties fieldProperties = new FieldProperties(field);
            Fields.Add(fieldProperties);
            Log.WriteElementCreated("Field");
            return fieldProperties;
        }
        /// <summary>
        /// Create web
        /// </summary>
        /// <param name="url">Webs url</param>
        /// <param name="title">Webs title</param>
        /// <param name="description">Webs description</param>
        /// <param name="localeID">Webs localeID</param>
        /// <param name="webTemplate">Webs mapping webTemplate</param>
        /// <param name="useUniquePermissions">User permissions</param>
        /// <returns>WebProperties</returns>
        private WebProperties CreateWeb(string url, string title, string description, uint localeID, string webTemplate, bool useUniquePermissions)
        {
            Log.WriteElementCreating("Web");
            // The returned model holds the new subweb as its site for the Update that follows, so
            // it stays open.
            SPWeb web = _currentWeb.Webs.Add(url, title, description, localeID, webTemplate, useUniquePermissions, false);
            // Loading the new subsite right away brings in whatever the template created, such as
            // default lists. The Update that follows then matches the source's children against
            // those and does not duplicate them.
            WebProperties webProperties = new WebProperties(web);
            Webs.Add(webProperties);
            Log.WriteElementCreated("Web");
            return webProperties;
        }

        /// <summary>
        /// Gets ListProperties
        /// </summary>
        /// <param name="listName">List title</param>
        /// <param name="defaultViewUrl">List default view url</param>
        /// <returns>ListProperties</returns>
        private ListProperties GetListProperties(string listName, string defaultViewUrl)
        {
            // Entries without a default view cannot be compared by URL, so they are skipped even
            // if their title would match.
            foreach (ListProperties listProperties in Lists)
            {
                if (listProperties.DefaultView == null) continue;

                string webDefaultViewUrl = listProperties.DefaultView.Url.ToLower();
                if (webDefaultViewUrl.StartsWith("/")) webDefaultViewUrl = webDefaultViewUrl.Remove(0, 1);
                if (webDefaultViewUrl.Contains(".aspx")) webDefaultViewUrl = webDefaultViewUrl.Remove(webDefaultViewUrl.LastIndexOf("/"));

                // Title or normalised URL, either one, is enough. A source list renamed on the
                // target is still found by its URL, and a moved one by its title.
                if (listProperties.Title.ToLower() == listName.ToLower() || webDefaultViewUrl.ToLower() == defaultViewUrl.ToLower()) return listProperties;
            }
            return null;
        }


        /// <summary>
        /// Gets ContentTypeProperties
        /// </summary>
        /// <param name="contentTypeName">Content Type Name</param>
        /// <returns>ContentTypeProperties</returns>
        private ContentTypeProperties GetContentTypeProperties(string contentTypeName)
        {
            // Like the other Get helpers below, this compares lowercased names and returns the
            // first match in load order, or null.
            foreach (ContentTypeProperties contentTypeProperties in ContentTypes)
            {
                if (contentTypeProperties.Name.ToLower() == contentTypeName.ToLower()) return contentTypeProperties;
            }
            return null;
        }
        /// <summary>
        /// Gets WebProperties
        /// </summary>
        /// <param name="webName">Web Name</param>
        /// <returns>WebProperties</returns>
        private WebProperties GetWebProperties(string webName)
        {
            foreach (WebProperties webProperties in Webs)
            {
                if (webProperties.Name.ToLower() == webName.ToLower()) return webProperties;
            }
            return null;
        }
        /// <summary>
        /// Gets FieldProperties
        /// </summary>
        /// <param name="internalName">Field internal name</param>
        /// <returns>FieldProperties</returns>
        private FieldProperties GetFieldProperties(string internalName)
        {
            foreach (FieldProperties fieldProperties in Fields)
            {
                if (fieldProperties.InternalName.ToLower() == internalName.ToLower()) return fieldProperties;
            }
            return null;
        }

        /// <summary>
        /// Gets RoleDefinitionProperties
        /// </summary>
        /// <param name="name">name</param>
        /// <returns>RoleDefinitionProperties</returns>
        private RoleDefinitionProperties GetRoleDefinitionProperties(string name)
        {
            foreach (RoleDefinitionProperties roleDefinitionProperties in RoleDefinitions)
            {
                if (roleDefinitionProperties.Name.ToLower() == name.ToLower()) return roleDefinitionProperties;
            }
            return null;
        }

        /// <summary>
        /// Gets RoleAssignmentProperties
        /// </summary>
        /// <param name="memberGroupName">MemberGroupName</param>
        /// <returns>RoleAssignmentProperties</returns>
        private RoleAssignmentProperties GetRoleAssignmentProperties(string memberGroupName)
        {
            // Compares lowercased group names against the group assignments in this model.
            foreach (RoleAssignmentProperties roleAssignmentProperties in RoleAssignments)
            {
                if (roleAssignmentProperties.MemberGroupName.ToLower() == memberGroupName.ToLower()) return roleAssignmentProperties;
            }
            return null;
        }

        /// <summary>
        /// Gets GroupProperties
        /// </summary>
        /// <param name="groupName">Group name</param>
        /// <returns>GroupProperties</returns>
        private GroupProperties GetGroupProperties(string groupName)
        {
            foreach (GroupProperties groupProperties in Groups)
            {
                if (groupProperties.Name.ToLower() == groupName.ToLower()) return groupProperties;
            }
            return null;
        }


        /// <summary>
        /// Gets SPListTemplate
        /// </summary>
        /// <param name="listTemplateFeatureID">List templateFeatureID</param>
        /// <returns>SPListTemplate</returns>
        private SPListTemplate GetListTemplate(Guid listTemplateFeatureID)
        {
            // Returns the first template on this site whose feature ID matches, or null when none
            // does.
            foreach (SPListTemplate listTemplate in _currentWeb.ListTemplates)
            {
                if (listTemplate.FeatureId == listTemplateFeatureID) return listTemplate;
            }
            return null;
        }

        /// <summary>
        /// Gets GetListTemplateType
        /// </summary>
        /// <param name="listTemplateFeatureID">List templateFeatureID</param>
        /// <param name="baseTemplate">List base template</param>
        /// <returns>Int GetListTemplateType</returns>
        private int GetListTemplateType(Guid listTemplateFeatureID, int baseTemplate)
        {
            // Both the feature ID and the numeric type must match. For example, a template with
            // the right feature ID but a different type is passed over. When nothing matches, 0 is
            // returned and passed on to Lists.Add.
            foreach (SPListTemplate listTemplate in _currentWeb.ListTemplates)
            {
                if (listTemplate.FeatureId == listTemplateFeatureID && (int)listTemplate.Type == baseTemplate) return (int)listTemplate.Type;
            }
            return 0;
        }


    }
}

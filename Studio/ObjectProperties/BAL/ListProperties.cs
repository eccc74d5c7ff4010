/*
 * Takes a snapshot of a SharePoint list's settings and child elements into public fields, and
 * applies another such snapshot back onto a live list. The SPList constructor stores the list and
 * runs Load, which first copies the scalar properties and then fills the child collections:
 * fields, content types, event receivers, views, workflow associations, publishing pages and group
 * role assignments. Update takes a source snapshot and writes any scalar properties that changed,
 * together with the inheritance state. It then goes through the child collections, matching each
 * source entry against this instance's loaded entries and either updating it or creating it. Every
 * creating method except CreateEventReceiver appends its new snapshot to the matching collection.
 * All writes go through the one stored SPList and its parent web.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebPartPages.Communication;
using Microsoft.SharePoint.Publishing;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class ListProperties
    {
        /// <summary>
        /// Version, AllowEveryOneViewItems, BaseTemplate, ID, ReadSecurity, RequestAccessEnabled
        /// and TemplateFeatureId are read by LoadProperties but never written back by
        /// UpdateProperties. Author, DefaultApprovalWorkflowId, DefaultItemOpen and
        /// DraftVersionVisibility are neither loaded nor applied here, so they keep their initial
        /// values unless something outside this class sets them.
        /// </summary>
        public int Version = 0;
        public string Title= string.Empty;
        public string Description= string.Empty;
        public bool AllowDeletion= false;
        public bool AllowEveryOneViewItems= false;
        public bool AllowMultiResponses= false;
        public string Author= string.Empty;
        public int BaseTemplate= 0;
        public bool ContentTypesEnabled= false;
        public Guid DefaultApprovalWorkflowId= Guid.Empty;
        public string DefaultItemOpen= string.Empty;
        /// <summary>
        /// Stays null when the list has no default view or when reading it throws. LoadProperties
        /// logs that failure and carries on.
        /// </summary>
        public ViewProperties DefaultView = null;
        public bool DraftVersionVisibility= false;
        public bool EnableAssignToEmail= false;
        public bool EnableAttachments= false;
        public bool EnableDeployingList= false;
        public bool EnableDeployWithDependentList= false;
        public bool EnableFolderCreation = false;
        public bool EnableMinorVersions = false;
        public bool EnableModeration= false;
        public bool EnableSchemaCaching= false;
        public bool EnableSyndication= false;
        public bool EnableVersioning= false;
        public bool ForceCheckout= false;
        public bool HasUniqueRoleAssignments= false;
        public bool Hidden= false;
        public Guid ID = Guid.Empty;
        public bool IrmEnabled= false;
        public bool IrmExpire= false;
        public bool IrmReject= false;
        public int MajorVersionLimit= 0;
        public int MajorWithMinorVersionsLimit = 0;
        public bool NoCrawl = false;
        public bool OnQuickLaunch= false;
        public bool Ordered= false;
        public int ReadSecurity= 0;
        public bool RequestAccessEnabled = false;
        public bool ShowUser= false;
        public Guid TemplateFeatureId= Guid.Empty;

        /// <summary>
        /// The live list that every Update and Create method writes to. Only the SPList constructor
        /// sets it. With the parameterless constructor it stays null, so Update and the Create
        /// methods need an instance that was built from a list.
        /// </summary>
        SPList _currentList = null;
        
        /// <summary>
        /// These collections start out as the loaded snapshot. Update matches source entries
        /// against them by name, URL or Id, and most Create methods append what they make. An entry
        /// created earlier in a pass is therefore found by later lookups on the same instance.
        /// </summary>
        public List<FieldProperties> Fields = new List<FieldProperties>();
        public List<ContentTypeProperties> ContentTypes = new List<ContentTypeProperties>();
        public List<EventReceiverProperties> EventReceivers = new List<EventReceiverProperties>();
        public List<FormProperties> Forms = new List<FormProperties>();
        public List<ViewProperties> Views = new List<ViewProperties>();
        public List<WorkflowAssociationProperties> WorkflowAssociations = new List<WorkflowAssociationProperties>();
        public List<PublishingPageProperties> PublishingPages = new List<PublishingPageProperties>();
        public List<RoleAssignmentProperties> RoleAssignments = new List<RoleAssignmentProperties>();

        #region Constructor

        /// <summary>
        /// Default constructor. (for XSD Serialization purposes)
        /// </summary>
        public ListProperties() { }

        /// <summary>
        /// Loads the whole snapshot at construction, including a scan of every list item to find
        /// publishing pages.
        /// </summary>
        public ListProperties(SPList list)
        {
            _currentList = list;
            Load(list);
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Scalar properties go first because UpdateRoleAssignments depends on the inheritance
        /// state that UpdateProperties sets. Child entries in the source that are missing here get
        /// created. Child entries that exist here but are absent from the source are not removed.
        /// </summary>
        public void Update(ListProperties properties)
        {
            Log.WriteElementUpgrading(string.Format("List {0}", properties.Title));

            UpdateProperties(properties);
            UpdateChildElements(properties);

            Log.WriteElementUpgraded("List");
        }

        #endregion

        #region Update

        /// <summary>
        /// Each setter runs only when the value differs, and one SPList.Update at the end commits
        /// them all together. Example: if the source has Hidden=true and the list has Hidden=false,
        /// only Hidden is assigned. This snapshot's own fields are not refreshed, so afterwards
        /// they still show the values loaded at construction.
        /// </summary>
        private void UpdateProperties(ListProperties properties)
        {
            Log.WriteElementUpgrading("Properties");

            if (_currentList.Title != properties.Title) _currentList.Title = properties.Title;
            if (_currentList.Description != properties.Description) _currentList.Description = properties.Description;
            if (_currentList.AllowDeletion != properties.AllowDeletion) _currentList.AllowDeletion = properties.AllowDeletion;
            if (_currentList.AllowMultiResponses != properties.AllowMultiResponses) _currentList.AllowMultiResponses = properties.AllowMultiResponses;
            if (_currentList.ContentTypesEnabled != properties.ContentTypesEnabled) _currentList.ContentTypesEnabled = properties.ContentTypesEnabled;

            if (_currentList.EnableAssignToEmail != properties.EnableAssignToEmail) _currentList.EnableAssignToEmail = properties.EnableAssignToEmail;
            if (_currentList.EnableAttachments != properties.EnableAttachments) _currentList.EnableAttachments = properties.EnableAttachments;
            if (_currentList.EnableDeployingList != properties.EnableDeployingList) _currentList.EnableDeployingList = properties.EnableDeployingList;
            if (_currentList.EnableDeployWithDependentList != properties.EnableDeployWithDependentList) _currentList.EnableDeployWithDependentList = properties.EnableDeployWithDependentList;
            if (_currentList.EnableFolderCreation != properties.EnableFolderCreation) _currentList.EnableFolderCreation = properties.EnableFolderCreation;
            if (_currentList.EnableMinorVersions != properties.EnableMinorVersions) _currentList.EnableMinorVersions = properties.EnableMinorVersions;
            if (_currentList.EnableModeration != properties.EnableModeration) _currentList.EnableModeration = properties.EnableModeration;
            if (_currentList.EnableSchemaCaching != properties.EnableSchemaCaching) _currentList.EnableSchemaCaching = properties.EnableSchemaCaching;
            if (_currentList.EnableSyndication != properties.EnableSyndication) _currentList.EnableSyndication = properties.EnableSyndication;
            if (_currentList.EnableVersioning != properties.EnableVersioning) _currentList.EnableVersioning = properties.EnableVersioning;
            if (_currentList.ForceCheckout != properties.ForceCheckout) _currentList.ForceCheckout = properties.ForceCheckout;
         
            // Very important
            if (_currentList.HasUniqueRoleAssignments != properties.HasUniqueRoleAssignments)
            {
                // Turning on unique permissions breaks inheritance without copying the parent's
                // assignments (argument false). It then removes any assignments that remain,
                // leaving the list empty for UpdateRoleAssignments to fill from the source. The
                // opposite change calls ResetRoleInheritance, which makes the list inherit from
                // its parent again.
                if (properties.HasUniqueRoleAssignments)
                {
                    _currentList.BreakRoleInheritance(false);
                    // The assignments are copied into a separate List first, so the removal loop
                    // does not enumerate the collection it is changing.
                    List<SPRoleAssignment> roleAssignments = new List<SPRoleAssignment>();
                    foreach (SPRoleAssignment rs in _currentList.RoleAssignments)
                    {
                        roleAssignments.Add(rs);
                    }
                    foreach (SPRoleAssignment roleAssignment in roleAssignments)
                    {
                        _currentList.RoleAssignments.Remove(roleAssignment.Member);
                    }
                }
                else
                    _currentList.ResetRoleInheritance();
            }

            if (_currentList.Hidden != properties.Hidden) _currentList.Hidden = properties.Hidden;
            if (_currentList.IrmEnabled != properties.IrmEnabled) _currentList.IrmEnabled = properties.IrmEnabled;
            if (_currentList.IrmExpire != properties.IrmExpire) _currentList.IrmExpire = properties.IrmExpire;
            if (_currentList.IrmReject != properties.IrmReject) _currentList.IrmReject = properties.IrmReject;
            if (_currentList.MajorVersionLimit != properties.MajorVersionLimit) _currentList.MajorVersionLimit = properties.MajorVersionLimit;
            if (_currentList.MajorWithMinorVersionsLimit != properties.MajorWithMinorVersionsLimit) _currentList.MajorWithMinorVersionsLimit = properties.MajorWithMinorVersionsLimit;
            if (_currentList.NoCrawl != properties.NoCrawl) _currentList.NoCrawl = properties.NoCrawl;
            if (_currentList.OnQuickLaunch != properties.OnQuickLaunch) _currentList.OnQuickLaunch = properties.OnQuickLaunch;
            if (_currentList.Ordered != properties.Ordered) _currentList.Ordered = properties.Ordered;
            if (_currentList.ShowUser != properties.ShowUser) _currentList.ShowUser = properties.ShowUser;
            _currentList.Update();
            Log.WriteElementUpgraded("Properties");
        }

        /// <summary>
        /// The steps run in this order: fields, views, content types, publishing pages, role
        /// assignments, event receivers. WorkflowAssociations and Forms are carried in the
        /// snapshot, but none of these steps applies them.
        /// </summary>
        private void UpdateChildElements(ListProperties properties)
        {
            UpdateChildFields(properties);
            UpdateChildViews(properties);
            UpdateChildContentTypes(properties);
            UpdateChildPublishingPages(properties);
            UpdateRoleAssignments(properties);
            UpdateEventReceivers(properties);
        }

        /// <summary>
        /// The type, assembly and class check looks at this instance's EventReceivers snapshot,
        /// loaded at construction, not at the live collection. Receivers created here are not added
        /// to that snapshot.
        /// </summary>
        private void UpdateEventReceivers(ListProperties properties)
        {
            Log.WriteElementUpgrading("Event Receivers");
            foreach (EventReceiverProperties item in properties.EventReceivers)
            {
                // Receivers are matched by Id, or by type, assembly and class, since one added
                // from another list gets a new Id. They are only ever added. Existing receivers
                // are neither changed nor removed, and the result of CreateEventReceiver is discarded.
                if (!_currentList.EventReceivers.EventReceiverDefinitionExist(item.Id)
                    && !EventReceivers.Exists(r => r.Type == item.Type && r.Assembly == item.Assembly && r.Class == item.Class))
                {
                    // create a new item as it does not exists
                    CreateEventReceiver(item);
                }
            }
            Log.WriteElementUpgraded("Event Receivers");
        }

        private void UpdateRoleAssignments(ListProperties properties)
        {
            Log.WriteElementUpgrading("Role assignments");
            // A list that inherits carries its parent's assignments, which the list here then
            // inherits as well (UpdateProperties made it inherit).
            if (properties.HasUniqueRoleAssignments)
                foreach (RoleAssignmentProperties roleAssignment in properties.RoleAssignments)
                {
                    // If the named site group is missing, GetGroup creates it. Such a group has no
                    // assignment on the list yet, so it goes to CreateRoleAssignment.
                    if (RoleAssignmentContainsPrincipal(GetGroup(roleAssignment.MemberGroupName)))
                        UpdateRoleAssignment(roleAssignment.MemberGroupName, roleAssignment.RoleDefinitionBindings);
                    else
                        CreateRoleAssignment(roleAssignment.MemberGroupName, roleAssignment.RoleDefinitionBindings);
                }
            Log.WriteElementUpgraded("Role assignments");
        }

        /// <summary>
        /// Matches on principal ID, not name. Returns false for a null principal, for members that
        /// are null, and when no member ID matches.
        /// </summary>
        private bool RoleAssignmentContainsPrincipal(SPPrincipal principal)
        {
            // An inherited assignment does not count: UpdateRoleAssignment breaks inheritance
            // without copying, which drops it.
            if (!_currentList.HasUniqueRoleAssignments) return false;
            foreach (SPRoleAssignment roleAssignment in _currentList.RoleAssignments)
            {
                if(principal != null && roleAssignment.Member != null && roleAssignment.Member.ID == principal.ID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only assignments held by groups are removed; user assignments stay. The names are
        /// gathered before any removal so the collection is not changed while it is being
        /// enumerated. Each name is then resolved again through GetGroup.
        /// </summary>
        private void RemoveAllRoleAssignments()
        {
            List<string> roleAssignments = new List<string>();
            foreach (SPRoleAssignment item in _currentList.RoleAssignments)
            {
                if (item.Member is SPGroup)
                    roleAssignments.Add(item.Member.Name);
            }

            foreach (string roleAssignment in roleAssignments)
            {
                RemoveRoleAssignment(roleAssignment);
            }
        }

        private void RemoveRoleAssignment(string memberGroupName)
        {
            _currentList.RoleAssignments.Remove(GetGroup(memberGroupName));
        }

        /// <summary>
        /// First looks the definition up by name on the parent web. If that indexer throws, it
        /// returns the first definition on the web whose BasePermissions equals basePerms exactly,
        /// or null if none does. Example: a definition renamed on this site still matches as long
        /// as its permission mask is identical; a mask that differs by even one bit does not.
        /// </summary>
        private SPRoleDefinition GetRoleDefinition(string roleName, SPBasePermissions basePerms)
        {
            SPRoleDefinition roleDefinition;
            try { roleDefinition = _currentList.ParentWeb.RoleDefinitions[roleName]; }
            catch (Exception)
            {
                foreach (SPRoleDefinition rd in _currentList.ParentWeb.RoleDefinitions)
                {
                    if (rd.BasePermissions == basePerms)
                        return rd;
                }
                roleDefinition = null;
            }
            return roleDefinition;
        }

        /// <summary>
        /// Adds the source bindings to the group's existing assignment. Bindings already on the
        /// assignment are kept, so the result is the union of old and new. Guest-type definitions
        /// are skipped. If the list still inherits, inheritance is first broken without copying,
        /// which drops the inherited entries. When UpdateRoleAssignments calls this, the group is
        /// already known to hold an assignment on the list.
        /// </summary>
        public RoleAssignmentProperties UpdateRoleAssignment(string memberGroupName, List<RoleDefinitionProperties> roleDefinitions)
        {
            Log.WriteElementUpgrading(string.Format("Role Assignment (memberGroupName = {0})", memberGroupName));

            if (!_currentList.HasUniqueRoleAssignments)
                _currentList.BreakRoleInheritance(false);
            SPRoleAssignment roleAssignment = _currentList.RoleAssignments.GetAssignmentByPrincipal(GetGroup(memberGroupName));

            foreach (RoleDefinitionProperties roleDefinition in roleDefinitions)
            {
                if (roleDefinition.Type != SPRoleType.Guest)
                {
                    // Resolved by name, then by permissions; a definition that matches neither is
                    // left out.
                    SPRoleDefinition definition = GetRoleDefinition(roleDefinition.Name, roleDefinition.BasePermissions);
                    if (definition != null && !roleAssignment.RoleDefinitionBindings.Contains(definition))
                        roleAssignment.RoleDefinitionBindings.Add(definition);
                }
            }
            // The assignment is written only when it has at least one binding. A failure in Update
            // is logged, and the method still goes on to return a snapshot.
            try
            {
                if (roleAssignment.RoleDefinitionBindings.Count > 0)
                    roleAssignment.Update();
                else
                    Log.WriteImportant(string.Format("There is no Role definition defined for role Association (memberGroupName = {0}) on list {1}",
                        memberGroupName, _currentList.Title));
            }
            catch (Exception xe)
            {
                Log.WriteException(xe,
                    string.Format("Cannot apply Role definitions defined for role Association (memberGroupName = {0}) on list {1}",
                    memberGroupName, _currentList.Title), string.Empty);
            }

            // The returned snapshot is also appended to RoleAssignments, whether or not the update
            // succeeded.
            RoleAssignmentProperties properties =
                new RoleAssignmentProperties(roleAssignment);
            RoleAssignments.Add(properties);
            Log.WriteElementUpgraded("Role Association");

            return properties;
        }

        /// <summary>
        /// Source fields are matched by internal name, ignoring case, against the loaded Fields,
        /// which hold only fields whose CanToggleHidden is true. A live field outside that set
        /// looks missing here, so creating it is attempted. A failed creation is logged and yields
        /// null. A lookup field whose LookupListTitle names no list in this web makes the Lists
        /// indexer throw. That call is outside any try, so it ends the whole Update.
        /// </summary>
        private void UpdateChildFields(ListProperties properties)
        {
            Log.WriteElementUpgrading("Fields");
            foreach (FieldProperties field in properties.Fields)
            {
                FieldProperties item = GetFieldProperties(field.InternalName);
                if (item != null)
                    item.Update(field);
                else
                {
                    FieldProperties childField = null;
                    // Lookup fields need a target list id, so CreateChildField makes them on the list
                    // of the same title in this site. Creation failures return null, and that field
                    // is then skipped.
                    if (field.Type != SPFieldType.Lookup)
                        childField = CreateField(field.InternalName, field.Type, field.Required, field.AllowMultipleValues,
                            field.TypeAsString, field.FieldTypeName);
                    else
                        childField = CreateChildField(field.InternalName, field.Type, _currentList.ParentWeb.Lists[field.LookupListTitle].ID, field.Required);
                    // The new field's snapshot then gets the rest of the source settings through
                    // FieldProperties.Update.
                    if (childField != null)
                        childField.Update(field);
                }
            }
            Log.WriteElementUpgraded("Fields");
        }

        /// <summary>
        /// Views are matched by title, ignoring case. The source Type string is parsed into
        /// SPViewType without regard to case, so "html" and "HTML" both give Html. An unknown type
        /// name makes Enum.Parse throw outside any try, which ends the whole Update.
        /// CreateChildView returns null on failure, and that view is then skipped.
        /// </summary>
        private void UpdateChildViews(ListProperties properties)
        {
            Log.WriteElementUpgrading("Views");
            foreach (ViewProperties view in properties.Views)
            {
                ViewProperties item = GetViewProperties(view.Title);
                if (item != null)
                    item.Update(view);
                else
                {
                    ViewProperties childView = CreateChildView(view.Title, view.ViewFields, view.Query, view.RowLimit,
                        view.Paged, view.DefaultView, (SPViewCollection.SPViewType)Enum.Parse(
                        typeof(SPViewCollection.SPViewType), view.Type, true));
                    if (childView != null)
                        childView.Update(view);
                }
            }
            Log.WriteElementUpgraded("Views");
        }

        /// <summary>
        /// Content types are only updated here, never created. The lookup falls back to the site's
        /// root web. A name unknown to this list but defined there therefore yields a snapshot of
        /// the root web's content type, and the update goes through that snapshot rather than
        /// through one of this list.
        /// </summary>
        private void UpdateChildContentTypes(ListProperties properties)
        {
            Log.WriteElementUpgrading("Content Types");
            foreach (ContentTypeProperties contentType in properties.ContentTypes)
            {
                ContentTypeProperties item = GetContentTypeProperties(contentType.Name);
                if (item != null)
                {
                    item.Update(contentType);
                }
            }
            Log.WriteElementUpgraded("Content Types");
        }

        /// <summary>
        /// Pages are matched by URL, ignoring case. A missing page is created and then updated.
        /// CreateChildPublishingPage has no try, so a failed creation throws out of Update.
        /// </summary>
        private void UpdateChildPublishingPages(ListProperties properties)
        {
            Log.WriteElementUpgrading("Publishing Pages");
            foreach (PublishingPageProperties publishingPage in properties.PublishingPages)
            {
                PublishingPageProperties item = GetPublishingPageProperties(publishingPage.Url);
                if (item != null)
                    item.Update(publishingPage);
                else
                {
                    PublishingPageProperties childPublishingPage = CreateChildPublishingPage(publishingPage.Url,
                        publishingPage.Layout, publishingPage.Title, publishingPage.Audience);
                    childPublishingPage.Update(publishingPage);
                }
            }
            Log.WriteElementUpgraded("Publishing Pages");
        }
        #endregion

        #region Load

        /// <summary>
        /// Scalar properties are read before the child collections.
        /// </summary>
        private void Load(SPList list)
        {
            Log.WriteElementUpgrading(string.Format("List (title = {0}, defaultViewUrl = {1})", list.Title, list.DefaultViewUrl));

            LoadProperties(list);
            LoadChildElements(list);

            Log.WriteElementUpgraded("List");
        }

        /// <summary>
        /// Only the reads of the default view and of OnQuickLaunch are guarded. Any other getter
        /// that throws ends construction.
        /// </summary>
        private void LoadProperties(SPList list)
        {
            Log.WriteElementLoading("Properties");
            Version = list.Version;
            Title = list.Title;
            Description = list.Description;
            AllowDeletion = list.AllowDeletion;
            AllowEveryOneViewItems = list.AllowEveryoneViewItems;
            AllowMultiResponses = list.AllowMultiResponses;
            BaseTemplate = (int)list.BaseTemplate;
            ContentTypesEnabled = list.ContentTypesEnabled;
            // security exception
            try
            {
                if (list.DefaultView != null)
                    DefaultView = new ViewProperties(list.DefaultView);
            }
            catch (Exception xe)
            {
                Log.WriteException(xe, "Cannot load default view", string.Format("list = {0}", list.Title));
            }
            EnableAssignToEmail = list.EnableAssignToEmail;
            EnableAttachments = list.EnableAttachments;
            EnableDeployingList = list.EnableDeployingList;
            EnableDeployWithDependentList = list.EnableDeployWithDependentList;
            EnableFolderCreation = list.EnableFolderCreation;
            EnableMinorVersions = list.EnableMinorVersions;
            EnableModeration = list.EnableModeration;
            EnableSchemaCaching = list.EnableSchemaCaching;
            EnableSyndication = list.EnableSyndication;
            EnableVersioning = list.EnableVersioning;
            ForceCheckout = list.ForceCheckout;
            HasUniqueRoleAssignments = list.HasUniqueRoleAssignments;
            Hidden = list.Hidden;
            ID = list.ID;
            IrmEnabled = list.IrmEnabled;
            IrmExpire = list.IrmExpire;
            IrmReject = list.IrmReject;
            MajorVersionLimit = list.MajorVersionLimit;
            MajorWithMinorVersionsLimit = list.MajorWithMinorVersionsLimit;
            NoCrawl = list.NoCrawl;
            // sometimes list entire has quicklaunch property to reading
            try
            {
                // If this getter throws, the exception is swallowed and OnQuickLaunch keeps its
                // default of false. If this snapshot is later used as a source, UpdateProperties
                // applies that false to the target list.
                OnQuickLaunch = list.OnQuickLaunch;
            }
            catch
            {
            }
            Ordered = list.Ordered;
            ReadSecurity = list.ReadSecurity;
            RequestAccessEnabled = list.RequestAccessEnabled;
            ShowUser = list.ShowUser;
            TemplateFeatureId = list.TemplateFeatureId;
            Log.WriteElementLoaded("Properties");
        }

        /// <summary>
        /// Each loader appends to its collection without clearing it. Load runs only from the
        /// SPList constructor, so the collections are filled once.
        /// </summary>
        private void LoadChildElements(SPList list)
        {
            LoadChildFields(list);
            LoadContentTypes(list);
            LoadEventReceivers(list);
            LoadViews(list);
            LoadWorkflowAssociations(list);
            LoadChildPublishingPages(list);
            LoadRoleAssignments(list);
        }

        /// <summary>
        /// Only assignments whose member is an SPGroup are kept; user assignments are skipped. This
        /// matches UpdateRoleAssignments, which resolves each entry as a group by name. An
        /// exception is logged, and any entries added before it remain.
        /// </summary>
        private void LoadRoleAssignments(SPList list)
        {
            try
            {
                Log.WriteElementLoading(string.Format("Role Assignments (count = {0})", list.RoleAssignments.Count));
                foreach (SPRoleAssignment item in list.RoleAssignments)
                {
                    if (item.Member is SPGroup)
                        this.RoleAssignments.Add(new RoleAssignmentProperties(item));
                }
                Log.WriteElementLoaded("Role Assignments");
            }
            catch (Exception xe)
            {
                Log.WriteException(xe, "Cannot load Role assignments", string.Format("(list = {0})", list.Title));
            }
        }

        /// <summary>
        /// Unlike the field, role assignment and publishing page loaders, the content type, event
        /// receiver, view and workflow loaders have no try, so a failure in any of them ends
        /// construction.
        /// </summary>
        private void LoadContentTypes(SPList list)
        {
            foreach (SPContentType item in list.ContentTypes)
            {
                ContentTypes.Add(new ContentTypeProperties(item));
            }
        }

        private void LoadEventReceivers(SPList list)
        {
            foreach (SPEventReceiverDefinition eventReceiverDefinition in list.EventReceivers)
            {
                EventReceivers.Add(new EventReceiverProperties(eventReceiverDefinition));
            }
        }

        private void LoadViews(SPList list)
        {
            foreach (SPView view in list.Views)
            {
                Views.Add(new ViewProperties(view));
            }
        }

        private void LoadWorkflowAssociations(SPList list)
        {
            foreach (SPWorkflowAssociation item in list.WorkflowAssociations)
            {
                WorkflowAssociations.Add(new WorkflowAssociationProperties(item));
            }
        }

        /// <summary>
        /// Filters to CanToggleHidden fields first, then wraps each one. If a wrap throws, the
        /// fields already wrapped stay, the rest are dropped, and the failure is logged.
        /// </summary>
        private void LoadChildFields(SPList list)
        {
            List<SPField> fields = new List<SPField>();
            try
            {
                foreach (SPField field in list.Fields)
                {
                    if (field.CanToggleHidden)
                        fields.Add(field);
                }
                foreach (SPField field in fields)
                {
                    Fields.Add(new FieldProperties(field));
                }
            }
            catch (Exception xe)
            {
                Log.WriteException(xe, "Fields cannot be loaded",
                    string.Format("list = {0}", list.Title));
            }
        }

        /// <summary>
        /// Tries every item in the list as a publishing page. Items for which GetPublishingPage
        /// throws ArgumentException are skipped silently. Any other exception stops the scan and is
        /// logged, and pages already added are kept.
        /// </summary>
        private void LoadChildPublishingPages(SPList list)
        {
            try
            {
                foreach (SPListItem item in list.Items)
                {
                    try
                    {
                        PublishingPage publishingPage = PublishingPage.GetPublishingPage(item);
                        PublishingPages.Add(new PublishingPageProperties(publishingPage));
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            catch (Exception xe)
            {
                Log.WriteException(xe, "Publishing pages cannot be loaded",
                    string.Format("list = {0}", list.Title));
            }
        }

        #endregion

        #region Create

        /// <summary>
        /// Registers the receiver by type, assembly and class. It then wraps the last entry in the
        /// collection, taking that as the one just added. The result is not appended to
        /// EventReceivers.
        /// </summary>
        public EventReceiverProperties CreateEventReceiver(EventReceiverProperties sourceEventReceiver)
        {
            Log.WriteElementCreating(string.Format("Event Receiver (Type = {0}, Assembly = {1}, Class = {2})",
                sourceEventReceiver.Type, sourceEventReceiver.Assembly, sourceEventReceiver.Class));
            _currentList.EventReceivers.Add(sourceEventReceiver.Type, sourceEventReceiver.Assembly, sourceEventReceiver.Class);
            Log.WriteElementCreated("Event Receiver");
            return new EventReceiverProperties(_currentList.EventReceivers[_currentList.EventReceivers.Count - 1]);
        }

        /// <summary>
        /// Creates lookup fields only. The displayName argument goes to AddLookup, and type is used
        /// only in the log text. AddLookup returns the internal name, which is used to fetch the
        /// new field. On failure the error is logged and null is returned.
        /// </summary>
        public FieldProperties CreateChildField(string displayName, SPFieldType type, Guid lookupListID, bool required)
        {
            Log.WriteElementCreating(string.Format("Field (displayName = {0}, type = {1}, required = {2}",
                displayName, type.ToString(), required.ToString()));

            FieldProperties field = null;
            try
            {
                string staticName = _currentList.Fields.AddLookup(displayName, lookupListID, required);
                field = new FieldProperties(_currentList.Fields.GetFieldByInternalName(staticName));
                Fields.Add(field);
            }
            catch (Exception xe)
            {
                Log.WriteException(xe, "Cannot create field",
                    string.Format("Field (displayName = {0}, type = {1}, required = {2}", displayName, type.ToString(), required.ToString()));
            }
            Log.WriteElementCreated("Field");
            return field;
        }

        /// <summary>
        /// Builds the field by reflection. fullTypeString must be a name that Type.GetType can
        /// resolve, which means assembly-qualified unless the type lives in mscorlib or the calling
        /// assembly. The type also needs a constructor that takes the field collection, the type
        /// name and the display name. If resolving or construction fails, the exception is logged
        /// and null is returned.
        /// </summary>
        public FieldProperties CreateField(string displayName, SPFieldType type, bool required, bool multivalued, string typeAsString,
            string fullTypeString)
        {
            try
            {
                Log.WriteElementCreating(string.Format("Field (displayName = {0}, type = {1}, required = {2}, typeName = {3}",
                displayName, type.ToString(), required.ToString(), typeAsString));

                object[] args = { _currentList.Fields, typeAsString, displayName };
                SPField field = (SPField)Activator.CreateInstance(Type.GetType(fullTypeString), args);
                // The string returned by Fields.Add is used to fetch the stored field back. The
                // settings below are made on that fetched instance, not on the one passed to Add.
                SPField childField = _currentList.Fields[_currentList.Fields.Add(field)];
                childField.Title = displayName;
                childField.Required = required;

                switch (type)
                {
                    // Multiple values are applied only to User fields.
                    case SPFieldType.User:
                        ((SPFieldUser)childField).AllowMultipleValues = multivalued;
                        break;
                }
                // One Update commits the title, the required flag and, for User fields, the
                // multiple-values flag.
                childField.Update();

                FieldProperties properties = new FieldProperties(childField);
                Fields.Add(properties);
                Log.WriteElementCreated("Field");
                return properties;
            }
            catch (Exception xe)
            {
                Log.WriteException(xe, "Field cannot be created", string.Format("displayName = {0}, type = {1}, required = {2}, typeName = {3}",
                    displayName, type, required, typeAsString));
            }
            return null;
        }

        /// <summary>
        /// Creates a public view: the last Views.Add argument, false, means not personal. isDefault
        /// makes it the list's default view. On failure the error is logged, null is returned, and
        /// nothing is added to Views.
        /// </summary>
        public ViewProperties CreateChildView(string viewName, System.Collections.Specialized.StringCollection viewFields, string query, uint rowLimit,
            bool paged, bool isDefault, SPViewCollection.SPViewType type)
        {
            Log.WriteElementCreating(string.Format("View (viewName = {0})", viewName));
            ViewProperties view = null;
            try
            {
                view = new ViewProperties(_currentList.Views.Add(viewName, viewFields, query, rowLimit, paged, isDefault, type, false));
                Views.Add(view);
            }
            catch (Exception xe)
            {
                Log.WriteException(xe, "Cannot create view", string.Format("viewName = {0}, viewFields = {1}, query = {2}, rowLimit = {3}, paged = {4}, isDefault = {5}, type = {6}",
                    viewName, viewFields, query, rowLimit, paged, isDefault, type));
            }
            Log.WriteElementCreated("View");
            return view;
        }

        /// <summary>
        /// Builds a new assignment for the group, creating the group through GetGroup if needed. It
        /// binds each non-Guest definition that GetRoleDefinition resolves. If the list still
        /// inherits, inheritance is broken without copying first. The assignment is added to the
        /// list only when it has at least one binding; otherwise a message is logged.
        /// </summary>
        public RoleAssignmentProperties CreateRoleAssignment(string memberGroupName, List<RoleDefinitionProperties> roleDefinitions)
        {
            Log.WriteElementCreating(string.Format("Role Association (memberGroupName = {0})", memberGroupName));

            if (!_currentList.HasUniqueRoleAssignments)
                _currentList.BreakRoleInheritance(false);
            SPRoleAssignment roleAssignment = new SPRoleAssignment(GetGroup(memberGroupName));
            
            foreach (RoleDefinitionProperties roleDefinition in roleDefinitions)
            {
                // A definition that matches neither by name nor by permissions is left out.
                if(roleDefinition.Type != SPRoleType.Guest && GetRoleDefinition(roleDefinition.Name, roleDefinition.BasePermissions) != null)
                    roleAssignment.RoleDefinitionBindings.Add(GetRoleDefinition(roleDefinition.Name, roleDefinition.BasePermissions));
            }
            try
            {
                if (roleAssignment.RoleDefinitionBindings.Count > 0)
                    _currentList.RoleAssignments.Add(roleAssignment);
                else
                    Log.WriteImportant(string.Format("There is no Role definition defined for role Association (memberGroupName = {0}) on list {1}",
                        memberGroupName, _currentList.Title));
            }
            catch (Exception xe)
            {
                Log.WriteException(xe,
                    string.Format("Cannot apply Role definitions defined for role Association (memberGroupName = {0}) on list {1}",
                    memberGroupName, _currentList.Title), string.Empty);
            }

            // The snapshot is appended to RoleAssignments even when the assignment was not added
            // to the list.
            RoleAssignmentProperties properties =
                new RoleAssignmentProperties(roleAssignment);
            RoleAssignments.Add(properties);
            Log.WriteElementCreated("Role Association");

            return properties;
        }

        /// <summary>
        /// Returns the site group with this name. If the indexer throws, it creates a group of that
        /// name with the current user as owner and default user and an empty description, then
        /// reads it back. A failure in that Add propagates to the caller.
        /// </summary>
        private SPGroup GetGroup(string groupName)
        {
            try { return _currentList.ParentWeb.SiteGroups[groupName]; }
            catch (Exception)
            {
                _currentList.ParentWeb.SiteGroups.Add(groupName, _currentList.ParentWeb.CurrentUser, _currentList.ParentWeb.CurrentUser, string.Empty);
                return _currentList.ParentWeb.SiteGroups[groupName];
            }
        }

        private PublishingPageProperties CreateChildPublishingPage(string url, string layout, string title, string audience)
        {
            Log.WriteElementCreating(string.Format("Publishing Page (url = {0}, layout = {1}, title = {2}, audience = {3})",
                url, layout, title, audience));

            PublishingPageProperties properties = null;
            // The order matters: check-in, then publish of a draft, then approval. Each later step
            // needs the file state left by the previous one. The parent web is the list's own and
            // stays open.
            SPWeb web = _currentList.ParentWeb;
            PublishingWeb publishingWeb = PublishingWeb.GetPublishingWeb(web);
            // The settings of the web's Pages library decide which of the check-in, publish and
            // approve steps below run. Example: with ForceCheckout off and moderation on, there is
            // no check-in, the file is published only if it is a draft, and then it is approved.
            SPList pageList = web.Lists[PublishingWeb.GetPagesListId(web)];

            // GetPageLayout returns null when no layout name matches exactly, and that null is
            // passed to Add as it is.
            PublishingPage publishingPage = publishingWeb.GetPublishingPages().Add(url, GetPageLayout(layout));
            publishingPage.Title = title;
            publishingPage.Audience = audience;
            publishingPage.Update();

            if (pageList.ForceCheckout)
                publishingPage.CheckIn("");

            if (publishingPage.ListItem.File.Level == SPFileLevel.Draft)
                publishingPage.ListItem.File.Publish("");

            if (pageList.EnableModeration)
                publishingPage.ListItem.File.Approve("");

            properties = new PublishingPageProperties(publishingPage);
            PublishingPages.Add(properties);
            Log.WriteElementCreated("Publishing Page");
            return properties;
        }

        /// <summary>
        /// Builds a full snapshot, with all child collections, of another list in the same web,
        /// found by title.
        /// </summary>
        private ListProperties GetListInCurrentWeb(string listName)
        {
            return new ListProperties(_currentList.ParentWeb.Lists[listName]);
        }

        #endregion

        #region Get & Set

        /// <summary>
        /// Compares lowercased internal names, so "Title" matches "title". The first match wins,
        /// and null comes back when there is none. The view, content type, page and role assignment
        /// lookups below work the same way on their own keys.
        /// </summary>
        private FieldProperties GetFieldProperties(string fieldName)
        {
            foreach (FieldProperties field in Fields)
            {
                if (field.InternalName.ToLower() == fieldName.ToLower())
                    return field;
            }
            return null;
        }

        private ViewProperties GetViewProperties(string viewTitle)
        {
            foreach (ViewProperties view in Views)
            {
                if(view.Title.ToLower() == viewTitle.ToLower())
                    return view;
            }
            return null;
        }

        /// <summary>
        /// The loaded list is searched without regard to case. The root web fallback uses
        /// List.Contains, which is case-sensitive. So "document" finds a loaded "Document", but not
        /// one that exists only on the root web.
        /// </summary>
        private ContentTypeProperties GetContentTypeProperties(string contentTypeName)
        {
            foreach (ContentTypeProperties contentTypeProperties in ContentTypes)
            {
                if(contentTypeProperties.Name.ToLower() == contentTypeName.ToLower())
                    return contentTypeProperties;
            }

            List<string> rootContentTypeNames = new List<string>();
            foreach (SPContentType contentType in _currentList.ParentWeb.Site.RootWeb.ContentTypes)
            {
                rootContentTypeNames.Add(contentType.Name);
            }
            if (rootContentTypeNames.Contains(contentTypeName))
                return new ContentTypeProperties(_currentList.ParentWeb.Site.RootWeb.ContentTypes[contentTypeName]);
            else
                return null;
        }

        private PublishingPageProperties GetPublishingPageProperties(string publishingPageUrl)
        {
            foreach (PublishingPageProperties publishingPage in PublishingPages)
            {
                if(publishingPage.Url.ToLower() == publishingPageUrl.ToLower())
                    return publishingPage;
            }
            return null;
        }

        /// <summary>
        /// Searches the site's page layouts by Name with exact, case-sensitive equality, and
        /// returns null when none matches.
        /// </summary>
        private PageLayout GetPageLayout(string pageLayoutName)
        {
            PublishingSite publishingSite = new PublishingSite(_currentList.ParentWeb.Site);
            PageLayoutCollection pageLayouts = publishingSite.GetPageLayouts(true);
            foreach (PageLayout pageLayout in pageLayouts)
            {
                if (pageLayout.Name == pageLayoutName)
                    return pageLayout;
            }
            return null;
        }

        /// <summary>
        /// Finds a loaded or added assignment by group name, ignoring case.
        /// </summary>
        private RoleAssignmentProperties GetRoleAssignmentProperties(string memberGroupName)
        {
            foreach (RoleAssignmentProperties roleAssignment in RoleAssignments)
            {
                if (roleAssignment.MemberGroupName.ToLower() == memberGroupName.ToLower())
                    return roleAssignment;
            }
            return null;
        }

        /// <summary>
        /// Normalizes a list reference. The keywords docs, self and userinfo, in any case, map to
        /// their fixed spellings. Anything else is read as a Guid, and the list with that id
        /// supplies its title. If parsing or the list lookup throws, the lowercased input is
        /// returned. Examples: "SELF" gives "Self"; "Tasks" gives "tasks".
        /// </summary>
        private string LookupListName(string listNameOrID)
        {
            listNameOrID = listNameOrID.ToLower();
            switch (listNameOrID)
            {
                case "docs":
                    return "Docs";
                case "self":
                    return "Self";
                case "userinfo":
                    return "UserInfo";
                default:
                    try
                    {
                        Guid listID = new Guid(listNameOrID);
                        return _currentList.ParentWeb.Lists[listID].Title;
                    }
                    catch
                    {
                        return listNameOrID;
                    }
            }
        }

        #endregion
    }
}

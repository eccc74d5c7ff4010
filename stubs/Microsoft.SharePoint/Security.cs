// Stand-in for the server object model: users, groups, permission levels and role assignments, kept
// in memory. Lookups by name ignore case and throw ArgumentException when nothing matches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public abstract class SPMember
    {
    }

    public abstract class SPPrincipal : SPMember
    {
        internal SPPrincipal(string name)
        {
            ID = Farm.NextId();
            Name = name;
        }

        public int ID { get; private set; }
        public string Name { get; set; }
    }

    public class SPUser : SPPrincipal
    {
        internal SPUser(string loginName, string name) : base(name) { LoginName = loginName; }

        public string LoginName { get; private set; }
    }

    public class SPGroup : SPPrincipal
    {
        internal SPGroup(string name, string description) : base(name)
        {
            Description = description;
            RequestToJoinLeaveEmailSetting = string.Empty;
            Users = new SPUserCollection();
        }

        public bool AllowMembersEditMembership { get; set; }
        public bool AllowRequestToJoinLeave { get; set; }
        public bool AutoAcceptRequestToJoinLeave { get; set; }
        public string Description { get; set; }
        public string RequestToJoinLeaveEmailSetting { get; set; }
        public SPUserCollection Users { get; private set; }

        public void AddUser(SPUser user)
        {
            if (!Users.Items.Contains(user)) Users.Items.Add(user);
        }

        /// <summary>
        /// Does nothing in this stub, where changes to a group are live in memory at once; in
        /// SharePoint, Update saves them to the database.
        /// </summary>
        public void Update() { }
    }

    public class SPUserCollection : IEnumerable
    {
        internal List<SPUser> Items = new List<SPUser>();

        internal SPUser Add(string loginName, string name)
        {
            SPUser user = new SPUser(loginName, name);
            Items.Add(user);
            return user;
        }

        public SPUser this[string loginName]
        {
            get { return Farm.Find(Items, u => u.LoginName, loginName); }
        }

        public void RemoveCollection(string[] loginNames)
        {
            Items.RemoveAll(u => loginNames.Contains(u.LoginName, StringComparer.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPGroupCollection : IEnumerable
    {
        internal List<SPGroup> Items = new List<SPGroup>();
        private readonly SPSite _site;

        internal SPGroupCollection(SPSite site) { _site = site; }

        public SPGroup this[string name]
        {
            get { return Farm.Find(Items, g => g.Name, name); }
        }

        public int Count { get { return Items.Count; } }

        /// <summary>Creates a site group; the name must be new in the site collection.</summary>
        public void Add(string name, SPMember owner, SPUser defaultUser, string description)
        {
            if (_site._groups.Items.Any(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("The group " + name + " already exists.");
            _site._groups.Items.Add(new SPGroup(name, description));
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPRoleAssignment
    {
        public SPRoleAssignment(SPPrincipal principal)
        {
            Member = principal;
            RoleDefinitionBindings = new SPRoleDefinitionBindingCollection();
        }

        public SPPrincipal Member { get; private set; }
        public SPRoleDefinitionBindingCollection RoleDefinitionBindings { get; private set; }

        /// <summary>
        /// Does nothing in this stub; binding changes are already live, while SharePoint saves them
        /// only on Update.
        /// </summary>
        public void Update() { }
    }

    public class SPRoleAssignmentCollection : IEnumerable
    {
        internal List<SPRoleAssignment> Items = new List<SPRoleAssignment>();
        private bool _inherited;

        public int Count { get { return Items.Count; } }

        /// <summary>These assignments as an object that inherits them sees them: readable, not changeable.</summary>
        internal SPRoleAssignmentCollection Inherited() { return new SPRoleAssignmentCollection { Items = Items, _inherited = true }; }

        private void CheckOwn()
        {
            if (_inherited) throw new InvalidOperationException("The role assignments are inherited: break the inheritance first.");
        }

        /// <summary>Adds the assignment, or merges its bindings into the member's existing one.</summary>
        public void Add(SPRoleAssignment roleAssignment)
        {
            CheckOwn();
            if (roleAssignment.RoleDefinitionBindings.Count == 0) throw new ArgumentException("A role assignment needs at least one permission level.");
            SPRoleAssignment existing = Items.FirstOrDefault(a => a.Member.ID == roleAssignment.Member.ID);
            if (existing == null)
                Items.Add(roleAssignment);
            else if (existing != roleAssignment)
                foreach (SPRoleDefinition definition in roleAssignment.RoleDefinitionBindings.Items.ToList())
                    existing.RoleDefinitionBindings.Add(definition);
        }

        public void Remove(int index) { CheckOwn(); Items.RemoveAt(index); }

        public void Remove(SPPrincipal principal) { CheckOwn(); Items.RemoveAll(a => a.Member.ID == principal.ID); }

        public SPRoleAssignment GetAssignmentByPrincipal(SPPrincipal principal)
        {
            SPRoleAssignment assignment = Items.FirstOrDefault(a => a.Member.ID == principal.ID);
            if (assignment == null) throw new ArgumentException(principal.Name + " has no role assignment here.");
            return assignment;
        }

        /// <summary>A new collection holding copies of these assignments, or an empty one.</summary>
        internal SPRoleAssignmentCollection CopyIf(bool copy)
        {
            SPRoleAssignmentCollection collection = new SPRoleAssignmentCollection();
            if (copy)
                foreach (SPRoleAssignment assignment in Items)
                {
                    SPRoleAssignment clone = new SPRoleAssignment(assignment.Member);
                    clone.RoleDefinitionBindings.Items.AddRange(assignment.RoleDefinitionBindings.Items);
                    collection.Items.Add(clone);
                }
            return collection;
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPRoleDefinition
    {
        public SPRoleDefinition()
        {
            Name = Description = string.Empty;
        }

        /// <summary>A new permission level with the name, description, permissions and order of another.</summary>
        public SPRoleDefinition(SPRoleDefinition roleDefinition)
        {
            Name = roleDefinition.Name;
            Description = roleDefinition.Description;
            BasePermissions = roleDefinition.BasePermissions;
            Order = roleDefinition.Order;
        }

        public SPBasePermissions BasePermissions { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public bool Hidden { get; internal set; }
        public int Id { get; internal set; }
        public SPRoleType Type { get; internal set; }
        public SPWeb ParentWeb { get; internal set; }

        /// <summary>
        /// Does nothing in this stub; edits to the permission level are live at once, while
        /// SharePoint saves them only on Update.
        /// </summary>
        public void Update() { }
    }

    public class SPRoleDefinitionCollection : IEnumerable
    {
        private readonly SPWeb _web;

        internal SPRoleDefinitionCollection(SPWeb web) { _web = web; }

        public SPRoleDefinition this[string name]
        {
            get { return Farm.Find(_web.DefinitionList, d => d.Name, name); }
        }

        public int Count { get { return _web.DefinitionList.Count; } }

        public void Add(SPRoleDefinition roleDefinition)
        {
            if (_web.DefinitionList.Any(d => string.Equals(d.Name, roleDefinition.Name, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("The permission level " + roleDefinition.Name + " already exists.");
            if (roleDefinition.Id == 0) roleDefinition.Id = Farm.NextId();
            roleDefinition.ParentWeb = _web;
            _web.DefinitionList.Add(roleDefinition);
        }

        /// <summary>Gives the site its own permission levels, copied from its parent's when asked.</summary>
        public void BreakInheritance(bool copyRoleDefinitions, bool keepRoleAssignments)
        {
            if (_web._ownDefinitions != null) return;
            _web._ownDefinitions = new List<SPRoleDefinition>();
            if (copyRoleDefinitions)
                foreach (SPRoleDefinition definition in _web._parent.DefinitionList)
                    _web._ownDefinitions.Add(new SPRoleDefinition(definition) { Id = definition.Id, Type = definition.Type, Hidden = definition.Hidden, ParentWeb = _web });
            if (!keepRoleAssignments && _web.HasUniqueRoleAssignments) _web.RoleAssignments.Items.Clear();
        }

        public IEnumerator GetEnumerator() { return _web.DefinitionList.GetEnumerator(); }
    }

    public class SPRoleDefinitionBindingCollection : IEnumerable
    {
        internal List<SPRoleDefinition> Items = new List<SPRoleDefinition>();

        public int Count { get { return Items.Count; } }

        public void Add(SPRoleDefinition roleDefinition)
        {
            if (roleDefinition == null) throw new ArgumentNullException("roleDefinition");
            if (!Contains(roleDefinition)) Items.Add(roleDefinition);
        }

        /// <summary>Copies of a permission level keep its Id, so they count as the same level.</summary>
        public bool Contains(SPRoleDefinition roleDefinition)
        {
            return roleDefinition != null && Items.Any(d => d == roleDefinition || d.Id == roleDefinition.Id);
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    /// <summary>
    /// Only three of SharePoint's role types are defined in this stub, and they keep SharePoint's
    /// values; the types in between, such as Reader and Contributor, are absent.
    /// </summary>
    public enum SPRoleType
    {
        None = 0,
        Guest = 1,
        Administrator = 5,
    }

    /// <summary>Only the masks that the sample farm and the serializer need are named.</summary>
    [Flags]
    public enum SPBasePermissions : ulong
    {
        EmptyMask = 0,
        ViewListItems = 0x1,
        AddListItems = 0x2,
        EditListItems = 0x4,
        DeleteListItems = 0x8,
        ApproveItems = 0x10,
        OpenItems = 0x20,
        Open = 0x10000,
        ViewPages = 0x20000,
        ManageWeb = 0x40000000,
        FullMask = 0x7FFFFFFFFFFFFFFF,
    }
}

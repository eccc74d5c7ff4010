// Stand-in for the server object model: a site's quick launch and top bar, each the children of a
// hidden root node, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SharePoint.Navigation
{
    public class SPNavigation
    {
        internal SPNavigation(SPWeb web)
        {
            Web = web;
            QuickLaunch = new SPNavigationNode(string.Empty, string.Empty, false) { Navigation = this }.Children;
            TopNavigationBar = new SPNavigationNode(string.Empty, string.Empty, false) { Navigation = this }.Children;
        }

        public bool UseShared { get; set; }
        public SPNavigationNodeCollection QuickLaunch { get; private set; }
        public SPNavigationNodeCollection TopNavigationBar { get; private set; }
        public SPWeb Web { get; private set; }
    }

    public class SPNavigationNode
    {
        public SPNavigationNode(string title, string url, bool isExternal)
        {
            Title = title;
            Url = url;
            IsExternal = isExternal;
            Children = new SPNavigationNodeCollection(this);
            Properties = new Hashtable();
        }

        public string Title { get; set; }
        public string Url { get; set; }
        public bool IsExternal { get; private set; }
        public SPNavigationNode Parent { get; internal set; }
        public SPNavigationNodeCollection Children { get; private set; }
        public SPNavigation Navigation { get; internal set; }
        public Hashtable Properties { get; private set; }

        /// <summary>Moves the node to the end of the given collection.</summary>
        public void MoveToLast(SPNavigationNodeCollection nodes)
        {
            if (Parent != null) Parent.Children.Items.Remove(this);
            nodes.AddAsLast(this);
        }

        /// <summary>
        /// Does nothing here, since node changes are held in memory as they are made; in
        /// SharePoint, Update writes the node's changes to the content database.
        /// </summary>
        public void Update() { }
    }

    public class SPNavigationNodeCollection : IEnumerable
    {
        internal List<SPNavigationNode> Items = new List<SPNavigationNode>();
        private readonly SPNavigationNode _owner;

        internal SPNavigationNodeCollection(SPNavigationNode owner) { _owner = owner; }

        public int Count { get { return Items.Count; } }
        public SPNavigation Navigation { get { return _owner.Navigation; } }

        public SPNavigationNode AddAsLast(SPNavigationNode node)
        {
            node.Parent = _owner;
            node.Navigation = _owner.Navigation;
            Items.Add(node);
            return node;
        }

        public void Delete(SPNavigationNode node) { Items.Remove(node); }

        /// <summary>Enumerates the live nodes: adding or deleting one meanwhile ends the enumeration with an error.</summary>
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }
}

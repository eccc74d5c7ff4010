using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Utilities;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    /// <summary>
    /// Snapshot of one navigation node and its subtree, able to reapply itself to a live node; the
    /// live node is held only when built from one.
    /// </summary>
    public class NodeProperties
    {
        /// <summary>
        /// Child nodes of the current node
        /// </summary>
        public List<NodeProperties> Children = new List<NodeProperties>();

        /// <summary>
        /// Stored with the web's server-relative path replaced by "{Web}", so a saved tree can be
        /// applied to a web at another path.
        /// </summary>
        public string Url = string.Empty;
        public string Title = string.Empty;
        public bool IsExternal = false;
        public string Audience = string.Empty;
        public string Target = string.Empty;

        /// <summary>
        /// Stays null for instances built by the parameterless constructor, so Update must only be
        /// called on instances loaded from a live node.
        /// </summary>
        private SPNavigationNode _currentNode = null;
        
        /// <summary>
        /// This constructor is needed for backups of the structure.
        /// </summary>
        public NodeProperties()
        { }

        public NodeProperties(SPNavigationNode node)
        {
            Load(node);
        }

        /// <summary>
        /// Loads the node (and it's children) properties
        /// </summary>
        public void Load(SPNavigationNode node)
        {
            _currentNode = node;
            LoadProperties();
            // Properties load before children, and each child loads its own subtree recursively,
            // so a deep menu is captured in one call.
            LoadChildElements();
        }

        /// <summary>
        /// Loads the child elements (and their children) recursivly
        /// </summary>
        private void LoadChildElements()
        {
            foreach (SPNavigationNode child in _currentNode.Children)
            {
                Children.Add(new NodeProperties(child));
            }
        }

        /// <summary>
        ///  Loads the node's properties
        /// </summary>
        private void LoadProperties()
        {
            // Every occurrence of the web path is replaced, not only a leading one; a root site's
            // path "/" stands only before a server-relative URL.
            if (_currentNode.Navigation.Web.ServerRelativeUrl == "/")
                Url = _currentNode.Url.StartsWith("/") ? "{Web}" + _currentNode.Url : _currentNode.Url;
            else
                Url = _currentNode.Url.Replace(_currentNode.Navigation.Web.ServerRelativeUrl, "{Web}");
            Title = _currentNode.Title;
            IsExternal = _currentNode.IsExternal;
            // Audience and Target keep their empty defaults when the property is missing or not a
            // string.
            if (!string.IsNullOrEmpty(_currentNode.Properties["Audience"] as string))
                Audience = _currentNode.Properties["Audience"].ToString();
            if (!string.IsNullOrEmpty(_currentNode.Properties["Target"] as string))
                Target = _currentNode.Properties["Target"].ToString();
        }

        /// <summary>
        /// Updates the current node recursivly using the properties param
        /// </summary>
        /// <param name="properties"></param>
        public void Update(NodeProperties properties)
        {
            UpdateProperties(properties);
            UpdateChildNodes(properties);
        }

        /// <summary>
        /// Updates the node's properties using the properties param
        /// </summary>
        /// <param name="properties"></param>
        private void UpdateProperties(NodeProperties properties)
        {
            Log.WriteElementUpgrading("Properties");

            // Applies the reverse of the "{Web}" substitution made in LoadProperties.
            _currentNode.Url = properties.Url.Replace("{Web}", _currentNode.Navigation.Web.ServerRelativeUrl.TrimEnd('/'));
            _currentNode.Title = properties.Title;

            // An empty Target or Audience leaves the existing value in place rather than clearing
            // it.
            if (!string.IsNullOrEmpty(properties.Target))
                _currentNode.Properties["Target"] = properties.Target;
            if (!string.IsNullOrEmpty(properties.Audience))
                _currentNode.Properties["Audience"] = properties.Audience;

            _currentNode.Update();
            Log.WriteElementUpgraded("Properties");
        }

        /// <summary>
        /// Updates the child nodes using the properties param
        /// </summary>
        /// <param name="properties"></param>
        private void UpdateChildNodes(NodeProperties properties)
        {
            Log.WriteElementUpgrading("Nodes");
            foreach (NodeProperties childProperties in properties.Children)
            {
                // Children are matched by title, ignoring case; with duplicate titles the first
                // match receives every update.
                NodeProperties currentChildProperties = GetNodeProperties(childProperties.Title);
                // If the specified child exists
                if (currentChildProperties != null)
                    currentChildProperties.Update(childProperties);
                else // The child node doesn't exist
                {
                    // Add the child node to current node recursively
                    NodeProperties newNode = CreateNode(childProperties.Title,
                                                        childProperties.Url.Replace("{Web}", _currentNode.Navigation.Web.ServerRelativeUrl.TrimEnd('/')),
                                                        childProperties.IsExternal);
                    // CreateNode returns null when creation failed, and that child's subtree is
                    // skipped.
                    if (newNode != null)
                        newNode.Update(childProperties);
                }
            }
            Log.WriteElementUpgraded("Nodes");
        }

        /// <summary>
        /// Gets the node that has the title specified in the parameter
        /// </summary>
        /// <param name="nodeTitle"></param>
        /// <returns>NodeProperties if the node is found or null if it's not</returns>
        private NodeProperties GetNodeProperties(string nodeTitle)
        {
            foreach (NodeProperties node in Children)
            {
                // Throws if either title is null.
                if (node.Title.ToLower() == nodeTitle.ToLower())
                    return node;
            }
            return null;
        }
        /// <summary>
        /// Creates a new node under the current node
        /// </summary>
        /// <param name="title">Node title</param>
        /// <param name="url">Node url</param>
        /// <param name="external">Is it an external link (True = External)</param>
        /// <returns>The created node</returns>
        private NodeProperties CreateNode(string title, string url, bool external)
        {
            Log.WriteElementCreating(string.Format("Node (title = {0}, url = {1}, external = {2}", title, url, external.ToString()));
            NodeProperties newNode = null;
            try
            {
                SPNavigationNode node = new SPNavigationNode(title, url, external);
                // The node must be attached to the tree before it is wrapped, because loading
                // reads its Navigation.Web.
                _currentNode.Children.AddAsLast(node);
                newNode = new NodeProperties(node);
                // Adding it to Children lets later siblings with the same title match it instead
                // of creating another node.
                Children.Add(newNode);

                Log.WriteElementCreated("Node");
            }
            catch (Exception objException)
            {
                Log.WriteException(objException, "Cannot create node", string.Format("Node (title = {0}, url = {1}, external = {2}", title, url, external.ToString()));
            }
            return newNode;
        }
    }
}

/*
 * Mirrors a web's top navigation as a list of NodeProperties and applies wanted nodes back to it.
 * Load keeps the live node collection and fills Nodes from it. Update then walks another
 * instance's Nodes, updating the node with a matching title or else adding a new node to the live
 * collection. Update needs a prior Load, since it relies on the kept collection.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class TopNavigationProperties
    {
        public List<NodeProperties> Nodes = new List<NodeProperties>();

        #region IPropertySheet Members
        private SPNavigationNodeCollection _currentNodes = null;

        public TopNavigationProperties()
        {
        }

        public TopNavigationProperties(SPNavigationNodeCollection topNavigationNodes)
        {
            Load(topNavigationNodes);
        }

        public void Load(SPNavigationNodeCollection topNavigationNodes)
        {
            _currentNodes = topNavigationNodes;
            LoadProperties(topNavigationNodes);
        }

        private void LoadProperties(SPNavigationNodeCollection topNavigationNodes)
        {
            if (topNavigationNodes != null)
            {
                foreach (SPNavigationNode node in topNavigationNodes)
                {
                    // Nodes whose NodeType property is "Area" are left out; a node without that
                    // property is kept.
                    if (node.Properties["NodeType"] == null || node.Properties["NodeType"].ToString() != "Area")
                        Nodes.Add(new NodeProperties(node));
                }
            }
        }

        private NodeProperties CreateNode(string title, string url, bool external)
        {
            Log.WriteElementCreating(string.Format("Node (title = {0}, url = {1}, external = {2}", title, url, external.ToString()));
            SPNavigationNode node = new SPNavigationNode(title, url, external);

            // The new node goes to the end of the live collection and also into Nodes. A later
            // entry with the same title in the same Update call therefore updates this node rather
            // than adding a second one.
            _currentNodes.AddAsLast(node);

            NodeProperties newNode = new NodeProperties(node);
            Nodes.Add(newNode);
            Log.WriteElementCreated("Node");

            return newNode;
        }

        public void Update(TopNavigationProperties properties)
        {
            Log.WriteElementUpgrading("Properties");
            foreach (NodeProperties node in properties.Nodes)
            {
                NodeProperties existingNode = GetNodeProperties(node.Title);
                if (existingNode != null)
                {
                    existingNode.Update(node);
                }
                else
                {
                    // The {Web} token becomes the web's server-relative URL without its trailing
                    // slash. For "/sites/a/", "{Web}/Pages/x.aspx" becomes
                    // "/sites/a/Pages/x.aspx"; for the root "/", it becomes "/Pages/x.aspx".
                    NodeProperties newNode = CreateNode(node.Title, node.Url.Replace("{Web}", _currentNodes.Navigation.Web.ServerRelativeUrl.TrimEnd('/')), node.IsExternal);
                    newNode.Update(node);
                }
            }
            Log.WriteElementUpgraded("Properties");
        }

        private NodeProperties GetNodeProperties(string nodeTitle)
        {
            foreach (NodeProperties node in Nodes)
            {
                // Titles are matched ignoring case, and the first match in Nodes wins.
                if (node.Title.ToLower() == nodeTitle.ToLower())
                    return node;
            }
            return null;
        }

        #endregion IPropertySheet Members
    }
}

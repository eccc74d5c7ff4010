/*
 * Takes a snapshot of a quick launch navigation collection as a list of NodeProperties and merges
 * another snapshot into the live collection. Load stores the collection and wraps each node whose
 * "NodeType" property is not "Area". Update then walks the other snapshot's nodes and matches each
 * one to a loaded node by URL, after replacing the {Web} token with the web's server-relative URL.
 * It either updates the match or adds a new node at the end. Load must run first, because matching
 * and node creation both go through the stored collection.
 */
using System.Collections.Generic;
using Microsoft.SharePoint.Navigation;
using System;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class QuickLaunchProperties
    {

        // Private variables
        private SPNavigationNodeCollection _currentNodes = null;

        // Publics      
        public List<NodeProperties> Nodes = new List<NodeProperties>();


       // Constructors       
        public QuickLaunchProperties() { }

        public QuickLaunchProperties(SPNavigationNodeCollection quickLaunchNodes)
        {
            Load(quickLaunchNodes);
        }

        public void Load(SPNavigationNodeCollection quickLaunchNodes)
        {
            // Kept so that Update can add nodes to this same collection and read its web's URL.
            _currentNodes = quickLaunchNodes;
            LoadProperties(quickLaunchNodes);               
        }
          
        private void LoadProperties(SPNavigationNodeCollection quickLaunchNodes)
        {
            if (quickLaunchNodes != null)
            {
                // Nodes is not cleared here, so each Load call appends to what is already held.
                foreach (SPNavigationNode node in quickLaunchNodes)
                {
                    if (node.Properties["NodeType"] == null || node.Properties["NodeType"].ToString() != "Area") Nodes.Add(new NodeProperties(node));
                }
            }            
        }

        public void  Update(QuickLaunchProperties properties)
        {
            UpdateChildNodes(properties);
        }     

        private void  UpdateChildNodes(QuickLaunchProperties properties)
        {
            Log.WriteElementUpgrading("Nodes");

            NodeProperties existingNodeProperties, updatedNodeProperties;

            foreach (NodeProperties nodeProperties in properties.Nodes)
            {
                existingNodeProperties = GetNodeProperties(nodeProperties.Url);

                if (existingNodeProperties != null)
                {
                    existingNodeProperties.Update(nodeProperties);
                }
                else                
                {
                    // Only the exact "{Web}" spelling is replaced on this path, with the trailing
                    // slash trimmed. For a server-relative URL of "/sites/hr/",
                    // "{Web}/Lists/Tasks" becomes "/sites/hr/Lists/Tasks", and on a root web "/"
                    // gives "/Lists/Tasks".
                    updatedNodeProperties = CreateNode(nodeProperties.Title, nodeProperties.Url.Replace("{Web}", _currentNodes.Navigation.Web.ServerRelativeUrl.TrimEnd('/')), nodeProperties.IsExternal);
                    // Null means creation failed and was logged, so the source's remaining
                    // settings are not applied to that node.
                    if (updatedNodeProperties != null) updatedNodeProperties.Update(nodeProperties);
                }

                
            }

            Log.WriteElementUpgraded("Nodes");
        }

        private NodeProperties  GetNodeProperties(string nodeUrl)
        {
            // Return NodeProperties of specific node on given url
            nodeUrl = nodeUrl.ToLower().Replace("{web}", _currentNodes.Navigation.Web.ServerRelativeUrl.TrimEnd('/')).ToLower();
            // Both sides are lowercased before the token is replaced, so "{WEB}/Pages" and
            // "{web}/pages" resolve to the same URL; the first match in list order wins.
            foreach (NodeProperties nodeProperties in Nodes)
            {
                if (nodeProperties.Url.ToLower().Replace("{web}", _currentNodes.Navigation.Web.ServerRelativeUrl.TrimEnd('/')).ToLower() == nodeUrl) return nodeProperties;
            }
            return null;
        }
       
        private NodeProperties CreateNode(string title, string url, bool external)
        {
            NodeProperties nodeProperties = null;
            try
            {
                SPNavigationNode currentNode = new SPNavigationNode(title, url, external);
                _currentNodes.AddAsLast(currentNode);
                nodeProperties = new NodeProperties(currentNode);
                // Appending to Nodes lets a later source entry with the same URL, in the same
                // Update, find and update this node instead of adding another.
                Nodes.Add(nodeProperties);
            }
            catch (Exception ex)
            {              
                Log.WriteException(ex, "Cannot create node" , string.Format("title = {0}, url = {1}, external = {2}", title, url, external));
            }
            return nodeProperties;
        }

    }

    public class Comparer
    {
        public Comparer() {}
      
    }
}

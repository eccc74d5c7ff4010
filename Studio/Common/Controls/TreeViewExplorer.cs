/*
 * A user control that fills a TreeView on load with every site collection of every web application
 * in the farm. Each site's subsites are nested under it, and when ShowLists is set its lists are
 * added too. AddWebNode recurses through the sites, and AddNode stores a NodeTag in each node's
 * Tag, with its GeneratedKey as the node's Name. DisplayCheckBoxes and ShowLists are read only
 * while OnLoad runs, so set them before the control is shown. AllowMultipleSelection and
 * CloseWhenCheck are read on every check. SelectedNodeNames gathers the Names of checked nodes at
 * any depth.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace RENLAVO.SharePoint.RADStudio.Common.Controls
{
    /// <summary>
    /// Browses the farm: site collections, their sites and, with ShowLists, their lists. Each node's
    /// Name is its NodeTag.GeneratedKey, so TreeNodeUtil reads the picked site's URL from it.
    /// </summary>
    public class TreeViewExplorer : UserControl
    {
        public bool DisplayCheckBoxes = false;
        public bool CloseWhenCheck = false;
        public bool AllowMultipleSelection = true;
        public bool ShowLists = true;

        private readonly TreeView tvFarm = new TreeView();

        public TreeViewExplorer()
        {
            tvFarm.Dock = DockStyle.Fill;
            tvFarm.AfterCheck += new TreeViewEventHandler(tvFarm_AfterCheck);
            Controls.Add(tvFarm);
            Size = new System.Drawing.Size(400, 450);
        }

        /// <summary>
        /// The names of the checked nodes.
        /// </summary>
        public List<string> SelectedNodeNames
        {
            get
            {
                List<string> names = new List<string>();
                // The walk is depth-first with parents before children, so a checked site's name
                // comes ahead of the names of its checked subsites and lists.
                AddCheckedNames(tvFarm.Nodes, names);
                return names;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            tvFarm.CheckBoxes = DisplayCheckBoxes;
            // Clearing first means a second load rebuilds the tree instead of appending a
            // duplicate farm.
            tvFarm.Nodes.Clear();
            foreach (SPWebApplication webApplication in SPWebService.ContentService.WebApplications)
            {
                foreach (SPSite site in webApplication.Sites)
                    AddWebNode(tvFarm.Nodes, NodeTag.NodeType.Site, site.Url, site.RootWeb);
            }
        }

        private void AddWebNode(TreeNodeCollection nodes, NodeTag.NodeType nodeType, string siteUrl, SPWeb web)
        {
            // The collection URL passes down unchanged to every subsite and list, so each node's
            // tag carries the site collection it belongs to.
            TreeNode node = AddNode(nodes, new NodeTag(nodeType, siteUrl, web.Url, string.Empty, web.Title));
            foreach (SPWeb childWeb in web.Webs)
                AddWebNode(node.Nodes, NodeTag.NodeType.Web, siteUrl, childWeb);
            if (ShowLists)
            {
                foreach (SPList list in web.Lists)
                    AddNode(node.Nodes, new NodeTag(NodeTag.NodeType.List, siteUrl, web.Url, new Uri(new Uri(siteUrl), list.DefaultViewUrl).ToString(), list.Title));
            }
        }

        private TreeNode AddNode(TreeNodeCollection nodes, NodeTag tag)
        {
            TreeNode node = nodes.Add(tag.GeneratedKey, tag.ElementName);
            node.Tag = tag;
            return node;
        }

        private void AddCheckedNames(TreeNodeCollection nodes, List<string> names)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked) names.Add(node.Name);
                AddCheckedNames(node.Nodes, names);
            }
        }

        private void tvFarm_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only a node that becomes checked acts, so unchecking never clears other nodes or
            // closes the form.
            if (!e.Node.Checked)
                return;

            // Unchecking the other nodes raises this event again with Checked false, which returns above.
            if (!AllowMultipleSelection)
                UncheckAllBut(tvFarm.Nodes, e.Node);

            // FindForm is null while the control is not on a form, and then nothing is closed.
            if (CloseWhenCheck && FindForm() != null)
                FindForm().Close();
        }

        private void UncheckAllBut(TreeNodeCollection nodes, TreeNode keep)
        {
            foreach (TreeNode node in nodes)
            {
                // Only nodes that are actually checked get set, so the extra AfterCheck events
                // come from those nodes alone. The recursion also reaches the kept node's own
                // children.
                if (node != keep && node.Checked) node.Checked = false;
                UncheckAllBut(node.Nodes, keep);
            }
        }
    }
}

/*
 * Tests the TreeViewExplorer control, the NodeTag key format with the TreeNodeUtil getters that
 * read it, and the MainForm that hosts both tool screens. The explorer tests host the control in a
 * form and walk its inner TreeView recursively, finding nodes by the web URL stored in each node's
 * Name key. The key test builds a NodeTag directly and reads every part back. The main window test
 * checks that its two MDI children don't overlap and that a status raised on a worker thread
 * reaches the status strip while the test pumps messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RENLAVO.SharePoint.RADStudio;
using RENLAVO.SharePoint.RADStudio.Common;
using RENLAVO.SharePoint.RADStudio.Common.Controls;
using RENLAVO.SharePoint.RADStudio.ObjectProperties.Controls;
using RENLAVO.SharePoint.RADStudio.Tools.Controls;
using RENLAVO.SharePoint.RADStudio.UI.Common.Coordination;
using Xunit;

namespace Studio.Tests
{
    // The farm browser as the Security Copier's "Browse..." uses it, the node key rules it and the
    // copier rest on, and the main window that hosts the screens.
    public class TreeViewExplorerTests
    {
        private const string Source = "http://localhost/sites/source";
        private const string Target = "http://localhost/sites/target";

        [Fact]
        public void BrowseListsTheSitesAndClosesOnACheckKeepingOnlyThatSiteWhoseNameGivesItsUrl()
        {
            TestFarm.Load();
            TreeViewExplorer explorer = new TreeViewExplorer();
            // These settings show check boxes, allow a single selection, leave lists out and close
            // the dialog as soon as a box is checked.
            explorer.DisplayCheckBoxes = true;
            explorer.CloseWhenCheck = true;
            explorer.AllowMultipleSelection = false;
            explorer.ShowLists = false;
            // Stays null until the first tick. A second tick with the dialog still open means
            // checking a box did not close it.
            List<string> listed = null;
            bool stillOpen = false;

            // Hosted as SecurityCopier.ShowDialogControl does; a timer inside the modal loop checks
            // the source site, then its subsite "team" before the dialog has gone.
            using (Form form = new Form())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                form.Controls.Add(explorer);
                explorer.Dock = DockStyle.Fill;
                form.ShowInTaskbar = false;
                // The 200 ms interval lets the modal loop show the form and fill the tree before
                // the first tick.
                timer.Interval = 200;
                timer.Tick += (sender, e) =>
                {
                    // Only reached if the dialog outlived the first tick's checks; closing it here
                    // lets ShowDialog return and the assert below fail.
                    if (listed != null)
                    {
                        stillOpen = true;
                        form.Close();
                        return;
                    }
                    List<TreeNode> nodes = AllNodes(Tree(explorer).Nodes);
                    // Records each node as its type and web URL, in tree order, before any check
                    // changes the tree.
                    listed = nodes.Select(n => TreeNodeUtil.Instance.GetNodeType(n.Name) + " " + TreeNodeUtil.Instance.GetWebUrl(n.Name)).ToList();
                    Find(nodes, Source).Checked = true;
                    // With single selection, this later check has to replace the source site as
                    // the picked node.
                    Find(nodes, Source + "/team").Checked = true;
                };
                timer.Start();
                // Blocks until the dialog closes, with the timer's ticks running inside its
                // message loop.
                form.ShowDialog();
            }

            Assert.False(stillOpen);
            // No list nodes appear because ShowLists is false, and each site is followed by its
            // subsites.
            Assert.Equal(new[] { "Site " + Source, "Web " + Source + "/team", "Web " + Source + "/reports", "Site " + Target }, listed);
            string picked = Assert.Single(explorer.SelectedNodeNames);
            Assert.Equal(Source + "/team", TreeNodeUtil.Instance.GetWebUrl(picked));
        }

        [Fact]
        public void WithShowListsEachListIsANodeUnderItsSiteNamedByTheKey()
        {
            TestFarm.Load();
            TreeViewExplorer explorer = new TreeViewExplorer();
            using (Form form = new Form())
            {
                form.Controls.Add(explorer);
                form.Show();
                // ShowLists is left at its default here, and the list node found below shows that
                // lists are included.
                Application.DoEvents();

                TreeNode team = Find(AllNodes(Tree(explorer).Nodes), Source + "/team");
                // Single() also checks that team holds exactly one list node.
                TreeNode list = team.Nodes.Cast<TreeNode>().Single(n => TreeNodeUtil.Instance.GetNodeType(n.Name) == NodeType.List);
                Assert.Equal("Announcements", list.Text);
                Assert.Equal(Source, TreeNodeUtil.Instance.GetSiteUrl(list.Name));
                Assert.Equal(Source + "/team", TreeNodeUtil.Instance.GetWebUrl(list.Name));
                // For a list, the element URL is its default view page, while the element name is
                // the list title.
                Assert.Equal(Source + "/team/Lists/Announcements/AllItems.aspx", TreeNodeUtil.Instance.GetElementUrl(list.Name));
                Assert.Equal("Announcements", TreeNodeUtil.Instance.GetElementName(list.Name));
            }
        }

        [Fact]
        public void KeyJoinsTheFieldsWithHashesAndTheGettersReadThemBack()
        {
            // The arguments are type, site URL, web URL, element URL and element name, in the
            // order the key stores them.
            NodeTag tag = new NodeTag(NodeTag.NodeType.List, Source, Source + "/team", Source + "/team/Lists/News", "News");
            string key = tag.GeneratedKey;

            Assert.Equal("List##" + Source + "##" + Source + "/team##" + Source + "/team/Lists/News##News", key);
            // The relative URLs drop the site URL: "team" for the web and "/team/Lists/News" for
            // the element, and the root web gives an empty string.
            Assert.Equal("team", tag.WebRelativeUrl);
            Assert.Equal("/team/Lists/News", tag.ElementRelativeUrl);
            Assert.Equal("", new NodeTag(NodeTag.NodeType.Site, Source, Source, "", "Source").WebRelativeUrl);
            Assert.Equal(NodeType.List, TreeNodeUtil.Instance.GetNodeType(key));
            Assert.Equal(Source, TreeNodeUtil.Instance.GetSiteUrl(key));
            Assert.Equal(Source + "/team", TreeNodeUtil.Instance.GetWebUrl(key));
            Assert.Equal(Source + "/team/Lists/News", TreeNodeUtil.Instance.GetElementUrl(key));
            Assert.Equal("News", TreeNodeUtil.Instance.GetElementName(key));
            // A string with no "##" separator is not a key; ThrowsAny accepts ArgumentException or
            // any subclass of it.
            Assert.ThrowsAny<ArgumentException>(() => TreeNodeUtil.Instance.GetNodeType("Source"));
        }

        [Fact]
        public void MainWindowShowsBothScreensSideBySideAndAWorkerThreadsStatusReachesItsStatusLine()
        {
            TestFarm.Load();
            using (MainForm main = new MainForm())
            {
                main.Show();
                Application.DoEvents();

                Form[] children = main.MdiChildren;
                // Each child form holds its screen as its first control, and exactly one child is
                // needed for each screen type.
                Assert.Single(children, c => c.Controls[0] is DisposeChecker);
                Assert.Single(children, c => c.Controls[0] is SecurityCopier);
                // Compares the bounds of the first two children.
                Assert.False(children[0].Bounds.IntersectsWith(children[1].Bounds));

                Thread worker = new Thread(() => EventObserver.Instance.DoExecutionStatusChange("Copying from a worker"));
                worker.Start();
                // The worker has finished before any pumping starts, so the status only shows once
                // the UI thread processes its messages.
                worker.Join();
                ToolStripItem status = main.Controls.OfType<StatusStrip>().Single().Items[0];
                Stopwatch watch = Stopwatch.StartNew();
                // Pumps messages for up to five seconds, until the status text appears.
                while (status.Text != "Copying from a worker" && watch.ElapsedMilliseconds < 5000)
                    Application.DoEvents();
                Assert.Equal("Copying from a worker", status.Text);
                main.Close();
            }
        }

        private static TreeView Tree(TreeViewExplorer explorer)
        {
            // The explorer holds exactly one TreeView; Single() fails otherwise.
            return explorer.Controls.OfType<TreeView>().Single();
        }

        private static List<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            List<TreeNode> all = new List<TreeNode>();
            // Depth-first, with each parent before its children, which gives the order the browse
            // test asserts.
            foreach (TreeNode node in nodes)
            {
                all.Add(node);
                all.AddRange(AllNodes(node.Nodes));
            }
            return all;
        }

        private static TreeNode Find(List<TreeNode> nodes, string webUrl)
        {
            // Skips list nodes, which carry their web's URL as well. First throws if no site or
            // subsite has this URL.
            return nodes.First(n => TreeNodeUtil.Instance.GetNodeType(n.Name) != NodeType.List && TreeNodeUtil.Instance.GetWebUrl(n.Name) == webUrl);
        }
    }
}

/*
 * A WinForms panel copies SharePoint security from a source site to a destination site, using a
 * list of group mappings the user builds. Browsing or leaving the source address fills the
 * source-group combo box from that site's groups. Add and Remove keep the list box and the
 * mappings dictionary in step. Copy hands both addresses and a copy of the mappings to a worker
 * thread, which calls SecurityManager.CopySecurity. Each address box turns red while its text does
 * not open an existing site.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL;
using System.Text.RegularExpressions;
using System.Threading;
using RENLAVO.SharePoint.RADStudio.Common;
using Microsoft.SharePoint;
using RENLAVO.SharePoint.RADStudio.Common.Controls;
using RENLAVO.SharePoint.RADStudio.UI.Common.Coordination;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.Controls
{
    public partial class SecurityCopier : UserControl
    {
        /// <summary>
        /// Keys are source group names in lower case and values are destination names as typed, so
        /// "Owners" and "owners" count as one key.
        /// </summary>
        private Dictionary<string, string> mappings = new Dictionary<string, string>(); 

        public SecurityCopier()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on a worker thread started by buCopy_Click, so the panel stays responsive during
        /// the copy. It works on the addresses and a copy of the mappings taken at the click, so
        /// the screen can be used meanwhile.
        /// </summary>
        private void CopySecurity(string sourceUrl, string destinationUrl, Dictionary<string, string> copyMappings)
        {
            EventObserver.Instance.DoExecutionStatusChange("Copying security...");
            SecurityManager securityManager = new SecurityManager();
            try
            {
                securityManager.CopySecurity(sourceUrl, destinationUrl, copyMappings);
            }
            catch(Exception ex)
            {
                MessageBox.Show("Error occured during security copy. Please inform developers about this error.\n\n" + ex.Message +"\n" + ex.StackTrace ,
                    "Error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            EventObserver.Instance.DoExecutionStatusChange("Security copy finished...");
            // Keeps the finished message on the status line for five seconds before clearing it;
            // only the worker thread waits.
            Thread.Sleep(5 * 1000);
            EventObserver.Instance.DoExecutionStatusChange(string.Empty);
        }

        private void buCopy_Click(object sender, EventArgs e)
        {
            string sourceUrl = tbSharePointSiteSourceUrl.Text, destinationUrl = tbSharePointSiteDestinationUrl.Text;
            // The snapshot means mappings added or removed after the click do not reach the
            // running copy.
            Dictionary<string, string> copyMappings = new Dictionary<string, string>(mappings);
            Thread copySecurityThread = new Thread(() => CopySecurity(sourceUrl, destinationUrl, copyMappings));
            copySecurityThread.Start();
        }

        private void buAddMapping_Click(object sender, EventArgs e)
        {
            // Both the source and the destination group must contain text other than white space
            // before a mapping is added.
            if (cbSourceSPGroup.Text.Trim() == string.Empty || tbDestinationSPGroup.Text.Trim() == string.Empty)
                return;

            if (mappings.ContainsKey(cbSourceSPGroup.Text.ToLower()))
            {
                MessageBox.Show(cbSourceSPGroup.Text + " already exists in mappings.");
            }
            else
            {
                // The list text "source --> target" is later split by GetSPGroup, so this
                // separator must stay the same in both places.
                lbSPGroupsMappings.Items.Add(cbSourceSPGroup.Text + " --> " + tbDestinationSPGroup.Text);
                mappings.Add(cbSourceSPGroup.Text.ToLower(), tbDestinationSPGroup.Text);
                // Taking the source group out of the combo box stops it from being picked again.
                RemoveGroupFromList(cbSourceSPGroup.Text);
                tbDestinationSPGroup.Text = string.Empty;
            }
        }
        
        private void ShowDialogControl(UserControl control, string title)
        {
            Form form = new Form();
            form.Controls.Add(control);
            // The form is made 10 pixels wider and 25 taller than the control, with room for the
            // border and the title bar.
            form.Height = control.Height + 25;
            form.Width = control.Width + 10;
            control.Dock = DockStyle.Fill;
            form.Text = "SPRAD Studio - " + title;
            form.ShowInTaskbar = false;
            // ShowDialog blocks until the form closes, so the caller reads the selection only
            // after the user is done.
            form.ShowDialog();
        }

        /// <summary>
        /// Both Browse links share this handler, and the link's Name decides which address box gets
        /// the result.
        /// </summary>
        private void llBrowse_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            TreeViewExplorer treeViewExplorer = new TreeViewExplorer();
            treeViewExplorer.DisplayCheckBoxes = true;
            treeViewExplorer.CloseWhenCheck = true;
            treeViewExplorer.AllowMultipleSelection = false;
            treeViewExplorer.ShowLists = false;

            ShowDialogControl(treeViewExplorer, "Browse site...");

            LinkLabel ll = (LinkLabel)sender;
            switch (ll.Name)
            {
                case "llBrowseSource":
                    if (treeViewExplorer.SelectedNodeNames.Count > 0)
                    {
                        tbSharePointSiteSourceUrl.Text = TreeNodeUtil.Instance.GetWebUrl(treeViewExplorer.SelectedNodeNames[0]);
                        // Setting Text in code does not raise Validated, so the source groups are
                        // loaded here directly.
                        LoadAllAssociatedGroups();
                    }
                    else
                        tbSharePointSiteSourceUrl.Text = string.Empty;
                    break;
                case "llBrowseDestination":
                    if(treeViewExplorer.SelectedNodeNames.Count > 0)
                        tbSharePointSiteDestinationUrl.Text = TreeNodeUtil.Instance.GetWebUrl(treeViewExplorer.SelectedNodeNames[0]);
                    else
                        tbSharePointSiteDestinationUrl.Text = string.Empty;
                    break;
            }
        }

        private void buRemoveMapping_Click(object sender, EventArgs e)
        {
            // The selected items are copied first because removing entries from Items changes
            // SelectedItems while it is being walked.
            object[] items = new object[lbSPGroupsMappings.SelectedItems.Count];
            lbSPGroupsMappings.SelectedItems.CopyTo(items, 0);
            
            foreach (var item in items)
            {
                lbSPGroupsMappings.Items.Remove(item);
                // For example, "Members --> Team" becomes "members --> team", and GetSPGroup turns
                // that into the key "members".
                mappings.Remove(GetSPGroup(item.ToString().ToLower()));
            }
        }
        
        private string GetSPGroup(string completeItem)
        {
            // Cuts at the first " --> ", so the text must contain it; IndexOf returns -1
            // otherwise, and Substring then throws.
            return completeItem.Substring(0, completeItem.IndexOf(" --> "));
        }

        private void RemoveGroupFromList(string groupname)
        {
            cbSourceSPGroup.Items.Remove(groupname);
        }

        private void tbSharePointSiteSourceUrl_Validated(object sender, EventArgs e)
        {
            LoadAllAssociatedGroups();
        }

        private void LoadAllAssociatedGroups()
        {
            if (tbSharePointSiteSourceUrl.Text.Trim() == string.Empty)
                return;

            try
            {
                using (SPSite spSite = new SPSite(tbSharePointSiteSourceUrl.Text))
                using (SPWeb spWeb = spSite.OpenWeb())
                {
                    // The combo box is cleared only after the site opens, so a failed open leaves
                    // the earlier list in place.
                    cbSourceSPGroup.Items.Clear();

                    foreach (SPGroup group in spWeb.Groups)
                        cbSourceSPGroup.Items.Add(group.Name);
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Unable to retrieve SharePoint site from URL " + tbSharePointSiteSourceUrl.Text);
            }
        }

        /// <summary>
        /// This runs on every change to either address box and opens the site each time.
        /// </summary>
        private void tbSharePointSiteUrl_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;

            if (tb.Text.Trim() == string.Empty)
                return;

            try
            {
                using (SPSite sp = new SPSite(tb.Text))
                // Removing the site collection URL (in any letter case) from the typed address
                // leaves the path of the site below it.
                using (SPWeb web = sp.AllWebs[Regex.Replace(tb.Text, Regex.Escape(sp.Url), string.Empty, RegexOptions.IgnoreCase)])
                {
                    if (!web.Exists)
                    {
                        tb.BackColor = Color.Red;
                        tb.ForeColor = Color.White;
                    }
                    else
                    {
                        tb.BackColor = Color.White;
                        tb.ForeColor = Color.Black;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as text that is not a valid address or a site that cannot be
                // reached, is shown in the same red as a missing site.
                tb.BackColor = Color.Red;
                tb.ForeColor = Color.White;
            }
        }
    }
}

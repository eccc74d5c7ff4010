/*
 * A user control gathers check options from its check boxes and text boxes, hands them to the
 * business-layer DisposeChecker, runs it and shows the returned text. The "Select..." link opens a
 * folder or a single-file dialog, depending on the directory check box. Toggling that box clears
 * the path. Toggling XML output enables the XML path box, its link and the open-after-check box.
 * One file dialog is shared by the assembly and XML pickers, so each picker sets its own options
 * before showing it.
 */
using System;
using System.Windows.Forms;
using RENLAVO.SharePoint.RADStudio.Tools.BAL;

namespace RENLAVO.SharePoint.RADStudio.Tools.Controls
{
    public partial class DisposeChecker : UserControl
    {
        public DisposeChecker()
        {
            InitializeComponent();
        }

        private void buCheckAssemblies_Click(object sender, EventArgs e)
        {
            // The business-layer class has the same name as this control, so it is written out in
            // full. A new instance is built on every click from the current control values.
            RENLAVO.SharePoint.RADStudio.Tools.BAL.DisposeChecker dc = new RENLAVO.SharePoint.RADStudio.Tools.BAL.DisposeChecker();
            dc.DebugMode = cbOutputOptionsDebugParameter.Checked;
            dc.GenerateXML = cbOutputOptionsXMLOutput.Checked;
            dc.Path = tbAssembliesPath.Text;
            dc.XMLPath = tbOutputOptionsXMLPath.Text;
            // The text returned by Run replaces the whole results box. XMLPath is passed even when
            // XML output is off.
            tbOutputResults.Text = dc.Run();
            // The written XML file is opened with the system's program for it. Mono does not hand a
            // document to the desktop's opener itself, so on Linux xdg-open is started instead.
            if (dc.GenerateXML && cbOpenXMLAfterCheck.Checked && System.IO.File.Exists(dc.XMLPath))
            {
                // UseShellExecute lets the shell pick the program registered for the file's type.
                System.Diagnostics.ProcessStartInfo open = new System.Diagnostics.ProcessStartInfo(dc.XMLPath) { UseShellExecute = true };
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // Quoting the path keeps a path with spaces as one argument.
                    open = new System.Diagnostics.ProcessStartInfo("xdg-open", string.Format("\"{0}\"", dc.XMLPath)) { UseShellExecute = false };
                }
                try
                {
                    System.Diagnostics.Process.Start(open);
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    // No program is set up to open XML files here (on Linux: xdg-utils not installed).
                    MessageBox.Show(string.Format("No program could open {0}: {1}", dc.XMLPath, ex.Message), "Open XML output file");
                }
            }
        }

        private void llAssembliesSelectPath_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A checked box means a whole folder is wanted, so a folder dialog is shown instead of
            // a file dialog.
            if (cbAssembliesLoopInDirectory.Checked)
            {
                LoadDirectory();
            }
            else
            {
                LoadAssembly();
            }
        }

        private void LoadDirectory()
        {
            // The dialog starts in the application folder each time, not at the last choice.
            fbd.SelectedPath = Application.StartupPath;
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                tbAssembliesPath.Text = fbd.SelectedPath;
            }
        }

        private void LoadAssembly()
        { 
            // The XML picker turns CheckFileExists off on the shared dialog, so it is turned back
            // on here.
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.InitialDirectory = Application.StartupPath;
            ofd.Filter = "Assemblies (*.dll)|*.dll|Executables (*.exe)|*.exe|All files (*.*)|*.*";
            ofd.Multiselect = false;
            ofd.Title = "Open assembly";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                tbAssembliesPath.Text = ofd.FileName;                       
            }
        }

        private void llOutputOptionsSelectXMLPath_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The XML file is written by the check, so it need not exist yet.
            ofd.CheckFileExists = false;
            ofd.InitialDirectory = Application.StartupPath;
            ofd.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
            ofd.Title = "XML output file";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                tbOutputOptionsXMLPath.Text = ofd.FileName;
            }
        }

        private void cbAssembliesLoopInDirectory_CheckedChanged(object sender, EventArgs e)
        {
            // Switching mode empties the path, so a folder path or a file path picked in the other
            // mode is not kept.
            tbAssembliesPath.Text = string.Empty;
        }

        private void cbOutputOptionsXMLOutput_CheckedChanged(object sender, EventArgs e)
        {
            // The designer starts these three controls disabled, which matches the unchecked XML
            // box.
            tbOutputOptionsXMLPath.Enabled = cbOutputOptionsXMLOutput.Checked;
            llOutputOptionsSelectXMLPath.Enabled = cbOutputOptionsXMLOutput.Checked;
            cbOpenXMLAfterCheck.Enabled = cbOutputOptionsXMLOutput.Checked;
        }
    }
}

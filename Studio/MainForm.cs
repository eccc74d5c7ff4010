using System;
using System.Windows.Forms;
using RENLAVO.SharePoint.RADStudio.ObjectProperties.Controls;
using RENLAVO.SharePoint.RADStudio.Tools.Controls;
using RENLAVO.SharePoint.RADStudio.UI.Common.Coordination;

namespace RENLAVO.SharePoint.RADStudio
{
    /// <summary>
    /// The main window: each screen in a child window, and a status line showing every status the
    /// screens broadcast through EventObserver.
    /// </summary>
    public class MainForm : Form
    {
        private readonly ToolStripStatusLabel lbStatus = new ToolStripStatusLabel();

        public MainForm()
        {
            Text = "Studio";
            IsMdiContainer = true;
            Width = 1250;
            Height = 600;
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(lbStatus);
            Controls.Add(statusStrip);
            ShowChild(new DisposeChecker(), "Dispose Checker");
            ShowChild(new SecurityCopier(), "Security Copier");
            EventObserver.Instance.ExecutionStatusChanged += EventObserver_ExecutionStatusChanged;
        }

        private void ShowChild(UserControl control, string title)
        {
            Form child = new Form();
            child.MdiParent = this;
            child.Text = title;
            child.ClientSize = control.Size;
            control.Dock = DockStyle.Fill;
            child.Controls.Add(control);
            child.Show();
        }

        /// <summary>
        /// Side by side at their own (font-scaled) sizes once shown: Mono lays out only visible
        /// children, and tiling would cut both screens.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            MdiChildren[0].Location = new System.Drawing.Point(0, 0);
            MdiChildren[1].Location = new System.Drawing.Point(MdiChildren[0].Right, 0);
            Width = MdiChildren[1].Right + Width - ClientSize.Width + 4;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            EventObserver.Instance.ExecutionStatusChanged -= EventObserver_ExecutionStatusChanged;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Statuses come from worker threads, so the label is set on the window's own thread.
        /// </summary>
        private void EventObserver_ExecutionStatusChanged(object sender, string e)
        {
            if (InvokeRequired)
                BeginInvoke(new Action(() => lbStatus.Text = e));
            else
                lbStatus.Text = e;
        }
    }
}

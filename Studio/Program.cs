/*
 * Runs MainForm with visual styles on an STA thread until the window closes.
 */
using System;
using System.Windows.Forms;

namespace RENLAVO.SharePoint.RADStudio
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}

using System.Diagnostics;
using System.Windows.Forms;

namespace RENLAVO.SharePoint.RADStudio.Tools.BAL
{
        public class DisposeChecker
        {
                #region "Properties"
                private string _xmlPath = string.Empty;

                public string XMLPath
                {
                        get { return _xmlPath; }
                        set { _xmlPath = value; }
                }

                private bool _generateXML = false;

                public bool GenerateXML
                {
                        get { return _generateXML; }
                        set { _generateXML = value; }
                }

                private bool _debugMode = false;

                public bool DebugMode
                {
                        get { return _debugMode; }
                        set { _debugMode = value; }
                }

                private string _path = string.Empty;

                public string Path
                {
                        get { return _path; }
                        set { _path = value; }
                }
                #endregion
                public string Run()
                {
                        string debug = string.Empty;
                        if (DebugMode) debug = "-debug";

                        string xml = string.Empty;
                        // XMLPath is only read when GenerateXML is true.
                        if (GenerateXML) xml = string.Format("-xml \"{0}\"", _xmlPath);

                        // The process is released once the analyzer has exited.
                        using (Process ps = new Process())
                        {
                            // The analyzer is found relative to the application's startup folder, so
                            // it must ship in an SPDisposeChecker subfolder there. Path.Combine keeps
                            // the path valid under Mono, where a backslash is not a separator.
                            ps.StartInfo.FileName = System.IO.Path.Combine(Application.StartupPath, "SPDisposeChecker", "SPDisposeCheck.exe");
                            // The target path is quoted so that a path with spaces reaches the
                            // analyzer as one argument.
                            ps.StartInfo.Arguments = string.Format("\"{0}\" {1} {2}", Path, debug, xml);
                            // Run waits for the analyzer to exit and returns what it wrote to its
                            // standard output: its findings.
                            ps.StartInfo.UseShellExecute = false;
                            ps.StartInfo.RedirectStandardOutput = true;
                            ps.Start();
                            string output = ps.StandardOutput.ReadToEnd();
                            ps.WaitForExit();

                            return output;
                        }
                }
        }
}

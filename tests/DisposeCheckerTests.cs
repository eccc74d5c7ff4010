/*
 * Drives the Dispose Checker screen end to end. Each test compiles small assemblies from one
 * shared C# source into its own temp folder, sets the screen's private controls through
 * reflection, clicks the check button and then reads the results text or the XML file. The source
 * has one method that creates an SPSite without disposing it and one that disposes it in a using
 * block, so each assembly is expected to give one finding. The constructor creates the folder and
 * Dispose deletes it with its contents, so compiled DLLs and XML output are removed after each
 * test.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Studio.Tests
{
    // The Dispose Checker through its screen: the screen starts the analyzer stand-in found in
    // SPDisposeChecker/ beside the test runner, on tiny assemblies built here at run time.
    public class DisposeCheckerTests : IDisposable
    {
        // The assembly declares its own SPSite, so it needs nothing but the base library.
        private const string Source = @"
namespace Microsoft.SharePoint
{
    public class SPSite : System.IDisposable
    {
        public SPSite(string url) { }
        public void Dispose() { }
    }
}
namespace Sample
{
    public class Sites
    {
        public string LeavesSiteOpen(string url)
        {
            Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(url);
            return site.ToString();
        }

        public string DisposesSite(string url)
        {
            using (Microsoft.SharePoint.SPSite site = new Microsoft.SharePoint.SPSite(url))
            {
                return site.ToString();
            }
        }
    }
}";

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own GUID-named folder
        /// and no test sees another's assemblies or output.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "disposecheck-" + Guid.NewGuid().ToString("N"));

        public DisposeCheckerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ResultsNameTheMethodThatLeavesASiteOpenAndNotTheOneThatDisposesIt()
        {
            // File mode: the path names a single DLL, and null means no XML output is requested.
            string results = Check(Compile("Sample"), false, null);

            Assert.Contains("Sample.Sites::LeavesSiteOpen", results);
            // Only the bare method name is checked, so any mention of the disposing method fails
            // the test.
            Assert.DoesNotContain("DisposesSite", results);
            Assert.Contains("Total found: 1", results);
        }

        [Fact]
        public void FolderModeChecksEveryAssemblyInTheFolder()
        {
            // Both DLLs go into the same folder, and the namespace swap keeps their findings
            // apart, as First.Sites and Second.Sites.
            Compile("First");
            Compile("Second");

            // Directory mode is given the folder itself, and one leak per assembly gives a total
            // of 2.
            string results = Check(folder, true, null);

            Assert.Contains("First.Sites::LeavesSiteOpen", results);
            Assert.Contains("Second.Sites::LeavesSiteOpen", results);
            Assert.Contains("Total found: 2", results);
        }

        [Fact]
        public void XmlOutputWritesTheFindingsToTheFile()
        {
            string xmlPath = Path.Combine(folder, "findings.xml");

            Check(Compile("Sample"), false, xmlPath);

            // Single() fails on zero or several Finding elements, so this line also checks that
            // there is one finding.
            XElement finding = XDocument.Load(xmlPath).Root.Elements("Finding").Single();
            Assert.Contains("Sample.Sites::LeavesSiteOpen", (string)finding.Attribute("method"));
        }

        private string Compile(string ns)
        {
            CompilerParameters options = new CompilerParameters { OutputAssembly = Path.Combine(folder, ns + ".dll") };
            // Replace swaps every "Sample" in the source, which is only the namespace name, so for
            // ns = "First" the finding reads First.Sites::LeavesSiteOpen and the SharePoint
            // namespace is left as it is.
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, Source.Replace("Sample", ns));
            // A compile error fails the test here, before the screen is ever involved.
            Assert.False(compiled.Errors.HasErrors);
            // File mode expects this full DLL path in the path box.
            return options.OutputAssembly;
        }

        // Fills the screen's controls as a user would, clicks "Check Assemblies" and returns Results.
        private static string Check(string path, bool directory, string xmlPath)
        {
            // The screen is disposed as soon as its results have been read.
            using (RENLAVO.SharePoint.RADStudio.Tools.Controls.DisposeChecker screen = new RENLAVO.SharePoint.RADStudio.Tools.Controls.DisposeChecker())
            {
                // The directory box clears the path box when it flips, so it goes first.
                Get<CheckBox>(screen, "cbAssembliesLoopInDirectory").Checked = directory;
                // This is the folder in directory mode and the DLL path otherwise.
                Get<TextBox>(screen, "tbAssembliesPath").Text = path;
                // XML output is turned on only when a file path is given; otherwise the path box
                // gets an empty string, not null.
                Get<CheckBox>(screen, "cbOutputOptionsXMLOutput").Checked = xmlPath != null;
                Get<TextBox>(screen, "tbOutputOptionsXMLPath").Text = xmlPath ?? string.Empty;
                Get<Button>(screen, "buCheckAssemblies").PerformClick();
                // The results box is read straight after the click, with no wait in between.
                return Get<TextBox>(screen, "tbOutputResults").Text;
            }
        }

        private static T Get<T>(object screen, string name)
        {
            // Reads a private instance field by its designer name. A missing field makes GetField
            // return null so the call throws, and a field of another type fails the cast.
            return (T)screen.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
        }
    }
}

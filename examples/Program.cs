/*
 * Copies one site's structure to another through an export file. A WebProperties snapshot of the
 * source web is written by one Serializer and read back by a fresh one. It is then applied with
 * Update to the target web, which is printed recursively. The log is written beside the export
 * file with a .log extension. Update reads the JobProperties that Import left on the second
 * Serializer, so Import must run first.
 */
using System;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;
using RENLAVO.SharePoint.RADStudio.ExportImport.BAL.Persistence;
using RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL;

namespace Example
{
    /// <summary>
    /// Snapshots a site, exports it to a file, imports it and applies it to another site, then
    /// prints what that site holds. Arguments: source URL, target URL, export file.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string sourceUrl = args.Length > 0 ? args[0] : "http://localhost/sites/source";
            string targetUrl = args.Length > 1 ? args[1] : "http://localhost/sites/target";
            // GetFullPath makes a relative name absolute against the current directory. For
            // example, job.xml in C:\work gives C:\work\job.xml, and the log then goes to
            // C:\work\job.log.
            string file = Path.GetFullPath(args.Length > 2 ? args[2] : "job.xml");
            Log.FileLogPath = Path.ChangeExtension(file, ".log");

            using (SPSite sourceSite = new SPSite(sourceUrl))
            {
                Serializer export = new Serializer();
                export.FilePath = file;
                export.JobProperties = new ExportJobProperties();
                export.JobProperties.WebProperties = new WebProperties(sourceSite.OpenWeb());
                // The snapshot is built and exported before the source SPSite is disposed at the
                // end of the block.
                export.Export();
            }

            // A second Serializer starts empty, so the import works from the file alone, with
            // nothing carried over in memory from the export.
            Serializer import = new Serializer();
            import.FilePath = file;
            import.Import();

            using (SPSite targetSite = new SPSite(targetUrl))
            {
                SPWeb target = targetSite.OpenWeb();
                new WebProperties(target).Update(import.JobProperties.WebProperties);
                Console.WriteLine("Exported to {0}, log in {1}", file, Log.FileLogPath);
                Print(target, string.Empty);
            }
        }

        static void Print(SPWeb web, string indent)
        {
            Console.WriteLine("{0}Site {1} ({2})", indent, web.Title, web.Url);
            foreach (SPList list in web.Lists)
            {
                Console.Write("{0}  List {1}: fields", indent, list.Title);
                foreach (SPField field in list.Fields) Console.Write(" {0}", field.Title);
                Console.WriteLine();
                foreach (SPView view in list.Views)
                    Console.WriteLine("{0}    View {1}: {2}", indent, view.Title, string.Join(", ", new System.Collections.Generic.List<string>(Strings(view.ViewFields))));
            }
            foreach (SPRoleAssignment assignment in web.RoleAssignments)
                foreach (SPRoleDefinition definition in assignment.RoleDefinitionBindings)
                    Console.WriteLine("{0}  Group {1}: {2}", indent, assignment.Member.Name, definition.Name);
            foreach (SPNavigationNode node in web.Navigation.QuickLaunch)
            {
                Console.WriteLine("{0}  Quick launch {1} -> {2}", indent, node.Title, node.Url);
                foreach (SPNavigationNode child in node.Children)
                    Console.WriteLine("{0}    {1} -> {2}", indent, child.Title, child.Url);
            }
            // Each subsite is printed two spaces deeper than its parent.
            foreach (SPWeb child in web.Webs) Print(child, indent + "  ");
        }

        static System.Collections.Generic.IEnumerable<string> Strings(System.Collections.IEnumerable items)
        {
            foreach (object item in items) yield return item.ToString();
        }
    }
}

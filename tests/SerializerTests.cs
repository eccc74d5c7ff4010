/*
 * Round-trips a site's structure through the Serializer. A WebProperties snapshot of the source
 * site is exported to a temp XML file, read back with Import and applied with Update to an empty
 * site, and then both sites are compared as Describe text. The constructor resets the same shared
 * state as the WebProperties tests, namely the log path, the static newLists and the farm, so each
 * test starts from the structure farm. The other two tests check that Import rejects a DOCTYPE and
 * that Export fails without job properties.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.SharePoint;
using RENLAVO.SharePoint.RADStudio.ExportImport.BAL.Persistence;
using RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL;
using Xunit;

namespace Studio.Tests
{
    // A site's structure exported to an XML file, imported back and applied to another site.
    public class SerializerTests
    {
        /// <summary>
        /// Unique per test, and the log file reuses the same name with a .log extension.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "job-" + Guid.NewGuid().ToString("N") + ".xml");

        public SerializerTests()
        {
            Log.FileLogPath = Path.ChangeExtension(_file, ".log");
            WebProperties.newLists.Clear();
            TestFarm.Load(WebPropertiesTests.StructureFarm);
        }

        [Fact]
        public void ExportedJob_ImportedAndApplied_GivesAnEmptySiteTheSourceListsFieldsViewsAndGroups()
        {
            WebProperties source = new WebProperties(WebPropertiesTests.Web(WebPropertiesTests.Source));
            new Serializer { FilePath = _file, JobProperties = new ExportJobProperties { WebProperties = source } }.Export();
            Serializer import = new Serializer { FilePath = _file };
            import.Import();

            SPWeb target = WebPropertiesTests.Web("http://localhost/sites/empty");
            // Update is given the imported snapshot, not the source, so anything lost by Export or
            // Import shows up in the comparison.
            new WebProperties(target).Update(import.JobProperties.WebProperties);

            Assert.Equal(Describe(source), Describe(new WebProperties(target)));
            // The feature definition's version comes back from the file as a System.Version.
            Assert.Equal(new Version(1, 2, 0, 0), import.JobProperties.WebProperties.Features[0].Definition.Version);
        }

        [Fact]
        public void Import_RefusesAFileWithADoctype()
        {
            // The DOCTYPE declares an internal entity, and Import has to reject the file rather
            // than read it.
            File.WriteAllText(_file, "<?xml version=\"1.0\"?><!DOCTYPE ExportJobProperties [<!ENTITY t \"x\">]><ExportJobProperties />");
            Serializer import = new Serializer { FilePath = _file };

            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => import.Import());

            // The parse error comes wrapped in InvalidOperationException with the XmlException
            // inside, and JobProperties stays null.
            Assert.IsType<XmlException>(error.InnerException);
            Assert.Null(import.JobProperties);
        }

        [Fact]
        public void Export_WithoutJobProperties_Throws()
        {
            Exception error = Assert.Throws<Exception>(() => new Serializer { FilePath = _file }.Export());

            // Assert.Throws<Exception> needs exactly the base Exception type, thrown with this
            // message.
            Assert.Equal("Serializer.Export: Mapping must be set.", error.Message);
        }

        // The site's groups, then each list with its fields (lookups with their list and column) and
        // its views with their fields in order.
        private static string Describe(WebProperties web)
        {
            // A lookup field adds ">list.column", so a lookup to Projects.Code reads
            // "ProjectCode:Lookup>Projects.Code"; lines are joined with newlines.
            return string.Join("\n", web.Groups.Select(g => "group " + g.Name).Concat(web.Lists.SelectMany(l =>
                new[] { "list " + l.Title + ": " + WebPropertiesTests.Join(l.Fields.Select(f => f.InternalName + ":" + f.Type + (f.Type == SPFieldType.Lookup ? ">" + f.LookupListTitle + "." + f.LookupField : ""))) }
                .Concat(l.Views.Select(v => "  view " + v.Title + ": " + WebPropertiesTests.Join(v.ViewFields.Cast<string>()))))));
        }
    }
}

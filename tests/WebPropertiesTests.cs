/*
 * Checks WebProperties as a snapshot-and-apply engine. A snapshot of one site is applied with
 * Update to another, and the target is read back either as a new snapshot or through the
 * SharePoint object model. The constructor gives each test its own log file, clears the static
 * newLists and loads the structure farm; one test loads its own farm with a root site instead. The
 * static helpers Web, Join and List are shared with the serializer tests. The other helpers pick a
 * definition, view or assignment by name with Single, so a missing or duplicate one fails the
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Navigation;
using RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL;
using Xunit;

namespace Studio.Tests
{
    // A site's structure snapshotted with new WebProperties(web) and applied to another site
    // with Update, on the farm of SiteStructureFarm.xml (a source, an empty target and an old target
    // whose URL has a capital letter).
    public class WebPropertiesTests
    {
        internal const string Source = "http://localhost/sites/src";

        internal static string StructureFarm
        {
            // The file next to the test assembly is read again on each use.
            get { return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SiteStructureFarm.xml")); }
        }

        public WebPropertiesTests()
        {
            // Each test gets its own log file, so runs never write into each other's logs.
            Log.FileLogPath = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N") + ".log");
            // Lists created by earlier runs in this process would count as new lists of this one.
            WebProperties.newLists.Clear();
            TestFarm.Load(StructureFarm);
        }

        internal static SPWeb Web(string url)
        {
            // Opens the web that the URL names through a new SPSite on the current farm.
            return new SPSite(url).OpenWeb();
        }

        [Fact]
        public void Update_GivesAnEmptySiteTheSourceStructure()
        {
            SPWeb target = Web("http://localhost/sites/empty");
            // The source is snapshotted and applied first, then the target is snapshotted again
            // below to read the result.
            new WebProperties(target).Update(new WebProperties(Web(Source)));

            WebProperties web = new WebProperties(target);
            Assert.Equal("Source", web.Title);
            Assert.True(web.TreeViewEnabled);
            Assert.Equal("Owners Members Reviewers", Join(web.Groups.Select(g => g.Name)));
            // Review arrives with its full permission mask, not just its name.
            Assert.Equal(SPBasePermissions.ViewListItems | SPBasePermissions.ApproveItems | SPBasePermissions.Open, Definition(web.RoleDefinitions, "Review").BasePermissions);
            // The order value of the level is copied too.
            Assert.Equal(48, Definition(web.RoleDefinitions, "Design").Order);
            // Bindings joins the level names of one assignment with spaces, in binding order.
            Assert.Equal("Contribute Design", Bindings(web.RoleAssignments, "Members"));
            Assert.Equal("Review", Bindings(web.RoleAssignments, "Reviewers"));
            Assert.Equal("Item", web.ContentTypes.Single(c => c.Name == "Project Item").ParentContentTypeName);
            // Content types keep their parents: Project Item comes from Item and Contract from
            // Document.
            Assert.Equal("Document", web.ContentTypes.Single(c => c.Name == "Contract").ParentContentTypeName);
            Assert.Equal("Title Code Owner", Join(web.Fields.Select(f => f.InternalName)));
            Assert.Equal("Projects Tasks Pages", Join(web.Lists.Select(l => l.Title)));

            ListProperties projects = List(web, "Projects");
            Assert.True(projects.EnableVersioning);
            Assert.Equal("Title Code Manager", Join(projects.Fields.Select(f => f.InternalName)));
            // Manager allows more than one value.
            Assert.True(projects.Fields.Single(f => f.InternalName == "Manager").AllowMultipleValues);
            // The view lists LinkTitle where the list's field is Title.
            Assert.Equal("LinkTitle Code Manager", Join(View(projects, "All Items").ViewFields.Cast<string>()));
            Assert.Equal("Code LinkTitle", Join(View(projects, "By Code").ViewFields.Cast<string>()));
            // The row limit and the aggregations setting are compared as one string.
            Assert.Equal("50 On", View(projects, "By Code").RowLimit + " " + View(projects, "By Code").Aggregations);
            Assert.Equal("Owners Auditors", Join(projects.RoleAssignments.Select(a => a.MemberGroupName)));
            Assert.Equal("Read Design", Bindings(projects.RoleAssignments, "Auditors"));
            // Event receivers are compared by class name, in order.
            Assert.Equal("Receivers.Added Receivers.Updated", Join(projects.EventReceivers.Select(r => r.Class)));

            ListProperties tasks = List(web, "Tasks");
            // Tasks and the subsite team inherit at the source, so they inherit here too.
            Assert.False(tasks.HasUniqueRoleAssignments);
            // The default view is Mine, not All Items.
            Assert.Equal("Mine", tasks.DefaultView.Title);
            Assert.Equal(SPFieldType.User, tasks.Fields.Single(f => f.InternalName == "AssignedTo").Type);
            FieldProperties projectCode = tasks.Fields.Single(f => f.InternalName == "ProjectCode");
            // The lookup points at the new Projects list's Code column; it is read by title here,
            // and a later test checks it by list ID.
            Assert.Equal("Projects.Code", projectCode.LookupListTitle + "." + projectCode.LookupField);

            List<PublishingPageProperties> pages = List(web, "Pages").PublishingPages;
            // Pages come in source order, and the first uses Welcome.aspx as its layout.
            Assert.Equal("Pages/home.aspx Pages/about.aspx", Join(pages.Select(p => p.Url)));
            Assert.Equal("Welcome.aspx", pages[0].Layout);
            // Each row holds a text part's title, its expected text, an image part's title and its
            // image link. The page is found by its text part, and then both parts are checked on
            // that page.
            foreach (string[] page in new[] { new[] { "Intro", "Welcome", "Banner", "/banner.png" }, new[] { "Text", "About us", "Photo", "/photo.png" } })
            {
                List<WebPartProperties> parts = pages.Single(p => p.WebParts.Any(w => w.Title == page[0])).WebParts;
                Assert.Equal(page[1], parts.Single(w => w.Title == page[0]).Content.InnerText);
                Assert.Equal(page[3], parts.Single(w => w.Title == page[2]).ImageLink);
            }

            // Subsites keep the source's order, and the first one, team, inherits.
            Assert.Equal("team hr", Join(web.Webs.Select(w => w.Name)));
            Assert.False(web.Webs[0].HasUniqueRoleAssignments);
            Assert.Equal("Notes", Join(web.Webs[0].Lists.Select(l => l.Title)));
            Assert.Equal("HR Edit", Bindings(web.Webs[1].RoleAssignments, "Members"));
            // The source's "Lists" heading only holds nodes of lists this run created, so it goes.
            Assert.Equal("Links", Join(web.Navigation.QuickLaunch.Nodes.Select(n => n.Title)));
            NodeProperties links = web.Navigation.QuickLaunch.Nodes[0];
            // Links opens in a new window, and each child keeps whether it is external.
            Assert.Equal("_blank", links.Target);
            Assert.Equal("Search:True Team:False", Join(links.Children.Select(n => n.Title + ":" + n.IsExternal)));
            // In a snapshot, the site's own URL shows as {Web} in top navigation URLs.
            Assert.Equal("{Web}/team {Web}/hr", Join(web.Navigation.TopNavigationBar.Nodes.Select(n => n.Url)));
        }

        [Fact]
        public void Update_MatchesListsByTitleOrFolderUrl_SubsitesByName_AndQuickLaunchNodesByUrl_ThenReordersThem()
        {
            SPWeb target = Web("http://localhost/sites/old");
            // The IDs are taken before Update, so equal IDs afterwards show that the existing
            // lists and hr were reused and not recreated.
            Guid projects = target.Lists["Projects"].ID, jobs = target.Lists["Jobs"].ID, hr = target.Webs["hr"].ID;
            // The source's Project Code looks up Projects.Code; Jobs' own looks up Jobs.Title.
            new WebProperties(target).Update(new WebProperties(Web(Source)));

            // Projects (at Lists/Projs) is found by its title, Jobs by its folder Lists/Tasks.
            Assert.Equal("Projects Tasks Pages", Join(target.Lists.Cast<SPList>().Select(l => l.Title)));
            Assert.Equal(projects, target.Lists["Projects"].ID);
            // Jobs keeps its ID but now has the title Tasks.
            Assert.Equal(jobs, target.Lists["Tasks"].ID);
            SPFieldLookup projectCode = (SPFieldLookup)target.Lists["Tasks"].Fields["ProjectCode"];
            // The lookup now points at the Projects list's ID and its Code column, not at
            // Jobs.Title.
            Assert.Equal(projects + ".Code", projectCode.LookupList + "." + projectCode.LookupField);
            // The subsite hr, titled People, is the source's hr (Human Resources).
            Assert.Equal("Human Resources Team", Join(target.Webs.Cast<SPWeb>().Select(w => w.Title)));
            // hr keeps its ID and is retitled, and team, which the target lacked, is created after
            // it.
            Assert.Equal(hr, target.Webs["hr"].ID);

            // "All lists" has the URL of the source's "Lists" once {Web} is this site (letter case
            // aside), so it takes its place; the nodes the source has then follow in its order, after
            // the target's own.
            SPNavigationNode[] nodes = target.Navigation.QuickLaunch.Cast<SPNavigationNode>().ToArray();
            Assert.Equal("Old Lists Links", Join(nodes.Select(n => n.Title)));
            SPNavigationNode lists = nodes[1];
            // The matched node keeps the target's own URL, capital O included, rather than the
            // source's.
            Assert.Equal("/sites/Old/_layouts/viewlsts.aspx?BaseType=0", lists.Url);
            // Its children are nodes for the lists this run matched or created.
            Assert.Equal("Projects Tasks", Join(lists.Children.Cast<SPNavigationNode>().Select(n => n.Title)));
        }

        [Fact]
        public void Update_BindsALevelMissingByNameToOneWithItsPermissions_AndCreatesMissingGroups()
        {
            // A job that carries no permission levels (the old site has none named Contribute).
            WebProperties source = new WebProperties(Web(Source));
            // With no levels in the snapshot, Update has to bind to the target's existing levels
            // by permission mask.
            source.RoleDefinitions.Clear();
            SPWeb target = Web("http://localhost/sites/old");
            new WebProperties(target).Update(source);

            WebProperties web = new WebProperties(target);
            // Contribute has Edit's permissions; Design matches nothing, so it is left out.
            Assert.Equal("Edit", Bindings(web.RoleAssignments, "Members"));
            // Auditors holds permissions on the Projects list only: the list step creates it.
            Assert.DoesNotContain(source.Groups, g => g.Name == "Auditors");
            Assert.Contains(target.SiteGroups.Cast<SPGroup>(), g => g.Name == "Auditors");
            // On the list, Auditors keeps only Read.
            Assert.Equal("Read", Bindings(List(web, "Projects").RoleAssignments, "Auditors"));
        }

        [Fact]
        public void Update_AppliedTwice_AddsNoFieldOrEventReceiverAgain()
        {
            SPWeb target = Web("http://localhost/sites/empty");
            // A fresh snapshot of the target is taken each time, so the second Update works on
            // what the first one added.
            new WebProperties(target).Update(new WebProperties(Web(Source)));
            new WebProperties(target).Update(new WebProperties(Web(Source)));

            WebProperties web = new WebProperties(target);
            // The site column Owner is titled Project Owner.
            Assert.Equal("Title Code Owner", Join(web.Fields.Select(f => f.InternalName)));
            // Each receiver class appears once after two runs.
            Assert.Equal("Receivers.Added Receivers.Updated", Join(List(web, "Projects").EventReceivers.Select(r => r.Class)));
        }

        [Fact]
        public void Update_FromARootSite_PutsItsLinksUnderTheTargetSite()
        {
            // A farm whose first site collection sits at the server root, so its links have no
            // site prefix.
            TestFarm.Load(@"<farm>
  <site url='http://localhost'><web title='Root'><quickLaunch><node title='Docs' url='/Docs/Forms/AllItems.aspx' /></quickLaunch></web></site>
  <site url='http://localhost/sites/other'><web title='Other' /></site>
</farm>");
            SPWeb root = Web("http://localhost");
            WebProperties snapshot = new WebProperties(root);
            // Applied to another site collection, the root's server-relative link is moved under
            // /sites/other.
            new WebProperties(Web("http://localhost/sites/other")).Update(snapshot);
            // Applied back to the root itself, the same link stays as it was.
            new WebProperties(root).Update(snapshot);

            // /Docs/Forms/AllItems.aspx becomes /sites/other/Docs/Forms/AllItems.aspx.
            Assert.Equal("/sites/other/Docs/Forms/AllItems.aspx", Join(Web("http://localhost/sites/other").Navigation.QuickLaunch.Cast<SPNavigationNode>().Select(n => n.Url)));
            Assert.Equal("/Docs/Forms/AllItems.aspx", Join(root.Navigation.QuickLaunch.Cast<SPNavigationNode>().Select(n => n.Url)));
        }

        internal static string Join(IEnumerable<string> items)
        {
            return string.Join(" ", items);
        }

        internal static ListProperties List(WebProperties web, string title)
        {
            // Single() fails when no list or more than one list has this title.
            return web.Lists.Single(l => l.Title == title);
        }

        private static ViewProperties View(ListProperties list, string title)
        {
            return list.Views.Single(v => v.Title == title);
        }

        private static RoleDefinitionProperties Definition(List<RoleDefinitionProperties> definitions, string name)
        {
            return definitions.Single(d => d.Name == name);
        }

        private static string Bindings(List<RoleAssignmentProperties> assignments, string group)
        {
            // Picks the one assignment for the group and joins its level names, so Members bound
            // to Contribute and Design gives "Contribute Design".
            return Join(assignments.Single(a => a.MemberGroupName == group).RoleDefinitionBindings.Select(d => d.Name));
        }
    }
}

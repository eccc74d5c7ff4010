/*
 * Tests the Security Copier in two ways: through the screen, by setting its private controls with
 * reflection and pressing its buttons, and directly through SecurityManager.CopySecurity with a
 * map from source group names to destination group names. Each test first points the farm at a
 * fresh file with TestFarm.Load, using either the sample farm or the SmallFarm XML below. It then
 * reads the groups, users and role assignments back through the SharePoint object model. The
 * screen test listens to EventObserver status events and must unsubscribe before it returns. The
 * Assignments helper turns an assignment collection into ordered "member:level" strings for the
 * asserts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SharePoint;
using RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL;
using RENLAVO.SharePoint.RADStudio.ObjectProperties.Controls;
using RENLAVO.SharePoint.RADStudio.UI.Common.Coordination;
using Xunit;

namespace Studio.Tests
{
    // The Security copy job: once through the screen as the program joins it, on the sample farm, then
    // the branches the copy and the screen rest on.
    public class SecurityCopierTests
    {
        private const string SourceUrl = "http://localhost/sites/source";
        private const string TargetUrl = "http://localhost/sites/target";

        // Editors holds ann (also at the target) and ben (not at the target); Guests has a level
        // (Publish) the target lacks; Admins holds an administrator level only. Notes inherits at the
        // source but not at the target; Drafts has its own assignments at the source, with a level
        // (Review) the target lacks. The subsites sub inherit, and so does the list in the target's.
        private const string SmallFarm = @"<farm>
  <site url='http://localhost/sites/source'>
    <user login='ann' /><user login='ben' />
    <group name='Editors'><member login='ann' /><member login='ben' /></group>
    <group name='Guests'><member login='ann' /></group>
    <group name='Admins'><member login='ann' /></group>
    <web title='Source'>
      <roleDefinition name='Full' type='Administrator' permissions='FullMask' />
      <roleDefinition name='Edit' permissions='EditListItems' />
      <roleDefinition name='Review' permissions='ApproveItems' />
      <roleDefinition name='Publish' permissions='EditListItems, ApproveItems' />
      <roleAssignment member='Admins' roles='Full' />
      <roleAssignment member='Editors' roles='Edit' />
      <roleAssignment member='Guests' roles='Publish' />
      <list title='Notes' url='Lists/Notes' />
      <list title='Drafts' url='Lists/Drafts' unique='true'><roleAssignment member='Editors' roles='Review' /></list>
      <web name='sub' title='Sub' />
    </web>
  </site>
  <site url='http://localhost/sites/target'>
    <user login='ann' />
    <group name='Readers'><member login='ann' /></group>
    <web title='Target'>
      <roleDefinition name='Full' type='Administrator' permissions='FullMask' />
      <roleDefinition name='Edit' permissions='EditListItems' />
      <roleAssignment member='Readers' roles='Edit' />
      <list title='Notes' url='Lists/Notes' unique='true' />
      <list title='Drafts' url='Lists/Drafts' />
      <web name='sub' title='Sub'><list title='Notes' url='Lists/Notes' /></web>
    </web>
  </site>
</farm>";

        [Fact]
        public void CopyThroughTheScreenGivesTheDestinationTheMappedGroupWithItsUsersAndLevels()
        {
            // This uses the sample farm, not SmallFarm; the group names and levels asserted below
            // come from that file.
            TestFarm.Load();
            SecurityCopier screen = new SecurityCopier();
            Get<TextBox>(screen, "tbSharePointSiteSourceUrl").Text = SourceUrl;
            // The combo box only holds the source's groups after this, and the selection below
            // needs them.
            LeaveSourceBox(screen);
            Get<TextBox>(screen, "tbSharePointSiteDestinationUrl").Text = TargetUrl;
            Get<ComboBox>(screen, "cbSourceSPGroup").SelectedItem = "Source Members";
            Get<TextBox>(screen, "tbDestinationSPGroup").Text = "Target Members";
            // Records the one mapping from Source Members to Target Members in the screen.
            Get<Button>(screen, "buAddMapping").PerformClick();

            List<string> statuses = new List<string>();
            // Set by the final empty status, which the handler takes as the end of the run.
            ManualResetEvent cleared = new ManualResetEvent(false);
            EventObserver.ExecutionStatusChangedEventHandler record = (sender, status) =>
            {
                // The handler may run on another thread while the test blocks in WaitOne, so
                // additions to the list are locked.
                lock (statuses)
                {
                    statuses.Add(status);
                    if (status == string.Empty)
                        cleared.Set();
                }
            };
            // EventObserver.Instance is shared by every screen. The handler is removed in finally
            // even when the wait fails, so it never records a later test's statuses.
            EventObserver.Instance.ExecutionStatusChanged += record;
            try
            {
                Get<Button>(screen, "buCopy").PerformClick();
                // The screen clears the status five seconds after "finished", so nothing leaks on.
                Assert.True(cleared.WaitOne(TimeSpan.FromSeconds(30)), "The copy did not finish.");
            }
            finally
            {
                EventObserver.Instance.ExecutionStatusChanged -= record;
            }
            // The whole sequence is compared in order, so an extra or repeated status also fails
            // the test.
            Assert.Equal(new[] { "Copying security...", "Security copy finished...", string.Empty }, statuses);

            SPWeb target = new SPSite(TargetUrl).OpenWeb();
            // Carol is no user of the target, so only Bob joins the new group.
            SPGroup members = target.SiteGroups["Target Members"];
            Assert.Equal(new[] { "bob" }, members.Users.Cast<SPUser>().Select(u => u.LoginName));
            // The target's own assignments are replaced by the mapped group's.
            Assert.Equal(new[] { "Target Members:Contribute" }, Assignments(target.RoleAssignments));
            // The Documents list gets unique assignments at the destination, with the same single
            // mapped assignment as the site.
            SPList documents = target.Lists["Documents"];
            Assert.True(documents.HasUniqueRoleAssignments);
            Assert.Equal(new[] { "Target Members:Contribute" }, Assignments(documents.RoleAssignments));
        }

        [Fact]
        public void UnmappedMembersUsersMissingAtTheDestinationAndAdministratorLevelsAreSkipped()
        {
            // SmallFarm sets up each rule that makes the copy skip something: an unmapped group, a
            // member missing at the target and an administrator-only level.
            TestFarm.Load(SmallFarm);

            // The keys are lower case while the source groups are named Editors and Admins, and
            // the test expects them to match. Guests has no key.
            new SecurityManager().CopySecurity(SourceUrl, TargetUrl, new Dictionary<string, string> { { "editors", "Writers" }, { "admins", "Bosses" } });

            SPWeb target = new SPSite(TargetUrl).OpenWeb();
            // The Editors member who is not a user of the target is left out, so Writers ends up
            // with one user.
            Assert.Equal(new[] { "ann" }, target.SiteGroups["Writers"].Users.Cast<SPUser>().Select(u => u.LoginName));
            // An unmapped group is not created under its own name; the indexer throws
            // ArgumentException for a missing group.
            Assert.Throws<ArgumentException>(() => target.SiteGroups["Guests"]);
            // Bosses gets its members but no assignment, as its only level is an administrator's.
            Assert.Equal(new[] { "ann" }, target.SiteGroups["Bosses"].Users.Cast<SPUser>().Select(u => u.LoginName));
            // Only Writers:Edit is left: the target's Readers:Edit assignment is gone, and Bosses
            // has no assignment at all.
            Assert.Equal(new[] { "Writers:Edit" }, Assignments(target.RoleAssignments));
        }

        [Fact]
        public void DestinationListsFollowTheSourceListsAndMissingLevelsAreCreated()
        {
            TestFarm.Load(SmallFarm);

            // Guests is mapped this time, so its Publish level, which the target lacks, has to be
            // created.
            new SecurityManager().CopySecurity(SourceUrl, TargetUrl, new Dictionary<string, string> { { "editors", "Writers" }, { "guests", "Visitors" } });

            SPWeb target = new SPSite(TargetUrl).OpenWeb();
            // Assignments follow the source's order, Editors before Guests, each under its mapped
            // name.
            Assert.Equal(new[] { "Writers:Edit", "Visitors:Publish" }, Assignments(target.RoleAssignments));
            // The created level copies the source's permission mask, the two flags combined.
            Assert.Equal(SPBasePermissions.EditListItems | SPBasePermissions.ApproveItems, target.RoleDefinitions["Publish"].BasePermissions);
            // Notes inherits at the source, so at the target it goes back to inheriting.
            Assert.False(target.Lists["Notes"].HasUniqueRoleAssignments);
            SPList drafts = target.Lists["Drafts"];
            // Drafts inherits at the target but not at the source, so it stops inheriting and gets
            // the source list's one assignment under the mapped name.
            Assert.True(drafts.HasUniqueRoleAssignments);
            Assert.Equal(new[] { "Writers:Review" }, Assignments(drafts.RoleAssignments));
            // Review existed only at the source and is created with its mask.
            Assert.Equal(SPBasePermissions.ApproveItems, target.RoleDefinitions["Review"].BasePermissions);
        }

        [Fact]
        public void CopyingASiteThatInheritsLeavesTheDestinationInheritingAndItsParentUntouched()
        {
            TestFarm.Load(SmallFarm);

            // Both URLs name the subsite sub, which inherits on both sides.
            new SecurityManager().CopySecurity(SourceUrl + "/sub", TargetUrl + "/sub", new Dictionary<string, string> { { "editors", "Writers" } });

            SPWeb target = new SPSite(TargetUrl).OpenWeb();
            // The subsite still inherits, so no assignments were written on it.
            Assert.False(target.Webs["sub"].HasUniqueRoleAssignments);
            // The parent keeps its own Readers:Edit, so nothing was copied onto it either.
            Assert.Equal(new[] { "Readers:Edit" }, Assignments(target.RoleAssignments));
            // Groups belong to the site collection, so the mapped group and its members are
            // created even though no assignment is written.
            Assert.Equal(new[] { "ann" }, target.SiteGroups["Writers"].Users.Cast<SPUser>().Select(u => u.LoginName));
        }

        [Fact]
        public void AUrlBoxTurnsRedWhenItNamesNoSiteAndWhiteWhenItNamesOne()
        {
            TestFarm.Load();
            SecurityCopier screen = new SecurityCopier();
            TextBox source = Get<TextBox>(screen, "tbSharePointSiteSourceUrl");
            TextBox destination = Get<TextBox>(screen, "tbSharePointSiteDestinationUrl");

            // No site collection there.
            source.Text = "http://elsewhere/sites/none";
            // The colour is checked right after Text is set, with no focus change or validation in
            // between.
            Assert.Equal(Color.Red, source.BackColor);
            // A subsite URL inside an existing site collection is accepted; team is a subsite of
            // the source in the sample farm.
            source.Text = SourceUrl + "/team";
            Assert.Equal(Color.White, source.BackColor);
            // A site collection, but no such site in it.
            destination.Text = TargetUrl + "/none";
            Assert.Equal(Color.Red, destination.BackColor);
        }

        [Fact]
        public void MappingsAreAddedAndRemovedAndARemovedGroupCanBeMappedAgain()
        {
            TestFarm.Load();
            SecurityCopier screen = new SecurityCopier();
            Get<TextBox>(screen, "tbSharePointSiteSourceUrl").Text = SourceUrl;
            LeaveSourceBox(screen);
            ComboBox groups = Get<ComboBox>(screen, "cbSourceSPGroup");
            TextBox destinationGroup = Get<TextBox>(screen, "tbDestinationSPGroup");
            ListBox list = Get<ListBox>(screen, "lbSPGroupsMappings");
            Button add = Get<Button>(screen, "buAddMapping");
            // Once the source box has been left, the combo box lists the source's groups in this
            // order.
            Assert.Equal(new[] { "Source Owners", "Source Members", "Source Visitors", "Approvers" }, groups.Items.Cast<string>());

            // An empty destination group is ignored.
            groups.SelectedItem = "Source Members";
            // The destination group box is still empty at this point.
            add.PerformClick();
            Assert.Empty(list.Items);

            destinationGroup.Text = "Target Members";
            add.PerformClick();
            Assert.Equal(new[] { "Source Members --> Target Members" }, list.Items.Cast<string>());
            // A mapped source group leaves the combo box, and the destination box is cleared for
            // the next mapping.
            Assert.DoesNotContain("Source Members", groups.Items.Cast<string>());
            Assert.Equal(string.Empty, destinationGroup.Text);

            // Removing needs a selected row in the mappings list.
            list.SelectedIndex = 0;
            Get<Button>(screen, "buRemoveMapping").PerformClick();
            Assert.Empty(list.Items);
            // Checked before adding again: a mapping left behind would raise a modal message box.
            Assert.Empty(Get<Dictionary<string, string>>(screen, "mappings"));

            // The group is chosen by its text, so the add below must accept a source group name
            // that was mapped and then released.
            groups.Text = "Source Members";
            destinationGroup.Text = "Other Members";
            add.PerformClick();
            Assert.Equal(new[] { "Source Members --> Other Members" }, list.Items.Cast<string>());
        }

        // Leaving the source box raises Validated, which the screen handles by loading the groups.
        private static void LeaveSourceBox(SecurityCopier screen)
        {
            // Calls the private handler directly, with the screen as sender, instead of moving
            // focus. A renamed handler makes GetMethod return null, so the call throws.
            typeof(SecurityCopier).GetMethod("tbSharePointSiteSourceUrl_Validated", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(screen, new object[] { screen, EventArgs.Empty });
        }

        // Each assignment as "member:level, level".
        private static IEnumerable<string> Assignments(SPRoleAssignmentCollection assignments)
        {
            // The levels of one assignment are joined with ", " in binding order, and assignments
            // keep the collection's order, which the asserts compare against.
            return assignments.Cast<SPRoleAssignment>().Select(a =>
                a.Member.Name + ":" + string.Join(", ", a.RoleDefinitionBindings.Cast<SPRoleDefinition>().Select(d => d.Name)));
        }

        private static T Get<T>(object screen, string name)
        {
            // Reads a private field by name; the cast throws if the field is not a T.
            return (T)screen.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
        }
    }
}

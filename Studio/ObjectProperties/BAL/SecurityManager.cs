/*
 * Copies permissions from one SharePoint web to another, renaming groups through a mapping. It
 * opens both sites from their URLs, makes the destination web's inheritance follow the source,
 * gives the destination its own role definitions, and clears the role assignments of the
 * destination web and of its lists that have unique permissions. Then, for each source web role
 * assignment whose lower-cased member name is a key of mappings, it ensures the mapped group
 * exists at the destination, replaces that group's members with the source group's members, and
 * copies role bindings on the web and on lists with the same title.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Publishing;
using System.Xml.XPath;
using System.Collections.Generic;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class SecurityManager
    {
        public void CopySecurity(string sourceUrl, string destinationUrl, Dictionary<string, string> mappings)
        {
            SPSite sourceSite = new SPSite(sourceUrl);
            SPWeb sourceWeb = sourceSite.OpenWeb();
            SPSite destinationSite = new SPSite(destinationUrl);
            SPWeb destinationWeb = destinationSite.OpenWeb();
            int i;

            #region Remove security from objects at the destination

            // The destination follows the source's inheritance state, so a source that inherits
            // makes the destination inherit too; only assignments of its own are cleared.
            if (sourceWeb.HasUniqueRoleAssignments)
                destinationWeb.BreakRoleInheritance(false);
            else
                destinationWeb.ResetRoleInheritance();
            // Gives the destination web role definitions of its own, copied from its parent while
            // keeping current assignments, so definitions added below are added to this web.
            destinationWeb.RoleDefinitions.BreakInheritance(true, true);
            // Removal runs from the last index down so that removing an entry does not shift the
            // positions still to be visited. A site or list that inherits holds its parent's
            // assignments, which are left alone.
            if (destinationWeb.HasUniqueRoleAssignments)
                for (i = destinationWeb.RoleAssignments.Count - 1; i > -1; i--)
                {
                    destinationWeb.RoleAssignments.Remove(i);
                }
            foreach (SPList list in destinationWeb.Lists)
            {
                if (!list.HasUniqueRoleAssignments) continue;
                for (i = list.RoleAssignments.Count - 1; i > -1; i--)
                {
                    list.RoleAssignments.Remove(i);
                }
            }
            #endregion

            #region Create groups and security at the destination

            foreach (SPRoleAssignment sourceRoleAssignment in sourceWeb.RoleAssignments)
            {
                // Keys are compared against the lower-cased member name, so they must be lower
                // case: a member "Site Owners" matches only the key "site owners". The value is
                // the group name used at the destination.
                if (mappings.ContainsKey(sourceRoleAssignment.Member.Name.ToLower()))
                {
                    SPGroupCollection destinationSiteGroups = destinationWeb.SiteGroups;
                    if (!Exists(destinationSiteGroups, mappings[sourceRoleAssignment.Member.Name.ToLower()]))
                        destinationSiteGroups.Add(mappings[sourceRoleAssignment.Member.Name.ToLower()], sourceWeb.CurrentUser, sourceWeb.CurrentUser, string.Empty);

                    // The member must be a site group of the source web, because it is looked up
                    // by name among those groups.
                    SPGroup sourceSiteGroup = sourceWeb.SiteGroups[sourceRoleAssignment.Member.Name.ToLower()];
                    SPGroup destinationSiteGroup = destinationSiteGroups[mappings[sourceRoleAssignment.Member.Name.ToLower()]];

                    // Logins are gathered first and then removed in one call, so the group's user
                    // collection is not changed while it is being enumerated. The group ends with
                    // only the members copied next.
                    List<string> usersToRemove = new List<string>();
                    foreach (SPUser user in destinationSiteGroup.Users)
                    {
                        usersToRemove.Add(user.LoginName);
                    }
                    destinationSiteGroup.Users.RemoveCollection(usersToRemove.ToArray());

                    foreach (SPUser user in sourceSiteGroup.Users)
                    {
                        try
                        {
                            // Each source user is matched to a destination site user by login
                            // name. When that lookup or the add throws, the user is skipped and
                            // the rest are still copied.
                            SPUser destinationSiteGroupUser = destinationWeb.SiteUsers[user.LoginName];
                            destinationSiteGroup.AddUser(destinationSiteGroupUser);
                            destinationSiteGroup.Update();
                        }
                        catch (Exception)
                        { }
                    }

                    foreach (SPRoleAssignment assignment in sourceWeb.RoleAssignments)
                    {
                        SPRoleAssignment roleAssignment = new SPRoleAssignment(destinationSiteGroup);
                        // Only bindings of the assignment whose member matches the current mapped
                        // member are copied. Administrator definitions are left out, and a
                        // definition missing at the destination is first created from the source's.
                        // A destination that inherits keeps its parent's assignments.
                        if (assignment.Member.Name.ToLower() == sourceRoleAssignment.Member.Name.ToLower())
                        {
                            foreach (SPRoleDefinition sourceRoleDefinition in assignment.RoleDefinitionBindings)
                            {
                                // Role definition names are matched ignoring case.
                                if (!ExistsRoleDefinition(destinationWeb, sourceRoleDefinition.Name))
                                    destinationWeb.RoleDefinitions.Add(new SPRoleDefinition(sourceRoleDefinition));
                                SPRoleDefinition destinationRoleDefinition = destinationWeb.RoleDefinitions[sourceRoleDefinition.Name];
                                if(destinationRoleDefinition.Type != SPRoleType.Administrator)
                                    roleAssignment.RoleDefinitionBindings.Add(destinationRoleDefinition);
                                if (roleAssignment.RoleDefinitionBindings.Count > 0 && destinationWeb.HasUniqueRoleAssignments)
                                    destinationWeb.RoleAssignments.Add(roleAssignment);
                            }
                        }
                    }

                    foreach (SPList sourceList in sourceWeb.Lists)
                    {
                        // Lists are paired by exact, case-sensitive title, and a source list with
                        // no destination list of that title is skipped.
                        if (!ExistsList(destinationWeb, sourceList.Title))
                            continue;

                        SPList destinationList = destinationWeb.Lists[sourceList.Title];
                        // The destination list stops inheriting without copying its parent's
                        // assignments, so it starts from only the assignments added below.
                        if (sourceList.HasUniqueRoleAssignments)
                            destinationList.BreakRoleInheritance(false);
                        else
                        {
                            destinationList.ResetRoleInheritance();
                            continue;
                        }

                        // One assignment for the mapped group per list gathers the bindings from
                        // all of the list's matching source assignments.
                        SPRoleAssignment roleAssignment = new SPRoleAssignment(destinationSiteGroup);
                        foreach (SPRoleAssignment assignment in sourceList.RoleAssignments)
                        {
                            if (assignment.Member.Name.ToLower() == sourceRoleAssignment.Member.Name.ToLower())
                            {
                                foreach (SPRoleDefinition sourceRoleDefinition in assignment.RoleDefinitionBindings)
                                {
                                    if (!ExistsRoleDefinition(destinationWeb, sourceRoleDefinition.Name))
                                    {
                                        destinationWeb.RoleDefinitions.Add(new SPRoleDefinition(sourceRoleDefinition));
                                    }
                                    SPRoleDefinition destinationRoleDefinition = destinationWeb.RoleDefinitions[sourceRoleDefinition.Name];
                                    if (destinationRoleDefinition.Type != SPRoleType.Administrator)
                                        roleAssignment.RoleDefinitionBindings.Add(destinationRoleDefinition);
                                    if (roleAssignment.RoleDefinitionBindings.Count > 0)
                                        destinationList.RoleAssignments.Add(roleAssignment);
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // Both webs and sites are disposed after the copy, each web before the site that
            // opened it.
            destinationWeb.Dispose();
            destinationSite.Dispose();
            sourceWeb.Dispose();
            sourceSite.Dispose();
        }

        /// <summary>
        /// Uses ToLowerInvariant, whereas the group and member comparisons above use the
        /// culture-sensitive ToLower.
        /// </summary>
        private bool ExistsRoleDefinition(SPWeb destinationWeb, string rolename)
        {
            foreach (SPRoleDefinition roledefinition in destinationWeb.RoleDefinitions)
            {
                if (roledefinition.Name.ToLowerInvariant() == rolename.ToLowerInvariant())
                    return true;
            }
            return false;
        }

        private bool ExistsList(SPWeb destinationWeb, string listname)
        {
            foreach (SPList list in destinationWeb.Lists)
            {
                if (list.Title == listname)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Scans every group, so the cost grows with the number of groups at the destination.
        /// </summary>
        private bool Exists(SPGroupCollection groups, string groupName)
        {
            foreach (SPGroup group in groups)
            {
                if (group.Name.ToLower() == groupName.ToLower())
                    return true;
            }
            return false;
        }
    }
}

/*
 * Holds a SharePoint role assignment made to a group as the group's name plus a wrapper for each
 * role definition bound to it. Load refuses any assignment whose member is not a group, then
 * copies the name and builds the binding list. Update goes through another copy's bindings, skips
 * built-in role types, and passes each custom binding to this copy's binding of the same name,
 * matched case-insensitively. Bindings with no match are ignored, so no role is added or removed.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Publishing;
using System.Web;
using Microsoft.SharePoint;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class RoleAssignmentProperties
    {
         #region Fields
        public string MemberGroupName = string.Empty;
        private SPRoleAssignment _currentRoleAssignment = null;
        public List<RoleDefinitionProperties> RoleDefinitionBindings = new List<RoleDefinitionProperties>();
        
        #endregion

        #region Methods
        public RoleAssignmentProperties()
        {
        }

        public RoleAssignmentProperties(SPRoleAssignment roleAssignment)
        {
            Load(roleAssignment);
        }

        public void Load(SPRoleAssignment roleAssignment)
        {
            // The check runs before anything is assigned, so a rejected assignment leaves the
            // instance unchanged.
            if (!(roleAssignment.Member is SPGroup)) 
                throw new Exception("Only Assignments applied to groups are allowed");

            _currentRoleAssignment = roleAssignment;
            LoadProperties(roleAssignment);
            LoadChildElements(roleAssignment);
        }

        public void LoadProperties(SPRoleAssignment roleAssignment)
        {
            // The cast relies on the group check in Load; calling this directly with a user member
            // throws InvalidCastException.
            MemberGroupName = ((SPGroup)roleAssignment.Member).Name;
        }

         public void LoadChildElements(SPRoleAssignment roleAssignment)
         {
             // Load RoleDefinitionBindings
             LoadRoleDefinitionBindings(roleAssignment);
         }

         private void LoadRoleDefinitionBindings(SPRoleAssignment roleAssignment)
         {
             // Appends without clearing, so loading twice repeats each binding.
             foreach (SPRoleDefinition roleDefinitionBinding in roleAssignment.RoleDefinitionBindings)
                 RoleDefinitionBindings.Add(new RoleDefinitionProperties(roleDefinitionBinding));
         }

         public void Update(RoleAssignmentProperties properties)
         {
             UpdateRoleDefinitions(properties);
         }

         private void UpdateRoleDefinitions(RoleAssignmentProperties properties)
         {
             Log.WriteElementUpgrading("Role Definitions");

             foreach (RoleDefinitionProperties bindingProperties in properties.RoleDefinitionBindings)
             {
                 // Don't want to override built in roles (every type but None)...
                 if (bindingProperties.Type != SPRoleType.None) continue;

                 // Example: an incoming custom binding "Editors" updates an existing "editors"
                 // entry; if there is none it is skipped silently.
                 RoleDefinitionProperties existingBindingProperties = GetRoleDefinitionProperties(bindingProperties.Name);
                 if (existingBindingProperties != null)
                     existingBindingProperties.Update(bindingProperties);
             }

             Log.WriteElementUpgraded("Role Definitions");
         }

         /// <summary>
         /// Compares lower-cased names and returns the first match, or null.
         /// </summary>
         private RoleDefinitionProperties GetRoleDefinitionProperties(string name)
         {
             foreach (RoleDefinitionProperties roleDefinition in RoleDefinitionBindings)
                 if (roleDefinition.Name.ToLower() == name.ToLower())
                     return roleDefinition;

             return null;
         }

        #endregion
    }
}

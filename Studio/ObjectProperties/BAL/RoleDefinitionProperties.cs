/*
 * Copies an SPRoleDefinition's settings into public fields and writes a saved set back onto the
 * live definition. Building from a definition runs Load, which keeps it in _currentRoleDefinition
 * for Update. Update writes BasePermissions, Description, Name and Order when they differ, while
 * Hidden, Id and Type are only recorded.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Navigation;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
  public class RoleDefinitionProperties
  {
    public SPBasePermissions BasePermissions = SPBasePermissions.EmptyMask;
    public string Description = string.Empty;
    public bool Hidden = false;
    public int Id = 0;
    public string Name = string.Empty;
    public int Order = 0;
    public SPRoleType Type = SPRoleType.None;

    private Microsoft.SharePoint.SPRoleDefinition _currentRoleDefinition = null;

    public RoleDefinitionProperties() { }

    public RoleDefinitionProperties(Microsoft.SharePoint.SPRoleDefinition roleDefinition)
    {
      Load(roleDefinition);
    }

    public void Load(Microsoft.SharePoint.SPRoleDefinition roleDefinition)
    {
      _currentRoleDefinition = roleDefinition;

      LoadProperties(roleDefinition);
    }

    public void LoadProperties(Microsoft.SharePoint.SPRoleDefinition roleDefinition)
    {
      BasePermissions = roleDefinition.BasePermissions;
      Description = roleDefinition.Description;
      Hidden = roleDefinition.Hidden;
      Id = roleDefinition.Id;
      Name = roleDefinition.Name;
      Order = roleDefinition.Order;
      Type = roleDefinition.Type;
    }

    public void Update(RoleDefinitionProperties properties)
    {
      UpdateProperties(properties);
    }

    private void UpdateProperties(RoleDefinitionProperties properties)
    {
      Log.WriteElementUpgrading(string.Format("Properties (name = {0}, basePermissions = {1})", properties.Name, properties.BasePermissions));
      try
      {
        // Each value is compared first, so a definition that already matches sees no writes.
        if (_currentRoleDefinition.BasePermissions != properties.BasePermissions) _currentRoleDefinition.BasePermissions = properties.BasePermissions;
        if (_currentRoleDefinition.Description != properties.Description) _currentRoleDefinition.Description = properties.Description;
        if (_currentRoleDefinition.Name != properties.Name) _currentRoleDefinition.Name = properties.Name;
        if (_currentRoleDefinition.Order != properties.Order) _currentRoleDefinition.Order = properties.Order;

        // A definition with no parent web is reported through the catch below rather than
        // committed.
        if (_currentRoleDefinition.ParentWeb == null) throw new Exception("ParentWeb is null");
        // The changes are committed only when the parent web has its own role definitions. When
        // the web inherits them, Update is not called and this method leaves the assignments
        // unsaved.
        if (_currentRoleDefinition.ParentWeb.HasUniqueRoleDefinitions)
          _currentRoleDefinition.Update();
      }
      catch (Exception ex)
      {
        // Every failure, including the parent web check above, is logged, and the method still
        // logs completion.
        Log.WriteException(ex, "Cannot update role definitions properties", string.Format("name = {0}, basePermissions = {1})", properties.Name, properties.BasePermissions));
      }
      Log.WriteElementUpgraded("Properties");
    }
  }
}

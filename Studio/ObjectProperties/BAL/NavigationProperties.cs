/*
 * Captures a web's navigation settings, Quick Launch and top bar into separate property objects,
 * and applies a saved set back onto a live SPNavigation. Update runs three steps in order. It
 * copies UseShared and lets the two child objects update themselves, then deletes Quick Launch
 * links to lists held in WebProperties.newLists, then moves nodes so the saved Quick Launch order
 * is restored. Node lookups match title and URL case-insensitively, with a {web} token standing
 * for the web's server-relative URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Navigation;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
  public class NavigationProperties
  {
    public bool UseShared = false;
    public QuickLaunchProperties QuickLaunch = null;
    public TopNavigationProperties TopNavigationBar = null;

    /// <summary>
    /// Set only by Load. All update steps read it, so Update needs an instance built from a live
    /// SPNavigation.
    /// </summary>
    private Microsoft.SharePoint.Navigation.SPNavigation _currentNavigation = null;

    public NavigationProperties() { }

    public NavigationProperties(Microsoft.SharePoint.Navigation.SPNavigation navigation)
    {
      Load(navigation);
    }

    public void Load(Microsoft.SharePoint.Navigation.SPNavigation navigation)
    {
      _currentNavigation = navigation;

      LoadProperties(navigation);
    }

    public void LoadProperties(Microsoft.SharePoint.Navigation.SPNavigation navigation)
    {
      UseShared = navigation.UseShared;

      QuickLaunch = new QuickLaunchProperties(navigation.QuickLaunch);
      TopNavigationBar = new TopNavigationProperties(navigation.TopNavigationBar);
    }

    public void Update(NavigationProperties properties)
    {
      UpdateProperties(properties);
      RemoveUnusedNodes();
      ReorderNodes(properties.QuickLaunch);
    }

    private void UpdateProperties(NavigationProperties properties)
    {
      Log.WriteElementUpgrading("Properties");

      _currentNavigation.UseShared = properties.UseShared;
      // These are the instances built from the live navigation at load time, each given its saved
      // counterpart.
      QuickLaunch.Update(properties.QuickLaunch);
      TopNavigationBar.Update(properties.TopNavigationBar);

      Log.WriteElementUpgraded("Properties");
    }

    private void RemoveUnusedNodes()
    {
      // Make a new list from WebProperties.newLists (SPList collection really to many)
      System.Collections.Generic.List<string> lists = new System.Collections.Generic.List<string>();
      // Each URL is lowercased before {web} is replaced, so the list side of the comparison below
      // is case-insensitive.
      foreach (SPList list in WebProperties.newLists)
        lists.Add(list.DefaultViewUrl.ToLower().Replace("{web}", _currentNavigation.Web.ServerRelativeUrl));

      // Make a new list from GetNavigationNodes with only QuickLaunchList#Children (need to like to build a new SPNavigationNode collection)
      // The roots are copied first too, because a heading may be deleted from the Quick Launch below.
      foreach (SPNavigationNode rootNavigationNode in _currentNavigation.QuickLaunch.Cast<SPNavigationNode>().ToList())
      {
        System.Collections.Generic.List<SPNavigationNode> childrenNodes = new System.Collections.Generic.List<SPNavigationNode>();
        foreach (SPNavigationNode childrenNavigationNode in rootNavigationNode.Children) childrenNodes.Add(childrenNavigationNode);

        // Check if the 2 lists have the same Urls, because we need to delete the ParentNode only in this case (all items under destination, leads to the same list or a subFolder)
        foreach (SPNavigationNode navigationNode in childrenNodes)
        {
          // A link is removed only when it matches a new list's default view and sits under a
          // heading whose URL points to viewlsts.aspx.
          if (lists.Contains(navigationNode.Url.ToLower()) && navigationNode.Parent.Url.Replace("{web}", _currentNavigation.Web.ServerRelativeUrl).ToLower().Contains("viewlsts.aspx"))
          {
            // The count is read live. With two matching children under one heading, the first
            // deletion leaves one child, so the second match deletes the whole heading.
            if (navigationNode.Parent.Children.Count == 1) 
              _currentNavigation.QuickLaunch.Delete(navigationNode.Parent); // because of the BuildQuickLaunchNodes logic.
            else
              rootNavigationNode.Children.Delete(navigationNode); // removeLibraryOrListNavigationNodes
          }
        }
      }
    }

    private void ReorderNodes(QuickLaunchProperties properties)
    {
      // Moving each saved node to the end of its parent's collection, in saved order, leaves them
      // in that order: saved A, B on live B, C, A gives B, C, A and then C, A, B. Nodes absent
      // from the saved set end up ahead.
      foreach (NodeProperties nodeProperties in properties.Nodes)
      {
        SPNavigationNode navigationNode = GetNavigationNode(nodeProperties.Title, nodeProperties.Url);
        if (navigationNode!=null) navigationNode.MoveToLast(navigationNode.Parent.Children);
        else Log.WriteImportant(string.Format("Navigation Node cannot be found during ReorderNodes (title = {0}, url = {1})", nodeProperties.Title, nodeProperties.Url));

        // Children are reordered the same way within their own heading; a node that cannot be
        // found is logged and skipped.
        foreach (NodeProperties childrenNodeProperties in nodeProperties.Children)
        {
          SPNavigationNode childrenNavigationNode = GetNavigationNode(childrenNodeProperties.Title, childrenNodeProperties.Url);
          if (childrenNavigationNode!=null) childrenNavigationNode.MoveToLast(childrenNavigationNode.Parent.Children);
          else Log.WriteImportant(string.Format("Navigation child node cannot be found during ReorderNodes (title = {0}, url = {1}, parent = {2})", childrenNodeProperties.Title, childrenNodeProperties.Url, nodeProperties.Title));
        }
      }
    }

    private SPNavigationNode GetNavigationNode(string title, string url)
    {
      title = title.ToLower();
      // The web URL loses its trailing slash, so "{web}/lists/tasks" becomes "/lists/tasks" on the
      // root web and "/sites/a/lists/tasks" on /sites/a.
      url = url.ToLower().Replace("{web}", _currentNavigation.Web.ServerRelativeUrl.TrimEnd('/')).ToLower();

      // Only headings and their direct children are searched. The first node matching both title
      // and URL wins, and null means no match.
      foreach (SPNavigationNode rootNavigationNode in _currentNavigation.QuickLaunch)
      {
        if (rootNavigationNode.Title.ToLower() == title && rootNavigationNode.Url.ToLower() == url)
          return rootNavigationNode;

        foreach (SPNavigationNode childrenNavigationNode in rootNavigationNode.Children)
        {
          if (childrenNavigationNode.Title.ToLower() == title && childrenNavigationNode.Url.ToLower() == url)
            return childrenNavigationNode;
        }
      }

      return null;
    }
  }
}

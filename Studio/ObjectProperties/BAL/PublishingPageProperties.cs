/*
 * Snapshots a SharePoint publishing page, including its scalar settings and the web parts on its
 * shared view, and applies another snapshot's web parts back onto it. Load records the page and
 * copies its settings and web parts into this object, and Update uses that stored page as the
 * target. Each incoming web part is matched by title against the loaded list: a match is updated
 * in place, and a miss is first created on the page and then updated. When the Pages library
 * forces checkout, the page is checked out around the changes. The page is then checked in,
 * published if it is still a draft, and approved if the library uses moderation.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Publishing;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class PublishingPageProperties
    {
        /// <summary>
        /// Target page for Update and CreateWebPart; it is set only by Load or the page
        /// constructor, so both of those must run first or the page dereferences fail.
        /// </summary>
        private PublishingPage _currentPublishingPage = null;

        public string Audience = String.Empty;
        public string Description = String.Empty;
        public DateTime EndDate = DateTime.MinValue;

        public bool IncludeInCurrentNavigation = false;
        public bool IncludeInGlobalNavigation = false;
        public bool IsDisconnected = false;

        public string Layout = String.Empty;
        public string Title = String.Empty;
        public string Url = String.Empty;

        /// <summary>
        /// One entry per web part on the shared view, in the order the limited web part manager
        /// enumerates them; used for title lookups during Update.
        /// </summary>
        public List<WebPartProperties> WebParts = new List<WebPartProperties>();

        #region Constructors
        public PublishingPageProperties()
        {
        }
        public PublishingPageProperties(PublishingPage page)
        {
            Load(page);
        }
        #endregion

        #region Update method
        /// <summary>
        /// Builds a full snapshot of the given page and applies it to the page this object loaded,
        /// so the two pages may differ.
        /// </summary>
        public void Update(PublishingPage page)
        {
            this.Update(new PublishingPageProperties(page));
        }
        #endregion

        #region Update method
        public void Update(PublishingPageProperties properties)
        {
            Log.WriteElementUpgrading("Publishing Page");

            UpdateProperties(properties);
            UpdateWebParts(properties);

            Log.WriteElementUpgraded("Publishing Page");
        }
        #endregion

        #region UpdateProperties method
        private void UpdateProperties(PublishingPageProperties properties)
        {
            Log.WriteElementUpgrading("Properties");

            Log.Write("== Not Implemented ==");
            
            Log.WriteElementUpgraded("Properties");
        }
        #endregion

        #region UpdateWebParts method
        private void UpdateWebParts(PublishingPageProperties properties)
        {
            Log.WriteElementUpgrading("Web Parts");

            // The Pages library is looked up by id from the web, because its ForceCheckout and
            // EnableModeration flags decide the check-out, check-in and approval steps below.
            SPWeb web = _currentPublishingPage.PublishingWeb.Web;
            SPList pagesList = web.Lists[PublishingWeb.GetPagesListId(web)];

            // Check if file requires checkin
            if (pagesList.ForceCheckout)
            {
                // Any check-in failure is swallowed, for example when the page is not checked out
                // at the time, so the CheckOut that follows always runs.
                try
                {
                    _currentPublishingPage.CheckIn("");
                }
                catch (Exception)
                {
                }
                _currentPublishingPage.CheckOut();
            }

            foreach (WebPartProperties newWebPart in properties.WebParts)
            {
                // Example: if the incoming part is titled "News" and the loaded list holds "news",
                // the titles match case-insensitively and that part is updated; an incoming
                // "Links" with no match goes to the creation branch.
                WebPartProperties currentWebPart = GetWebPartProperties(newWebPart.Title);

                if (currentWebPart != null)
                {
                    // Update existing web part
                    currentWebPart.Update(_currentPublishingPage, newWebPart);
                }
                else
                {
                    // Create web part
                    WebPartProperties p = CreateWebPart(newWebPart.WebPartType, "Gauche", newWebPart.TabIndex, newWebPart.WebPartTypeFullName, newWebPart.Title);

                    // CreateWebPart can return null, and in that case the incoming settings are
                    // not applied; the new part is also not added to WebParts, so a later incoming
                    // entry with the same title creates another part.
                    if (p != null)
                        p.Update(_currentPublishingPage, newWebPart);
                }
            }

            // Check in updates
            if (pagesList.ForceCheckout)
                _currentPublishingPage.CheckIn("");

            // Publish page
            if (_currentPublishingPage.ListItem.File.Level == SPFileLevel.Draft)
                _currentPublishingPage.ListItem.File.Publish("");

            // Approve the published version of the file if the list requires content approval
            if (pagesList.EnableModeration)
                _currentPublishingPage.ListItem.File.Approve("");
            // Reached only if check-in, publish and approve did not throw; the publish step runs
            // only while the file is at Draft level.
            Log.WriteElementUpgraded("Web Parts");
        }
        #endregion

        #region Load methods
        public void Load(PublishingPage page)
        {
            this._currentPublishingPage = page;

            // Settings are copied before the web parts; WebParts is appended to and not cleared,
            // so loading twice lists each part twice.
            LoadProperties(page);
            LoadChildWebParts(page);
        }
        private void LoadChildWebParts(PublishingPage page)
        {
            // The page's web stays open for later updates; the manager and its own Web are
            // disposed.
            SPWeb web = page.PublishingWeb.Web;
            using (SPLimitedWebPartManager mgr = web.GetLimitedWebPartManager(page.Url, PersonalizationScope.Shared))
            {
                foreach (Microsoft.SharePoint.WebPartPages.WebPart webPart in mgr.WebParts)
                {
                    WebParts.Add(new WebPartProperties(webPart));
                }

                // The manager's own Web is disposed inside the using block, while the page's web
                // obtained above stays open.
                mgr.Web.Dispose();
            }
        }
        private void LoadProperties(PublishingPage page)
        {
            Audience = page.Audience;
            Description = page.Description;
            EndDate = page.EndDate;
            IncludeInCurrentNavigation = page.IncludeInCurrentNavigation;
            IncludeInGlobalNavigation = page.IncludeInGlobalNavigation;
            IsDisconnected = page.IsDisconnected;

            // Layout keeps its previous value, empty by default, when the page has no layout.
            if (page.Layout != null)
                Layout = page.Layout.Name;

            Title = page.Title;
            Url = page.Url;
        }
        #endregion

        #region CreateWebPart method
        /// <summary>
        /// Adds a web part of the named type to the given zone and index on the stored page, saves
        /// the page, and returns a fresh snapshot of the new part.
        /// </summary>
        public WebPartProperties CreateWebPart(string type, string zoneId, int zoneIndex, string fullTypeString, string title)
        {
            Log.WriteElementCreating(String.Format("Web Part (type = {0}, zoneId = {1}, zoneIndex = {2}", type, zoneId, zoneIndex));

            SPWeb web = _currentPublishingPage.PublishingWeb.Web;
            SPList pagesList = web.Lists[PublishingWeb.GetPagesListId(web)];
            
            Microsoft.SharePoint.WebPartPages.WebPart wp = null;
            using (SPLimitedWebPartManager mgr = web.GetLimitedWebPartManager(_currentPublishingPage.Url, PersonalizationScope.Shared))
            {
                // The three listed types are created directly; any other type is resolved from
                // fullTypeString, so a type that Type.GetType cannot find leaves nothing to
                // instantiate.
                switch (type)
                {
                    case "Microsoft.SharePoint.WebPartPages.ContentEditorWebPart":
                        wp = new Microsoft.SharePoint.WebPartPages.ContentEditorWebPart();
                        wp.Title = title;
                        mgr.AddWebPart(wp, zoneId, zoneIndex);
                        break;
                    case "Microsoft.SharePoint.WebPartPages.ImageWebPart":
                        wp = new ImageWebPart();
                        wp.Title = title;
                        mgr.AddWebPart(wp, zoneId, zoneIndex);
                        break;
                    case "Microsoft.SharePoint.Publishing.WebControls.SummaryLinkWebPart":
                        wp = new Microsoft.SharePoint.Publishing.WebControls.SummaryLinkWebPart();
                        wp.Title = title;
                        mgr.AddWebPart(wp, zoneId, zoneIndex);
                        break;
                    default:
                        wp = (Microsoft.SharePoint.WebPartPages.WebPart)System.Activator.CreateInstance(Type.GetType(fullTypeString));
                        wp.Title = title;
                        mgr.AddWebPart(wp, zoneId, zoneIndex);
                        break;
                }
                // As in LoadChildWebParts, the manager's Web is disposed, and the page's own web
                // remains usable for the Update call below.
                mgr.Web.Dispose();
            }

            _currentPublishingPage.Update();

            Log.WriteElementCreated("Web Part");

            if (wp == null)
                return null;
            else
                return new WebPartProperties(wp);
        }
        #endregion

        #region GetWebPartProperties method
        private WebPartProperties GetWebPartProperties(string title)
        {
            foreach (WebPartProperties wp in WebParts)
            {
                // Comparison lowercases both titles, and the first matching entry in WebParts wins
                // when several share a title.
                if (wp.Title.ToLower() == title.ToLower())
                    return wp;
            }
            return null;
        }
        #endregion

        #region GetPageLayout method
        private PageLayout GetPageLayout(string pageTitle)
        {
            return null;
        }
        #endregion
    }
}

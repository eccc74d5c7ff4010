// Stand-in for the server object model: publishing pages in a site's "Pages" list and the web parts
// on them, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.SharePoint.Publishing
{
    public class PublishingPage
    {
        internal PublishingPage(PublishingWeb web, SPListItem item, string url, PageLayout layout)
        {
            PublishingWeb = web;
            ListItem = item;
            Url = url;
            Layout = layout;
            Title = Audience = Description = string.Empty;
            EndDate = DateTime.MaxValue;
            IncludeInCurrentNavigation = IncludeInGlobalNavigation = true;
        }

        /// <summary>The page behind a list item; an item that is not a page throws ArgumentException.</summary>
        public static PublishingPage GetPublishingPage(SPListItem sourceListItem)
        {
            if (sourceListItem._page == null) throw new ArgumentException("The item is not a publishing page.");
            return sourceListItem._page;
        }

        public string Title { get; set; }
        public string Audience { get; set; }
        public string Description { get; internal set; }
        public DateTime EndDate { get; internal set; }
        public bool IncludeInCurrentNavigation { get; internal set; }
        public bool IncludeInGlobalNavigation { get; internal set; }
        public bool IsDisconnected { get; internal set; }
        public PageLayout Layout { get; private set; }
        public string Url { get; private set; }
        public SPListItem ListItem { get; private set; }
        public PublishingWeb PublishingWeb { get; private set; }

        /// <summary>
        /// Copies only Title onto the file, so Audience and the other page properties stay on this
        /// object. SharePoint's Update writes the page's properties to its list item.
        /// </summary>
        public void Update() { ListItem.File.Title = Title; }

        /// <summary>
        /// The comment is dropped here; SharePoint keeps a check-in comment with the file's
        /// version.
        /// </summary>
        public void CheckIn(string comment)
        {
            if (ListItem.File.Level != SPFileLevel.Checkout) throw new InvalidOperationException("The page is not checked out.");
            ListItem.File.Level = SPFileLevel.Draft;
        }

        public void CheckOut() { ListItem.File.Level = SPFileLevel.Checkout; }
    }

    public class PublishingPageCollection
    {
        private readonly PublishingWeb _web;

        internal PublishingPageCollection(PublishingWeb web) { _web = web; }

        /// <summary>Makes a page item in the site's Pages list, checked out where the list forces it.</summary>
        public PublishingPage Add(string name, PageLayout layout)
        {
            SPList pages = _web.Web.Lists[PublishingWeb.GetPagesListId(_web.Web)];
            string url = name.Contains("/") ? name : pages._rootFolder + "/" + name;
            SPListItem item = new SPListItem(new SPFile(url, name, pages.ForceCheckout ? SPFileLevel.Checkout : SPFileLevel.Draft));
            item._page = new PublishingPage(_web, item, url, layout);
            pages.Items.Items.Add(item);
            return item._page;
        }
    }

    public class PublishingWeb
    {
        private PublishingWeb(SPWeb web) { Web = web; }

        public static PublishingWeb GetPublishingWeb(SPWeb web) { return new PublishingWeb(web); }

        /// <summary>The id of the site's list titled "Pages", or Guid.Empty.</summary>
        public static Guid GetPagesListId(SPWeb web)
        {
            SPList pages = web.Lists.Items.FirstOrDefault(l => string.Equals(l.Title, "Pages", StringComparison.OrdinalIgnoreCase));
            return pages == null ? Guid.Empty : pages.ID;
        }

        public SPWeb Web { get; private set; }

        public PublishingPageCollection GetPublishingPages() { return new PublishingPageCollection(this); }
    }

    public class PublishingSite
    {
        private readonly SPSite _site;

        public PublishingSite(SPSite site) { _site = site; }

        /// <summary>
        /// excludeObsolete is ignored, so every layout of the site is returned; in SharePoint, true
        /// leaves obsolete layouts out.
        /// </summary>
        public PageLayoutCollection GetPageLayouts(bool excludeObsolete) { return new PageLayoutCollection(_site._layouts); }
    }

    public class PageLayout
    {
        internal PageLayout(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public class PageLayoutCollection : IEnumerable
    {
        private readonly List<PageLayout> _layouts;

        internal PageLayoutCollection(List<PageLayout> layouts) { _layouts = layouts; }

        public IEnumerator GetEnumerator() { return _layouts.GetEnumerator(); }
    }
}

namespace Microsoft.SharePoint.Publishing.WebControls
{
    public class SummaryLinkWebPart : Microsoft.SharePoint.WebPartPages.WebPart
    {
        public SummaryLinkWebPart() { }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    public abstract class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        public bool UseDefaultStyles { get; set; }
        public string EffectiveTitle { get { return Title; } }
    }

    public class ContentEditorWebPart : WebPart
    {
        public ContentEditorWebPart() { }

        public XmlElement Content { get; set; }
    }

    public class ImageWebPart : WebPart
    {
        public ImageWebPart() { ImageLink = string.Empty; }

        public string ImageLink { get; set; }
    }

    /// <summary>Works on the web parts of one page.</summary>
    public class SPLimitedWebPartManager : IDisposable
    {
        private readonly SPFile _page;

        internal SPLimitedWebPartManager(SPWeb web, SPFile page)
        {
            Web = web;
            _page = page;
        }

        public SPLimitedWebPartCollection WebParts { get { return new SPLimitedWebPartCollection(_page._webParts); } }
        public SPWeb Web { get; private set; }

        public void AddWebPart(System.Web.UI.WebControls.WebParts.WebPart webPart, string zoneId, int zoneIndex)
        {
            // zoneId is ignored. All parts of a page share one list, and zoneIndex is clamped into
            // it, so with 3 parts an index of 10 inserts at 3 and -1 inserts at 0. SharePoint
            // places the part in the named zone.
            _page._webParts.Insert(Math.Min(Math.Max(zoneIndex, 0), _page._webParts.Count), (WebPart)webPart);
        }

        /// <summary>Parts are kept as they are changed; saving a part that is not on the page throws.</summary>
        public void SaveChanges(System.Web.UI.WebControls.WebParts.WebPart webPart)
        {
            if (!_page._webParts.Contains(webPart)) throw new ArgumentException("The web part is not on this page.");
        }

        public void Dispose() { }
    }

    public class SPLimitedWebPartCollection : IEnumerable
    {
        private readonly List<WebPart> _parts;

        internal SPLimitedWebPartCollection(List<WebPart> parts) { _parts = parts.ToList(); }

        public IEnumerator GetEnumerator() { return _parts.GetEnumerator(); }
    }
}

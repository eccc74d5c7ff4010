/*
 * Carries a node's kind, its site, web and element URLs and a name, and derives from them a
 * composite key and paths made relative by removing the site URL.
 */
using System;
using System.Collections.Generic;

namespace RENLAVO.SharePoint.RADStudio.Common.Controls
{
    public class NodeTag
    {
        public NodeType Type = NodeType.Undefined;
        public string SiteUrl = string.Empty;
        public string WebUrl = string.Empty;
        public string ElementUrl = string.Empty;
        public string ElementName = string.Empty;

        public NodeTag()
        {
        }

        public NodeTag(NodeType nodeType, string siteUrl, string webUrl, string elementUrl, string elementName)
        {
            Type = nodeType;
            SiteUrl = siteUrl;
            WebUrl = webUrl;
            ElementUrl = elementUrl;
            ElementName = elementName;
        }

        public string GeneratedKey
        {
            get { return String.Format("{0}##{1}##{2}##{3}##{4}", Type.ToString(), SiteUrl, WebUrl, ElementUrl, ElementName); }
        }

        public string WebRelativeUrl
        {
            get
            {
                var url = WebUrl.Replace(SiteUrl, String.Empty);
                if (url.StartsWith("/")) url = url.Remove(0, 1);
                return url;
            }
        }

        public string ElementRelativeUrl
        {
            get {return ElementUrl.Replace(SiteUrl, String.Empty); }
        }

        public enum NodeType
        {
            Site,
            Web,
            List,
            EventHandler,
            ListItem,
            Undefined
        }
    }
}

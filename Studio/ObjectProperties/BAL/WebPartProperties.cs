/*
 * Holds a copy of a SharePoint WebPart's settings, including the link of an image part or the XML
 * content of a content editor part, and applies such a copy to the matching part on a publishing
 * page. Load records the part and reads its settings. Update opens the page's shared web part
 * manager and finds the part whose title equals the recorded one. It then sets type-specific
 * content chosen by the copy's type name, assigns the common settings, saves and disposes the
 * manager. Load must run first, because the recorded part supplies both the title to search for
 * and the fallback target when no title matches.
 */
using System;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.Publishing;
using System.Xml;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class WebPartProperties
    {
        // Private variables
        private Microsoft.SharePoint.WebPartPages.WebPart _currentWebPart = null;
      
        // Public variables
        public string AccessKey = string.Empty;
        public bool AllowClose = false;
        public bool AllowConnect = false;
        public bool AllowEdit = false;
        public bool AllowHide = false;
        public bool AllowMinimize = false;
        public bool AllowZoneChange = false;
        public string AuthorizationFilter = string.Empty;
        public string BackImageUrl = string.Empty;
        public string BorderStyle = string.Empty;
        public int BorderWidth = 0;
        public string CatalogIconImageUrl = string.Empty;
        /// <summary>
        /// Filled only when the loaded part's runtime type is exactly ContentEditorWebPart;
        /// otherwise it stays null.
        /// </summary>
        public XmlElement Content = null;
        public PartChromeState ChromeState;
        public PartChromeType ChromeType;
        public string CssClass;
        public string DefaultButton;
        public string Description;     
        public string Direction;
        public string DisplayTitle;
        public string EffectiveFrameType;
        public string EffectiveStorage;
        public string EffectiveTitle;
        public bool Enabled;
        public bool EnableTheming;
        public bool EnableViewState;      
        public string ExportMode;        
        public string Font;
        public string GroupingText;
        public int Height;
        public string HelpMode;
        public string HelpUrl;
        public bool Hidden;
        public bool HorizontalAlign;
        /// <summary>
        /// Filled only when the loaded part's runtime type is exactly ImageWebPart.
        /// </summary>
        public string ImageLink = string.Empty;
        public string ImportErrorMessage;
        public bool IsClosed;
        public bool IsShared;
        public bool IsStandalone;
        public bool IsStatic;
        public bool ScrollBars;
        public Guid SkinID;
        public int TabIndex;
        public string Title;
        public string TitleIconImageUrl;
        public string TitleUrl;
        public string ToolTip;
        public bool UseDefaultStyles;
        public string Verbs;
        public bool Visible;
        public int Width;
        /// <summary>
        /// Namespace-qualified runtime type name; UpdateContent switches on this string to pick the
        /// type-specific content to write.
        /// </summary>
        public string WebPartType = string.Empty;
        public string WebPartTypeFullName = string.Empty;
        public string Zone;
       
       // Constructors
        public WebPartProperties() { }

        public WebPartProperties(Microsoft.SharePoint.WebPartPages.WebPart webpart)
        {
            Load(webpart);
        }

        /// <summary>
        /// Builds a copy from the given part through the loading constructor, then applies it
        /// through the overload below; the part passed in is only read.
        /// </summary>
        public void Update(PublishingPage publishingPage, Microsoft.SharePoint.WebPartPages.WebPart webPart)
        {
            Update(publishingPage, new WebPartProperties(webPart));
        }

        public void Update(PublishingPage publishingPage, WebPartProperties properties)
        {
            // The source title is logged because the target part's title may change during the
            // update.
            Log.WriteElementUpgrading(String.Format("WebPart (title = {0})", properties.Title));

            // Update properties
            UpdateProperties(properties);
            // Update contenent
            UpdateContent(publishingPage, properties);

            Log.WriteElementUpgraded("WebPart");
        }

        private void UpdateProperties(WebPartProperties properties)
        {
        }
       
        private void UpdateContent(PublishingPage publishingPage, WebPartProperties properties)
        {
            Log.WriteElementUpgrading("Content");

            // Retrieve current web part information 
            SPWeb publishingWeb = publishingPage.PublishingWeb.Web;
            // Shared scope sends the changes to the page's shared settings rather than to one
            // user's personalization. The manager is bound to the page URL and disposed at the end
            // of this method.
            SPLimitedWebPartManager webPartManager = publishingWeb.GetLimitedWebPartManager(publishingPage.Url, System.Web.UI.WebControls.WebParts.PersonalizationScope.Shared);

            // Matches by title only. If several parts share the title, the last one in the
            // collection wins; if none match, the part recorded by Load stays the target.
            foreach (Microsoft.SharePoint.WebPartPages.WebPart wp in webPartManager.WebParts)
            {
                if (wp.Title == _currentWebPart.Title )
                {
                    _currentWebPart = wp;
                }
            }                              

            // Update web part content
            switch (properties.WebPartType)
            {
                // The cast is unchecked, so the part found on the page must have the same type as
                // the source copy. Any other type name falls through and gets only the common
                // settings below.
                case "Microsoft.SharePoint.WebPartPages.ContentEditorWebPart":
                    // After the cast, _currentWebPart is reassigned to the same object, so the
                    // common settings below apply to the part whose content was just set.
                    Microsoft.SharePoint.WebPartPages.ContentEditorWebPart contentWebPart = (Microsoft.SharePoint.WebPartPages.ContentEditorWebPart)_currentWebPart;
                    contentWebPart.Content = properties.Content;
                    _currentWebPart = contentWebPart;
                    break;
                case "Microsoft.SharePoint.WebPartPages.ImageWebPart":
                    Microsoft.SharePoint.WebPartPages.ImageWebPart imageWebPart = (Microsoft.SharePoint.WebPartPages.ImageWebPart)_currentWebPart;
                    imageWebPart.ImageLink = properties.ImageLink;
                    _currentWebPart = imageWebPart;
                    break;
            }

            // Update common webpart properties
            Log.WriteElementUpgrading("Properties");
            
            // Each setting is assigned only when it differs from the target's current value.
            // DisplayTitle, EffectiveTitle, IsClosed, IsShared, IsStandalone, IsStatic, TabIndex
            // and TitleUrl are read by Load but not written here.
            if (_currentWebPart.AccessKey != properties.AccessKey) _currentWebPart.AccessKey = properties.AccessKey;
            if (_currentWebPart.AllowClose != properties.AllowClose) _currentWebPart.AllowClose = properties.AllowClose;
            if (_currentWebPart.AllowConnect != properties.AllowConnect) _currentWebPart.AllowConnect = properties.AllowConnect;
            if (_currentWebPart.AllowEdit != properties.AllowEdit) _currentWebPart.AllowEdit = properties.AllowEdit;
            if (_currentWebPart.AllowHide != properties.AllowHide) _currentWebPart.AllowHide = properties.AllowHide;
            if (_currentWebPart.AllowMinimize != properties.AllowMinimize) _currentWebPart.AllowMinimize = properties.AllowMinimize;
            if (_currentWebPart.AllowZoneChange != properties.AllowZoneChange) _currentWebPart.AllowZoneChange = properties.AllowZoneChange;
            if (_currentWebPart.AuthorizationFilter != properties.AuthorizationFilter) _currentWebPart.AuthorizationFilter = properties.AuthorizationFilter;
            if (_currentWebPart.BackImageUrl != properties.BackImageUrl) _currentWebPart.BackImageUrl = properties.BackImageUrl;
            // The int width is wrapped in a Unit, which is a pixel value, so 2 becomes 2px; the
            // comparison above relies on the implicit int-to-Unit conversion.
            if (_currentWebPart.BorderWidth != properties.BorderWidth) _currentWebPart.BorderWidth = new System.Web.UI.WebControls.Unit(properties.BorderWidth);
            if (_currentWebPart.CatalogIconImageUrl != properties.CatalogIconImageUrl) _currentWebPart.CatalogIconImageUrl = properties.CatalogIconImageUrl;
            if (_currentWebPart.ChromeState != properties.ChromeState) _currentWebPart.ChromeState = properties.ChromeState ;
            if (_currentWebPart.ChromeType != properties.ChromeType) _currentWebPart.ChromeType = properties.ChromeType;
            if (_currentWebPart.CssClass != properties.CssClass) _currentWebPart.CssClass = properties.CssClass;
            if (_currentWebPart.DefaultButton != properties.DefaultButton) _currentWebPart.DefaultButton = properties.DefaultButton;
            if (_currentWebPart.Description != properties.Description) _currentWebPart.Description = properties.Description;
            if (_currentWebPart.Enabled != properties.Enabled) _currentWebPart.Enabled = properties.Enabled;
            if (_currentWebPart.EnableTheming != properties.EnableTheming) _currentWebPart.EnableTheming = properties.EnableTheming;
            if (_currentWebPart.EnableViewState != properties.EnableViewState) _currentWebPart.EnableViewState = properties.EnableViewState;
            if (_currentWebPart.GroupingText != properties.GroupingText) _currentWebPart.GroupingText = properties.GroupingText;
            if (_currentWebPart.HelpUrl != properties.HelpUrl) _currentWebPart.HelpUrl = properties.HelpUrl;
            if (_currentWebPart.Hidden != properties.Hidden) _currentWebPart.Hidden = properties.Hidden;
            if (_currentWebPart.ImportErrorMessage != properties.ImportErrorMessage) _currentWebPart.ImportErrorMessage = properties.ImportErrorMessage;
            // Once renamed, the part carries the source title. Because _currentWebPart now points
            // at this part, that new title is what a later Update on this object searches for.
            if (_currentWebPart.Title != properties.Title) _currentWebPart.Title = properties.Title;
            if (_currentWebPart.TitleIconImageUrl != properties.TitleIconImageUrl) _currentWebPart.TitleIconImageUrl = properties.TitleIconImageUrl;
            if (_currentWebPart.ToolTip != properties.ToolTip) _currentWebPart.ToolTip = properties.ToolTip;
            if (_currentWebPart.UseDefaultStyles != properties.UseDefaultStyles) _currentWebPart.UseDefaultStyles = properties.UseDefaultStyles;
            if (_currentWebPart.Visible != properties.Visible) _currentWebPart.Visible = properties.Visible;
            
            
            Log.WriteElementUpgraded("Properties");

            // Save changes
            try
            {
                // Any exception from saving is logged with the source title and swallowed, so the
                // disposal below still runs.
                webPartManager.SaveChanges(_currentWebPart);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "WebPart cannot be persisted", String.Format("title = {0}", properties.Title));
            }
            // The web reached through the manager is disposed before the manager itself.
            webPartManager.Web.Dispose();
            webPartManager.Dispose();
            
            Log.WriteElementUpgraded("Content");
        }
       
        public void Load(Microsoft.SharePoint.WebPartPages.WebPart webPart)
        {
            // Recorded so UpdateContent has a title to search for and a target if no title
            // matches.
            _currentWebPart = webPart;
            LoadProperties(webPart);
        }

       private void LoadProperties(Microsoft.SharePoint.WebPartPages.WebPart webPart)
        {
            // GetType().ToString() gives the full runtime type name, so only exact ImageWebPart
            // instances are read here, not subclasses.
            if (webPart.GetType().ToString() == "Microsoft.SharePoint.WebPartPages.ImageWebPart") ImageLink = ((Microsoft.SharePoint.WebPartPages.ImageWebPart)webPart).ImageLink;
            AccessKey = webPart.AccessKey;
            AllowClose = webPart.AllowClose;
            AllowConnect = webPart.AllowConnect;
            AllowEdit = webPart.AllowEdit;
            AllowHide = webPart.AllowHide;
            AllowMinimize = webPart.AllowMinimize;
            AllowZoneChange = webPart.AllowZoneChange;
            AuthorizationFilter = webPart.AuthorizationFilter;
            BackImageUrl = webPart.BackImageUrl;
            CatalogIconImageUrl = webPart.CatalogIconImageUrl;
            ChromeState = webPart.ChromeState;
            ChromeType = webPart.ChromeType;
            // Same exact-type check as for ImageLink, applied to content editor parts.
            if (webPart.GetType().ToString() == "Microsoft.SharePoint.WebPartPages.ContentEditorWebPart") Content = ((Microsoft.SharePoint.WebPartPages.ContentEditorWebPart)webPart).Content;
            CssClass = webPart.CssClass;
            DefaultButton = webPart.DefaultButton;
            Description = webPart.Description;
            DisplayTitle = webPart.DisplayTitle;          
            EffectiveTitle = webPart.EffectiveTitle;
            Enabled = webPart.Enabled;
            EnableTheming = webPart.EnableTheming;
            EnableViewState = webPart.EnableViewState;           
            GroupingText = webPart.GroupingText;            
            HelpUrl = webPart.HelpUrl;
            Hidden = webPart.Hidden;          
            ImportErrorMessage = webPart.ImportErrorMessage;           
            IsClosed = webPart.IsClosed;
            IsShared = webPart.IsShared;
            IsStandalone = webPart.IsStandalone;
            IsStatic = webPart.IsStatic;
            TabIndex = webPart.TabIndex;
            Title = webPart.Title;
            TitleIconImageUrl = webPart.TitleIconImageUrl;
            TitleUrl = webPart.TitleUrl;
            ToolTip = webPart.ToolTip;
            UseDefaultStyles = webPart.UseDefaultStyles;
            Visible = webPart.Visible;
            // For example "Microsoft.SharePoint.WebPartPages.ContentEditorWebPart", the string the
            // switch in UpdateContent expects.
            WebPartType = webPart.GetType().ToString();
            // Adds the assembly name, version, culture and public key token to the type name.
            WebPartTypeFullName = webPart.GetType().AssemblyQualifiedName;
        }
    }
}

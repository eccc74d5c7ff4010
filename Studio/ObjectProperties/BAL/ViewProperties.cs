/*
 * Holds a copy of an SPView's settings and field list, and writes another such copy back onto the
 * view it was loaded from. Load records the view, copies its scalar settings and appends its field
 * names. Update then assigns the source copy's settings to that view and replaces its field list,
 * saving the view after each step. Each step has its own try/catch that logs the exception, so a
 * failure in the settings step still lets the field step run. Load must precede Update because
 * both steps act on the stored view.
 */
using Microsoft.SharePoint;
using System.Collections.Specialized;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class ViewProperties
    {
        // Public variables
        public string Aggregations = string.Empty;
        public string AggregationsStatus = string.Empty;
        public SPContentTypeId ContentTypeId = SPContentTypeId.Empty;
        public bool DefaultView = false;
        public bool DefaultViewForContentType = false;
        public string Formats = string.Empty;
        public string GroupByFooter = string.Empty;
        public string GroupByHeader = string.Empty;
        public bool Hidden = false;
        public System.Guid ID = System.Guid.Empty;
        public string ImageUrl = string.Empty;
        public bool IncludeRootFolder = false;
        public bool MobileDefaultView = false;
        public bool MobileView = false;
        public bool Paged = false;
        /// <summary>
        /// Unlike the other text settings, Query starts as null rather than empty until a view is
        /// loaded.
        /// </summary>
        public string Query = null;
        public bool RequiresClientIntegration = false;
        /// <summary>
        /// A row limit of 0 is only the unloaded default; LoadProperties replaces it with the
        /// view's value.
        /// </summary>
        public uint RowLimit = 0;
        public string RowLimitExceeded = string.Empty;
        public SPViewScope Scope = SPViewScope.Default;
        public string Title = string.Empty;
        public string Toolbar = string.Empty;
        public string ToolbarTemplateName = string.Empty;
        public string ToolbarType = string.Empty;
        public string Type = string.Empty;
        public string ViewBody = string.Empty;
        public string ViewData = string.Empty;
        public string ViewEmpty = string.Empty;
        public string ViewFooter = string.Empty;
        public string ViewHeader = string.Empty;


        /// <summary>
        /// Field names in the view's order; Update reproduces this exact order on the target view.
        /// </summary>
        public StringCollection ViewFields = new StringCollection();
        public string Url = string.Empty;

        // Private variables
        private SPView _currentView = null;

          // Constructors
        public ViewProperties() { }

        public ViewProperties(SPView view)
        {
            Load(view);
        }

        public void Load(SPView view)
        {
            // Stored first so Update later acts on this view rather than on one passed in.
            _currentView = view;
            LoadProperties(view);
            // ViewFields is not cleared, so loading twice appends the field names a second time.
            LoadChildElements(view);
        }
        
        public void LoadProperties(SPView view)
        {
            Aggregations = view.Aggregations;
            AggregationsStatus = view.AggregationsStatus;      
            ContentTypeId = view.ContentTypeId;
            DefaultView = view.DefaultView;
            DefaultViewForContentType = view.DefaultViewForContentType;           
            Formats = view.Formats;          
            GroupByFooter = view.GroupByFooter;          
            GroupByHeader = view.GroupByHeader;
            Hidden = view.Hidden;
            ID = view.ID;
            ImageUrl = view.ImageUrl;
            IncludeRootFolder = view.IncludeRootFolder;
            MobileDefaultView = view.MobileDefaultView;
            MobileView = view.MobileView;
            Paged = view.Paged;
            Query = view.Query;
            RequiresClientIntegration = view.RequiresClientIntegration;
            RowLimit = view.RowLimit;
            RowLimitExceeded = view.RowLimitExceeded;
            Scope = view.Scope;
            Title = view.Title;         
            Toolbar = view.Toolbar;           
            ToolbarTemplateName =  view.ToolbarTemplateName;         
            ToolbarType = view.ToolbarType;        
            Type = view.Type;
            ViewBody = view.ViewBody;
            ViewData = view.ViewData;
            ViewEmpty = view.ViewEmpty;
            ViewFooter = view.ViewFooter;
            ViewHeader = view.ViewHeader;   
            Url = view.Url;            
        }
       
        private void LoadChildElements(SPView view)
        {
            LoadViewFields(view);
        }

        private void LoadViewFields(SPView view)
        {
            foreach (string viewField in view.ViewFields)
            {
                ViewFields.Add(viewField);
            }
        }

        // Upgrade operations
        public void Update(ViewProperties properties)
        {

            // The source title is logged because the target view's own title may be about to
            // change.
            Log.WriteElementUpgrading(string.Format("View (title = {0})", properties.Title));

            // Update View properties
            UpdateProperties(properties);
            // Settings are saved before fields, and each step calls Update on the view separately.
            // A view can therefore end up with new settings and old fields if the field step
            // fails.
            UpdateViewFields(properties);

            Log.WriteElementUpgraded("View");
        }

        private void UpdateViewFields(ViewProperties properties)
        {
            Log.WriteElementUpgrading(string.Format("View Fields (count = {0})", properties.ViewFields.Count));

            // Add fields
            try
            {
                // Clearing then re-adding makes the result match the source list in content and
                // order. A view with [Modified, Author] and a source of [Title, Modified] ends
                // with [Title, Modified]. If an Add throws partway, the remaining fields and the
                // save are skipped and the exception is logged.
                _currentView.ViewFields.DeleteAll();
                foreach (string viewField in properties.ViewFields)
                {
                     _currentView.ViewFields.Add(viewField);                    
                }
                // Persists the rebuilt field list; nothing from this step reaches the stored view
                // until this call.
                _currentView.Update();

            }
            catch (System.Exception ex)
            {
                Log.WriteException(ex, "Field cannot be added", string.Empty);
            }

            Log.WriteElementUpgraded("View Fields");
        }

        private void UpdateProperties(ViewProperties properties)
        {
            Log.WriteElementUpgrading("Properties");

            try
            {
                // Each setting is assigned only when it differs from the current value; strings
                // are compared by value, so equal text leaves the property untouched.
                if (_currentView.Aggregations != properties.Aggregations) _currentView.Aggregations = properties.Aggregations;
                if (_currentView.AggregationsStatus != properties.AggregationsStatus) _currentView.AggregationsStatus = properties.AggregationsStatus;
                // SPContentTypeId defines its own equality operators, so the same ID held in a
                // different instance counts as equal.
                if (_currentView.ContentTypeId != properties.ContentTypeId) _currentView.ContentTypeId = properties.ContentTypeId;
                if (_currentView.DefaultView != properties.DefaultView) _currentView.DefaultView = properties.DefaultView;
                if (_currentView.DefaultViewForContentType != properties.DefaultViewForContentType) _currentView.DefaultViewForContentType = properties.DefaultViewForContentType;
                if (_currentView.Formats != properties.Formats) _currentView.Formats = properties.Formats;
                if (_currentView.GroupByFooter != properties.GroupByFooter) _currentView.GroupByFooter = properties.GroupByFooter;
                if (_currentView.GroupByHeader != properties.GroupByHeader) _currentView.GroupByHeader = properties.GroupByHeader;
                if (_currentView.Hidden != properties.Hidden) _currentView.Hidden = properties.Hidden;
                if (_currentView.IncludeRootFolder != properties.IncludeRootFolder) _currentView.IncludeRootFolder = properties.IncludeRootFolder;
                if (_currentView.MobileDefaultView != properties.MobileDefaultView) _currentView.MobileDefaultView = properties.MobileDefaultView;
                if (_currentView.MobileView != properties.MobileView) _currentView.MobileView = properties.MobileView;
                if (_currentView.Paged != properties.Paged) _currentView.Paged = properties.Paged;
                if (_currentView.Query != properties.Query) _currentView.Query = properties.Query;
                if (_currentView.RowLimit != properties.RowLimit) _currentView.RowLimit = properties.RowLimit;
                if (_currentView.RowLimitExceeded != properties.RowLimitExceeded) _currentView.RowLimitExceeded = properties.RowLimitExceeded;
                if (_currentView.Scope != properties.Scope) _currentView.Scope = properties.Scope;
                if (_currentView.Title != properties.Title) _currentView.Title = properties.Title;
                if (_currentView.Toolbar != properties.Toolbar) _currentView.Toolbar = properties.Toolbar;
                if (_currentView.ViewBody != properties.ViewBody) _currentView.ViewBody = properties.ViewBody;
                if (_currentView.ViewData != properties.ViewData) _currentView.ViewData = properties.ViewData;
                if (_currentView.ViewEmpty != properties.ViewEmpty) _currentView.ViewEmpty = properties.ViewEmpty;
                if (_currentView.ViewFooter != properties.ViewFooter) _currentView.ViewFooter = properties.ViewFooter;
                // ID, ImageUrl, RequiresClientIntegration, ToolbarTemplateName, ToolbarType, Type
                // and Url are loaded but not written back, so they keep the target view's values.
                if (_currentView.ViewHeader != properties.ViewHeader) _currentView.ViewHeader = properties.ViewHeader;

                // One Update call commits every assignment above. If any setter throws, later
                // assignments and this save are skipped and the exception is logged.
                _currentView.Update();
            }
            catch (System.Exception ex)
            {
                Log.WriteException(ex, "Cannot upgrade view fields", string.Empty);
            }

            Log.WriteElementUpgraded("Properties");
         
        }

    }

    
}

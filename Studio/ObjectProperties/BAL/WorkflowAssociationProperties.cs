/*
 * Takes a snapshot of a workflow association's settings in public fields. Load keeps the
 * association, and LoadProperties then copies every field across in one pass; the constructor that
 * takes an association does the same. The empty constructor leaves each field at its initializer:
 * false, zero, an empty string, an empty Guid or an empty content type ID.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class WorkflowAssociationProperties
    {
        /// <summary>
        /// The manual-start and auto-start flags are independent booleans copied as they stand; no
        /// combination of them is checked here.
        /// </summary>
        public bool AllowAsyncManualStart = false;
        public bool AllowManual = false;
        public string AssociationData = string.Empty;
        public int Author = 0;
        /// <summary>
        /// Copied as the association's number of days; zero until loaded.
        /// </summary>
        public int AutoCleanupDays = 0;
        public bool AutoStartChange = false;
        public bool AutoStartCreate = false;
        public bool CompressInstanceData = false;
        public string Description = string.Empty;
        public bool Enabled = false;
        public bool GloballyEnabled = false;
        public Guid HistoryListId = Guid.Empty;
        public string HistoryListTitle = string.Empty;
        public Guid Id = Guid.Empty;
        public string InstantiationUrl = string.Empty;
        public string InternalName = string.Empty;
        public bool IsDeclarative = false;
        public bool LockItem = false;
        public bool MarkedForDelete = false;
        public string ModificationUrl = string.Empty;
        public string Name = string.Empty;
        /// <summary>
        /// No permissions until the association is loaded.
        /// </summary>
        public SPBasePermissions PermissionsManual = SPBasePermissions.EmptyMask;
        public bool SiteOverQuota = false;
        public bool StatusColumn = false;
        public string StatusUrl = string.Empty;
        public SPContentTypeId TaskListContentTypeId = SPContentTypeId.Empty;
        public Guid TaskListId = Guid.Empty;
        public string TaskListTitle = string.Empty;



        #region IPropertySheet Members
        /// <summary>
        /// Set only by Load; calling LoadProperties on its own changes the fields but not this
        /// reference.
        /// </summary>
        private SPWorkflowAssociation _currentWorkflowAssocation = null;

        /// <summary>
        /// Leaves every field at its initializer, so a caller can fill the fields or call Load
        /// later.
        /// </summary>
        public WorkflowAssociationProperties()
        {
        }

        public WorkflowAssociationProperties(SPWorkflowAssociation workflowAssociation)
        {
            Load(workflowAssociation);
        }

        public void Load(SPWorkflowAssociation workflowAssociation)
        {
            // The reference is stored before copying, so it stays set even if a property read
            // throws partway and leaves the fields half filled.
            _currentWorkflowAssocation = workflowAssociation;
            LoadProperties(workflowAssociation);
        }

        public void LoadProperties(SPWorkflowAssociation workflowAssociation)
        {
            // A null association throws on this first read, before any field is changed.
            AllowAsyncManualStart = workflowAssociation.AllowAsyncManualStart;
            AllowManual = workflowAssociation.AllowManual;
            AssociationData = workflowAssociation.AssociationData;
            // Author is copied as the association's int value, not as a user object.
            Author = workflowAssociation.Author;
            AutoCleanupDays = workflowAssociation.AutoCleanupDays;
            AutoStartChange = workflowAssociation.AutoStartChange;
            AutoStartCreate = workflowAssociation.AutoStartCreate;

            CompressInstanceData = workflowAssociation.CompressInstanceData;
            Description = workflowAssociation.Description;
            Enabled = workflowAssociation.Enabled;
            GloballyEnabled = workflowAssociation.GloballyEnabled;
            HistoryListId = workflowAssociation.HistoryListId;
            HistoryListTitle = workflowAssociation.HistoryListTitle;
            Id = workflowAssociation.Id;
            InstantiationUrl = workflowAssociation.InstantiationUrl;
            InternalName = workflowAssociation.InternalName;
            IsDeclarative = workflowAssociation.IsDeclarative;
            LockItem = workflowAssociation.LockItem;
            MarkedForDelete = workflowAssociation.MarkedForDelete;
            ModificationUrl = workflowAssociation.ModificationUrl;

            Name = workflowAssociation.Name;
            // The whole mask is copied as one value, so every flag set on the association is
            // carried over.
            PermissionsManual = workflowAssociation.PermissionsManual;
            SiteOverQuota = workflowAssociation.SiteOverQuota;
            StatusColumn = workflowAssociation.StatusColumn;
            StatusUrl = workflowAssociation.StatusUrl;
            TaskListContentTypeId = workflowAssociation.TaskListContentTypeId;
            TaskListId = workflowAssociation.TaskListId;
            TaskListTitle = workflowAssociation.TaskListTitle;
        }

        public void Update(ContentTypeProperties properties)
        {
        }

        private void UpdateProperties(ContentTypeProperties properties)
        {
        }
        #endregion IPropertySheet Members
    }
}

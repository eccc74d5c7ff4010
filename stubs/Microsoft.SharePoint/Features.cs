// Stand-in for the server object model: event receivers, features, workflow associations (read as the
// farm file declares them) and the farm's web applications for the farm browser.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPEventReceiverDefinition
    {
        internal SPEventReceiverDefinition(SPEventHostType hostType, SPEventReceiverType type, string assembly, string className)
        {
            HostType = hostType;
            Type = type;
            Assembly = assembly;
            Class = className;
            Id = Guid.NewGuid();
            Data = Filter = Name = string.Empty;
        }

        public string Assembly { get; private set; }
        public string Class { get; private set; }
        public Guid ContextEventType { get; internal set; }
        public string Data { get; internal set; }
        public string Filter { get; internal set; }
        public SPEventHostType HostType { get; private set; }
        public Guid Id { get; internal set; }
        public string Name { get; internal set; }
        public int SequenceNumber { get; internal set; }
        public SPEventReceiverType Type { get; private set; }
    }

    public class SPEventReceiverDefinitionCollection : IEnumerable
    {
        internal List<SPEventReceiverDefinition> Items = new List<SPEventReceiverDefinition>();
        private readonly SPEventHostType _hostType;

        internal SPEventReceiverDefinitionCollection(SPEventHostType hostType) { _hostType = hostType; }

        public SPEventReceiverDefinition this[int index] { get { return Items[index]; } }

        public int Count { get { return Items.Count; } }

        public void Add(SPEventReceiverType receiverType, string assembly, string className)
        {
            Items.Add(new SPEventReceiverDefinition(_hostType, receiverType, assembly, className) { SequenceNumber = 10000 });
        }

        public bool EventReceiverDefinitionExist(Guid eventReceiverId) { return Items.Any(r => r.Id == eventReceiverId); }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public enum SPEventHostType
    {
        Site,
        Web,
        List,
        ContentType,
    }

    /// <summary>Only the kinds that the sample farm uses are named, with InvalidReceiver.</summary>
    public enum SPEventReceiverType
    {
        InvalidReceiver = -1,
        ItemAdding = 1,
        ItemUpdating = 2,
        ItemAdded = 10001,
        ItemUpdated = 10002,
    }

    public class SPFeature
    {
        internal SPFeature(Administration.SPFeatureDefinition definition) { Definition = definition; }

        public Administration.SPFeatureDefinition Definition { get; private set; }
    }

    public class SPFeatureCollection : IEnumerable
    {
        internal List<SPFeature> Items = new List<SPFeature>();

        public int Count { get { return Items.Count; } }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public enum SPFeatureScope
    {
        Farm,
        WebApplication,
        Site,
        Web,
    }
}

namespace Microsoft.SharePoint.Administration
{
    public class SPFeatureDefinition
    {
        internal SPFeatureDefinition()
        {
            DefaultResourceFile = DisplayName = Name = ReceiverAssembly = ReceiverClass = TypeName = string.Empty;
            Version = new Version(1, 0, 0, 0);
        }

        public bool ActivateOnDefault { get; internal set; }
        public bool AlwaysForceInstall { get; internal set; }
        public bool AutoActivateInCentralAdmin { get; internal set; }
        public string DefaultResourceFile { get; internal set; }
        public string DisplayName { get; internal set; }
        public bool Hidden { get; internal set; }
        public Guid Id { get; internal set; }
        public string Name { get; internal set; }
        public string ReceiverAssembly { get; internal set; }
        public string ReceiverClass { get; internal set; }
        public Microsoft.SharePoint.SPFeatureScope Scope { get; internal set; }
        public Guid SolutionId { get; internal set; }
        public SPObjectStatus Status { get; internal set; }
        public string TypeName { get; internal set; }
        public Version Version { get; internal set; }
    }

    /// <summary>
    /// This stub has only Online and Disabled. The SharePoint enum also names Offline,
    /// Unprovisioning, Provisioning and Upgrading.
    /// </summary>
    public enum SPObjectStatus
    {
        Online = 0,
        Disabled = 1,
    }

    /// <summary>The farm's content service: its web applications, one for each host of the farm file's site collections.</summary>
    public class SPWebService
    {
        public static SPWebService ContentService { get { return new SPWebService(); } }

        public IEnumerable<SPWebApplication> WebApplications
        {
            get { return Farm.Sites().GroupBy(s => new Uri(s.Url).GetLeftPart(UriPartial.Authority)).Select(g => new SPWebApplication(g)); }
        }
    }

    public class SPWebApplication
    {
        internal SPWebApplication(IEnumerable<SPSite> sites) { Sites = sites.ToList(); }

        public IEnumerable<SPSite> Sites { get; private set; }
    }
}

namespace Microsoft.SharePoint.Workflow
{
    public class SPWorkflowAssociation
    {
        internal SPWorkflowAssociation(string name)
        {
            Name = name;
            Id = Guid.NewGuid();
            AssociationData = Description = HistoryListTitle = InstantiationUrl = InternalName = ModificationUrl = StatusUrl = TaskListTitle = string.Empty;
        }

        public bool AllowAsyncManualStart { get; internal set; }
        public bool AllowManual { get; internal set; }
        public string AssociationData { get; internal set; }
        public int Author { get; internal set; }
        public int AutoCleanupDays { get; internal set; }
        public bool AutoStartChange { get; internal set; }
        public bool AutoStartCreate { get; internal set; }
        public bool CompressInstanceData { get; internal set; }
        public string Description { get; internal set; }
        public bool Enabled { get; internal set; }
        public bool GloballyEnabled { get; internal set; }
        public Guid HistoryListId { get; internal set; }
        public string HistoryListTitle { get; internal set; }
        public Guid Id { get; private set; }
        public string InstantiationUrl { get; internal set; }
        public string InternalName { get; internal set; }
        public bool IsDeclarative { get; internal set; }
        public bool LockItem { get; internal set; }
        public bool MarkedForDelete { get; internal set; }
        public string ModificationUrl { get; internal set; }
        public string Name { get; private set; }
        public Microsoft.SharePoint.SPBasePermissions PermissionsManual { get; internal set; }
        public bool SiteOverQuota { get; internal set; }
        public bool StatusColumn { get; internal set; }
        public string StatusUrl { get; internal set; }
        public Microsoft.SharePoint.SPContentTypeId TaskListContentTypeId { get; internal set; }
        public Guid TaskListId { get; internal set; }
        public string TaskListTitle { get; internal set; }
    }

    public class SPWorkflowAssociationCollection : IEnumerable
    {
        internal List<SPWorkflowAssociation> Items = new List<SPWorkflowAssociation>();

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }
}

namespace Microsoft.SharePoint.Utilities { internal static class NamespacePlaceholder { } }
namespace Microsoft.SharePoint.WebControls { internal static class NamespacePlaceholder { } }
namespace Microsoft.SharePoint.WebPartPages.Communication { internal static class NamespacePlaceholder { } }

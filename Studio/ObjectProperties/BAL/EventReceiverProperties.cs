/*
 * Holds a detached copy of an event receiver definition's settings in public fields. Both
 * constructors reach Load, which keeps the source definition and then calls LoadProperties to copy
 * each value across. LoadProperties can also be called on its own to refresh the fields without
 * changing the kept reference. Until a load runs, every field holds its initializer.
 */
using System;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public class EventReceiverProperties
    {
        public string Assembly = string.Empty;
        public string Class = string.Empty;
        public Guid ContextEventType = Guid.Empty;
        public string Data = string.Empty;
        public string Filter = string.Empty;
        /// <summary>
        /// Holds -1 cast to the enum until a definition is loaded, in the same way that Type starts
        /// as InvalidReceiver.
        /// </summary>
        public Microsoft.SharePoint.SPEventHostType HostType = (Microsoft.SharePoint.SPEventHostType)(-1);
        public Guid Id = Guid.Empty;
        public string Name = string.Empty;
        public int SequenceNumber = 0;
        public Microsoft.SharePoint.SPEventReceiverType Type = Microsoft.SharePoint.SPEventReceiverType.InvalidReceiver;


        #region IPropertySheet Members
        private Microsoft.SharePoint.SPEventReceiverDefinition _currentEventHandlerDefinition = null;

        /// <summary>
        /// Leaves every field at its initializer, so a caller can fill the fields or call Load
        /// later.
        /// </summary>
        public EventReceiverProperties()
        {
        }

        public EventReceiverProperties(Microsoft.SharePoint.SPEventReceiverDefinition eventReceiver)
        {
            Load(eventReceiver);
        }

        public void Load(Microsoft.SharePoint.SPEventReceiverDefinition eventReceiver)
        {
            // The reference is stored before the copy, so it stays kept even when reading a
            // property throws partway.
            _currentEventHandlerDefinition = eventReceiver;
            LoadProperties(eventReceiver);
        }

        /// <summary>
        /// A null argument throws on the first property read.
        /// </summary>
        public void LoadProperties(Microsoft.SharePoint.SPEventReceiverDefinition eventReceiver)
        {
            Assembly = eventReceiver.Assembly;
            Class = eventReceiver.Class;
            ContextEventType = eventReceiver.ContextEventType;
            Data = eventReceiver.Data;
            Filter = eventReceiver.Filter;
            HostType = eventReceiver.HostType;
            Id = eventReceiver.Id;

            Name = eventReceiver.Name;
            SequenceNumber = eventReceiver.SequenceNumber;
            Type = eventReceiver.Type;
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

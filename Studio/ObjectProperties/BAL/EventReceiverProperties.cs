using System;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    /// <summary>
    /// A copy of an event receiver definition's settings. Update and UpdateProperties have empty
    /// bodies, so nothing is written back.
    /// </summary>
    public class EventReceiverProperties
    {
        public string Assembly = string.Empty;
        public string Class = string.Empty;
        public Guid ContextEventType = Guid.Empty;
        public string Data = string.Empty;
        public string Filter = string.Empty;
        /// <summary>
        /// -1 casts to no named host type and marks an instance that has not been loaded, as
        /// InvalidReceiver does for Type.
        /// </summary>
        public Microsoft.SharePoint.SPEventHostType HostType = (Microsoft.SharePoint.SPEventHostType)(-1);
        public Guid Id = Guid.Empty;
        public string Name = string.Empty;
        public int SequenceNumber = 0;
        public Microsoft.SharePoint.SPEventReceiverType Type = Microsoft.SharePoint.SPEventReceiverType.InvalidReceiver;


        #region IPropertySheet Members
        private Microsoft.SharePoint.SPEventReceiverDefinition _currentEventHandlerDefinition = null;

        public EventReceiverProperties()
        {
        }

        public EventReceiverProperties(Microsoft.SharePoint.SPEventReceiverDefinition eventReceiver)
        {
            Load(eventReceiver);
        }

        public void Load(Microsoft.SharePoint.SPEventReceiverDefinition eventReceiver)
        {
            _currentEventHandlerDefinition = eventReceiver;
            LoadProperties(eventReceiver);
        }

        /// <summary>
        /// The parameter is an event receiver definition despite its name. A null argument throws
        /// on the first property read.
        /// </summary>
        public void LoadProperties(Microsoft.SharePoint.SPEventReceiverDefinition contentType)
        {
            Assembly = contentType.Assembly;
            Class = contentType.Class;
            ContextEventType = contentType.ContextEventType;
            Data = contentType.Data;
            Filter = contentType.Filter;
            HostType = contentType.HostType;
            Id = contentType.Id;

            Name = contentType.Name;
            SequenceNumber = contentType.SequenceNumber;
            Type = contentType.Type;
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

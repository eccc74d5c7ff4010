/*
 * Holds one shared instance that passes status strings from callers of DoExecutionStatusChange to
 * the handlers subscribed to ExecutionStatusChanged, and locks around subscribing and
 * unsubscribing.
 */
namespace RENLAVO.SharePoint.RADStudio.UI.Common.Coordination
{
    public class EventObserver
    {
       
        public static readonly EventObserver Instance = new EventObserver();

        public delegate void ExecutionStatusChangedEventHandler(object sender, string e);

        /// <summary>
        /// The add and remove accessors both update this delegate, which stays null while nothing
        /// is subscribed.
        /// </summary>
        private event ExecutionStatusChangedEventHandler _executionStatusChanged;
        public event ExecutionStatusChangedEventHandler ExecutionStatusChanged
        {
            add
            {
                // Combining delegates replaces the field, so the lock keeps concurrent subscribe
                // and unsubscribe calls from losing each other's changes.
                lock (this)
                {
                    _executionStatusChanged += value;
                }
            }

            remove
            {
                lock (this)
                {
                    _executionStatusChanged -= value;
                }
            }
        }

        public void DoExecutionStatusChange(string newStatus)
        {
            // Read once, so a handler removed on another thread meanwhile cannot leave it null.
            ExecutionStatusChangedEventHandler executionStatusChanged = _executionStatusChanged;
            // With no subscribers the status is dropped without notice.
            if (executionStatusChanged != null)
                executionStatusChanged(this, newStatus);
        }

    }
}

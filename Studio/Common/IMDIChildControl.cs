/*
 * Contract for child windows that close, persist, reload saved state and raise events.
 */
namespace RENLAVO.SharePoint.RADStudio.Common
{
    public interface IMDIChildControl
    {
        void Close();
        void Persist();
        void ReloadFromPersistedData();
        void RaiseEvents();
    }
}

/*
 * Lists three kinds of log entry: title, error and information.
 */
using Microsoft.SharePoint;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
    public enum LogType
    {
        Title,
        Error,
        Information
    }
}

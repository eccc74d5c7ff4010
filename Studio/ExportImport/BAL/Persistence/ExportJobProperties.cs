using RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL;

namespace RENLAVO.SharePoint.RADStudio.ExportImport.BAL.Persistence
{
	/// <summary>
	/// What an export job writes and an import reads back: the exported site structure.
	/// </summary>
	public class ExportJobProperties
	{
		public WebProperties WebProperties = null;
	}
}

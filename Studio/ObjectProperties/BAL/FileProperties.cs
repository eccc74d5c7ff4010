/*
 * Copies an SPFile's character set name and title into public fields after keeping the file in
 * _currentFile. Building through the SPFile constructor runs Load; the parameterless constructor
 * leaves every field empty.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Publishing.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Navigation;

namespace RENLAVO.SharePoint.RADStudio.ObjectProperties.BAL
{
  public class FileProperties
  {
    public string Author = string.Empty;
    public string CharSetName = string.Empty;

    public string Title = string.Empty;

    /// <summary>
    /// Set only by Load.
    /// </summary>
    private SPFile _currentFile = null;

    public FileProperties() { }

    public FileProperties(SPFile file)
    {
      Load(file);
    }

    public void Load(SPFile file)
    {
      _currentFile = file;

      LoadProperties(file);
    }

    public void LoadProperties(SPFile file)
    {
      CharSetName = file.CharSetName;
      Title = file.Title;
    }

    public void LoadChildElements()
    {
      // Note: nothing exists for now
    }

    public void Update(ContentTypeProperties properties)
    {
    }

    private void UpdateProperties(ContentTypeProperties properties)
    {
      // Note: nothing exists for now
    }
  }
}

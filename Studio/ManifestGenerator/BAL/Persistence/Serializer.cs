/*
 * Declares two classes with empty parameterless constructors and no fields or state.
 */
namespace RENLAVO.SharePoint.RADStudio.ManifestGenerator.BAL.Persistence
{
    public class SolutionProperties
    {
        public SolutionProperties()
        {

        }
    }

    public class Serializer
    {
        public Serializer()
        {

        }
    }
}

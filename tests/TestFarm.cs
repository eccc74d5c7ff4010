using System;
using System.IO;
using Xunit;

// The farm is process-wide state (FARM_FILE) and the screens share EventObserver, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Studio.Tests
{
    /// <summary>
    /// Gives the server stand-in a fresh farm: a new copy of the sample farm, or the given XML, under
    /// a new file name, which the stand-in reads on its next use.
    /// </summary>
    internal static class TestFarm
    {
        public static string Load(string farmXml = null)
        {
            string file = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N") + ".xml");
            if (farmXml == null)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm.xml"), file);
            else
                File.WriteAllText(file, farmXml);
            Environment.SetEnvironmentVariable("FARM_FILE", file);
            return file;
        }
    }
}

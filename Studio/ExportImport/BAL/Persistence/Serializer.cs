using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RENLAVO.SharePoint.RADStudio.ExportImport.BAL.Persistence
{
	public class Serializer
	{
		ExportJobProperties _jobProperties;
		string _filePath;

		//***********************************
		public ExportJobProperties JobProperties
		{
			get { return _jobProperties; }
			set { _jobProperties = value; }
		}
		//***********************************
		public string FilePath
		{
			get { return _filePath; }
			set { _filePath = value; }
		}
		//***********************************
		public void Export()
		{
			if (FilePath == string.Empty) throw new Exception("Serializer.Export: FilePath must be set.");
			if (JobProperties == null) throw new Exception("Serializer.Export: Mapping must be set.");

			// Overwrites any existing file at FilePath rather than appending to it. The file is
			// closed even when serializing fails.
			using (StreamWriter writer = new StreamWriter(FilePath))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ExportJobProperties));

				serializer.Serialize(writer, JobProperties);
			}
		}
		//***********************************
		public void Import()
		{
			if (FilePath == string.Empty) throw new Exception("Serializer.Export: FilePath must be set.");

			using (StreamReader reader = new StreamReader(FilePath))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ExportJobProperties));

				XmlReaderSettings settings = new XmlReaderSettings();
				// A file containing a DOCTYPE is rejected rather than parsed, and with no resolver
				// nothing outside the file is fetched while reading.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				using (XmlReader xmlReader = XmlReader.Create(reader.BaseStream, settings))
				{
					// Replaces whatever JobProperties held before; if deserializing throws, the old
					// value stays, and the file is closed all the same.
					JobProperties = (ExportJobProperties)serializer.Deserialize(xmlReader);
				}
			}
		}
	}
}

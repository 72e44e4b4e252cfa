/*
 * Writes and reads saved report data and user preferences as XML through XmlSerializer. Each
 * Serialize call creates or overwrites the named file. Each Deserialize call opens an existing
 * file and reads it through an XmlReader that refuses DTDs and resolves no external resources.
 * Unknown elements and attributes are reported to the console instead of stopping the read.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using JalviVio.BEL;

namespace JalviVio.ReportEngine.LegacyReportReader
{
	public class UiInfoSerializer
	{

		public UiInfoSerializer()
		{
		}
		
		public void Serialize(ReportData reportData, string filename)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ReportData));
			
			TextWriter writer = new StreamWriter(filename);

			serializer.Serialize(writer, reportData);
			writer.Close();
		}

		public void Serialize(UserPreferences userPreferences, string filename)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(UserPreferences));
			
			TextWriter writer = new StreamWriter(filename);

			serializer.Serialize(writer, userPreferences);
			writer.Close();
		}
		
		public ReportData Deserialize(string fileName)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ReportData));
			serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
			serializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);

			FileStream fileStream = null;

			try
			{
				// FileMode.Open requires the file to exist; a missing file raises
				// FileNotFoundException, which is passed on to the caller.
				fileStream = new FileStream(fileName, FileMode.Open);
				// The using block disposes the reader on return, and the finally block then closes
				// the underlying stream.
				using (XmlReader reader = XmlReader.Create(fileStream, CreateSafeReaderSettings()))
				{
					return (ReportData)serializer.Deserialize(reader);
				}

			}
			catch (FileNotFoundException ex)
			{
				throw ex;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		public UserPreferences DeserializeUserPreferences(string fileName)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(UserPreferences));
			serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
			serializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);

			FileStream fileStream = null;

			try
			{
				fileStream = new FileStream(fileName, FileMode.Open);
				using (XmlReader reader = XmlReader.Create(fileStream, CreateSafeReaderSettings()))
				{
					return (UserPreferences)serializer.Deserialize(reader);
				}

			}
			catch (FileNotFoundException ex)
			{
				throw ex;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		private static XmlReaderSettings CreateSafeReaderSettings()
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			// A document containing a DOCTYPE declaration makes reading throw an XmlException, and
			// with no resolver no external resources are fetched.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			return settings;
		}
		
		/// <summary>
		/// Logs an element or text node the serializer could not map; the read goes on without it.
		/// </summary>
		protected void serializer_UnknownNode(object sender, XmlNodeEventArgs e)
		{
			Console.WriteLine("Unknown Node:" +   e.Name + "\t" + e.Text);
		}

		protected void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
		{
			XmlAttribute attr = e.Attr;
			Console.WriteLine("Unknown attribute " + attr.Name + "='" + attr.Value + "'");
		}
	}
}

/*
 * Serializable record naming one report field and the table or view it belongs to by catalog,
 * schema and name. IsView tells which kind the parent is, and ReportFieldsInfo both fills and
 * reads these values.
 */
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using System.Xml.Serialization;

namespace JalviVio.ReportEngine.LegacyReportReader
{
	public class ReportFieldInfo
	{
		string _parentCatalog;
		string _parentSchema;
		string _parentName;
		string _name;

		/// <summary>
		/// False unless set, so an entry read without an IsView element is treated as a table
		/// field.
		/// </summary>
		bool _isView = false;
		

		public ReportFieldInfo()
		{
		}

		[XmlElement("IsView", typeof(bool))]
		public bool IsView
		{
			get { return _isView; }
			set { _isView = value; }
		}

		[XmlElement("ParentCatalog", typeof(string))]
		public string ParentCatalog
		{
			get{ return _parentCatalog; }
			set{ _parentCatalog = value; }
		}
		
		[XmlElement("ParentSchema", typeof(string))]
		public string ParentSchema
		{
			get{ return _parentSchema; }
			set{ _parentSchema = value; }
		}

		[XmlElement("ParentName", typeof(string))]
		public string ParentName
		{
			get{ return _parentName; }
			set{ _parentName = value; }
		}
		
		[XmlElement("Name", typeof(string))]
		public string Name
		{
			get{ return _name; }
			set{ _name = value; }
		}
	}
}

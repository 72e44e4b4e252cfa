/*
 * Serialises one DataTable into the XML that ADO's Recordset.Open reads from a file.
 * GetAdoRecordSet writes a schema section with one attribute definition per column, then a data
 * section with one element per row. AttributeName gives both sections the same per-column
 * attribute names, XmlType maps each column's .NET type to the schema's data type, and XmlValue
 * formats each cell to suit that type.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml;

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// Writes a DataSet table as an ADO persisted XML rowset, the file that Recordset.Open reads
	/// with adCmdFile.
	/// </summary>
	public class ConvertToRecordSet
	{
		/// <summary>
		/// These URIs are fixed by the persisted format and are bound below to the s, dt, rs and z
		/// prefixes.
		/// </summary>
		private const string SchemaNamespace = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
		private const string DataTypeNamespace = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
		private const string RowsetNamespace = "urn:schemas-microsoft-com:rowset";
		private const string RowNamespace = "#RowsetSchema";

		/// <summary>
		/// Writes table tableIndex of dataSet to xmlFilePath, replacing the file; the columns keep
		/// their names, types and order. The persisted format has no place for the rowset's name.
		/// </summary>
		public void GetAdoRecordSet(DataSet dataSet, int tableIndex, string name, string xmlFilePath)
		{
			// An index outside the table collection throws here, before the output file is
			// created.
			DataTable table = dataSet.Tables[tableIndex];
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;

			using (XmlWriter writer = XmlWriter.Create(xmlFilePath, settings))
			{
				writer.WriteStartElement("xml");
				writer.WriteAttributeString("xmlns", "s", null, SchemaNamespace);
				writer.WriteAttributeString("xmlns", "dt", null, DataTypeNamespace);
				writer.WriteAttributeString("xmlns", "rs", null, RowsetNamespace);
				writer.WriteAttributeString("xmlns", "z", null, RowNamespace);

				writer.WriteStartElement("s", "Schema", SchemaNamespace);
				writer.WriteAttributeString("id", "RowsetSchema");
				writer.WriteStartElement("s", "ElementType", SchemaNamespace);
				writer.WriteAttributeString("name", "row");
				writer.WriteAttributeString("content", "eltOnly");
				for (int i = 0; i < table.Columns.Count; i++)
				{
					string dbType;
					writer.WriteStartElement("s", "AttributeType", SchemaNamespace);
					// The XML attribute is c0, c1 and so on, because a column name may contain
					// characters an XML name cannot; the real name goes in rs:name, and rs:number
					// below is one-based.
					writer.WriteAttributeString("name", AttributeName(i));
					writer.WriteAttributeString("name", RowsetNamespace, table.Columns[i].ColumnName);
					writer.WriteAttributeString("number", RowsetNamespace, (i + 1).ToString(CultureInfo.InvariantCulture));
					writer.WriteAttributeString("nullable", RowsetNamespace, "true");
					writer.WriteStartElement("s", "datatype", SchemaNamespace);
					// Only decimal and DateTime columns also get an rs:dbtype.
					writer.WriteAttributeString("type", DataTypeNamespace, XmlType(table.Columns[i].DataType, out dbType));
					if (dbType != null)
					{
						writer.WriteAttributeString("dbtype", RowsetNamespace, dbType);
					}
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				writer.WriteStartElement("s", "extends", SchemaNamespace);
				writer.WriteAttributeString("type", "rs:rowbase");
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();

				// A null value is written by leaving its attribute out.
				writer.WriteStartElement("rs", "data", RowsetNamespace);
				foreach (DataRow row in table.Rows)
				{
					writer.WriteStartElement("z", "row", RowNamespace);
					for (int i = 0; i < table.Columns.Count; i++)
					{
						// A DBNull cell gets no attribute, which reads back as null because every
						// column was declared nullable.
						if (row[i] != DBNull.Value)
						{
							writer.WriteAttributeString(AttributeName(i), XmlValue(row[i]));
						}
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}

		private static string AttributeName(int column)
		{
			// Column 2 gives c2; the schema and every row call this, so their names always agree.
			return "c" + column.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Maps by TypeCode first. Guid and byte[] have TypeCode Object, so they are tested after
		/// the switch, and every other type, string included, is written as string. For example,
		/// Double gives float, and Decimal gives number with dbType numeric.
		/// </summary>
		private static string XmlType(Type type, out string dbType)
		{
			dbType = null;
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return "boolean";
				case TypeCode.SByte: return "i1";
				case TypeCode.Byte: return "ui1";
				case TypeCode.Int16: return "i2";
				case TypeCode.UInt16: return "ui2";
				case TypeCode.Int32: return "int";
				case TypeCode.UInt32: return "ui4";
				case TypeCode.Int64: return "i8";
				case TypeCode.UInt64: return "ui8";
				case TypeCode.Single: return "r4";
				case TypeCode.Double: return "float";
				case TypeCode.Decimal: dbType = "numeric"; return "number";
				case TypeCode.DateTime: dbType = "variantdate"; return "dateTime";
			}
			if (type == typeof(Guid))
			{
				return "uuid";
			}
			if (type == typeof(byte[]))
			{
				return "bin.hex";
			}
			return "string";
		}

		private static string XmlValue(object value)
		{
			// Dates are written to the second in invariant form, so fractional seconds are
			// dropped.
			if (value is DateTime)
			{
				return ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
			}
			if (value is byte[])
			{
				// Two lowercase hex digits per byte: the bytes 0x0A and 0xFF give 0aff, which
				// matches bin.hex.
				StringBuilder hex = new StringBuilder();
				foreach (byte b in (byte[])value)
				{
					hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
				}
				return hex.ToString();
			}
			if (value is Guid)
			{
				return ((Guid)value).ToString("B").ToUpperInvariant();
			}
			if (value is double)
			{
				// R keeps enough digits for the value to read back unchanged.
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			}
			if (value is float)
			{
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);
			}
			// Everything else goes through the invariant culture, so a decimal 1.5 is written 1.5
			// whatever the user's locale.
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}

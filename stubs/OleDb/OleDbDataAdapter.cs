// Stands in for System.Data.OleDb.OleDbDataAdapter, whose Fill from an ADO recordset throws under
// Mono. Compiled into each project that uses it; being internal to that assembly, the compiler
// prefers it to the framework's type (warning CS0436). It fills a DataTable from the ADODB
// stand-in's recordset.
using System;
using System.Data;
using ADODB;

namespace System.Data.OleDb
{
	internal class OleDbDataAdapter
	{
		/// <summary>
		/// Adds the recordset's rows from its current position to its end to the table, adding a
		/// column for each field the table lacks. The recordset stays open. Returns the row count.
		/// </summary>
		public int Fill(DataTable dataTable, object ADODBRecordSet)
		{
			_Recordset recordset = (_Recordset)ADODBRecordSet;
			DataColumn[] columns = new DataColumn[recordset.Fields.Count];
			for (int i = 0; i < columns.Length; i++)
			{
				Field field = recordset.Fields[i];
				string name = field.Name.Length == 0 ? "Column" + (i + 1) : field.Name;
				DataColumn existing = dataTable.Columns[name];
				if (existing != null && Array.IndexOf(columns, existing) < 0)
				{
					columns[i] = existing;
					continue;
				}
				string unique = name;
				for (int n = 1; dataTable.Columns.Contains(unique); n++)
					unique = name + n;
				columns[i] = dataTable.Columns.Add(unique, TypeMap.ClrType(field.Type));
			}
			int count = 0;
			dataTable.BeginLoadData();
			while (!recordset.EOF)
			{
				DataRow row = dataTable.NewRow();
				for (int i = 0; i < columns.Length; i++)
					row[columns[i]] = recordset.Fields[i].Value;
				dataTable.Rows.Add(row);
				count++;
				recordset.MoveNext();
			}
			dataTable.EndLoadData();
			return count;
		}
	}
}

/*
 * Probes which OLE DB schema rowsets a data source's provider can return, and writes the results
 * to text files in the application startup folder. PerformDiagnostics drives the ADO path, asking
 * Server.OpenSchema for each SchemaEnum value in turn. PerformDiagnostics2 drives the ADO.NET
 * path, calling GetOleDbSchemaTable for each entry in the schemas table. Both probes build
 * supported, unsupported and error lists as strings during the loop and write them to the report
 * writer only at the end. When a second writer is given, they also dump each returned rowset as
 * comma-separated text. The probing methods do not close the writers they receive; the
 * PerformDiagnostics pair opens and closes them.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Configuration;
using System.Windows.Forms;

using ADODB;

using JalviVio.BEL;

namespace JalviVio.SchemaBuilder
{
    /// <summary>
    /// to dump the provider supported schemas											
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/ado270/htm/mdcstgetoleschema.asp?frame=true
    /// copied from 
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/ado270/htm/mdcstschem.asp
    /// via the "Supported Schemas" topic
    ///		TheGuid (g/GUID)
    ///			The schema section header in the OLE DB specification.Select from the table below.
    /// </summary>
    public sealed class SchemaDiagnostics
    {
        /// <summary>
        /// Schema rowsets tried by DetermineProviderSupportedSchemaCalls2, each with the name
        /// written to the report and the restriction array handed to GetOleDbSchemaTable. The array
        /// length is the number of restriction values sent, and null entries place no restriction
        /// on that column.
        /// </summary>
        public static oleSchemaType[] schemas =
		{
			new oleSchemaType(OleDbSchemaGuid.Assertions, "OleDbSchemaGuid.Assertions", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.Catalogs, "OleDbSchemaGuid.Catalogs", new object[] { "" }),
			new oleSchemaType(OleDbSchemaGuid.Character_Sets, "OleDbSchemaGuid.Character_Sets", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.Check_Constraints, "OleDbSchemaGuid.Check_Constraints", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.Check_Constraints_By_Table, "OleDbSchemaGuid.Check_Constraints_By_Table", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.Collations, "OleDbSchemaGuid.Collations", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.Columns, "OleDbSchemaGuid.Columns", new object[] { "", null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Column_Domain_Usage, "OleDbSchemaGuid.Column_Domain_Usage", new object[] { "", null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Column_Privileges, "OleDbSchemaGuid.Column_Privileges", new object[] { "", null, null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Constraint_Column_Usage, "OleDbSchemaGuid.Constraint_Column_Usage", new object[] { "", null, null, null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Constraint_Table_Usage, "OleDbSchemaGuid.Constraint_Table_Usage", new object[] { "", null, null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.DbInfoLiterals, "OleDbSchemaGuid.DbInfoLiterals", Type.EmptyTypes),
			new oleSchemaType(OleDbSchemaGuid.Foreign_Keys, "OleDbSchemaGuid.Foreign_Keys", new object[6]),
			new oleSchemaType(OleDbSchemaGuid.Indexes, "OleDbSchemaGuid.Indexes", new object[5]),
			new oleSchemaType(OleDbSchemaGuid.Key_Column_Usage, "OleDbSchemaGuid.Key_Column_Usage", new object[] { "", null, null, null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Primary_Keys, "OleDbSchemaGuid.Primary_Keys", new object[3]),
			new oleSchemaType(OleDbSchemaGuid.Procedures, "OleDbSchemaGuid.Procedures", new object[] { "", null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Procedure_Columns, "OleDbSchemaGuid.Procedure_Columns", new object[] { "", null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Procedure_Parameters, "OleDbSchemaGuid.Procedure_Parameters", new object[] { "", null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Provider_Types, "OleDbSchemaGuid.Provider_Types", new object[] { 0, null }),
			new oleSchemaType(OleDbSchemaGuid.Referential_Constraints, "OleDbSchemaGuid.Referential_Constraints", new object[3]),
			new oleSchemaType(OleDbSchemaGuid.Schemata, "OleDbSchemaGuid.Schemata", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.Sql_Languages, "OleDbSchemaGuid.Sql_Languages", new object[] { "", null, null, null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Statistics, "OleDbSchemaGuid.Statistics", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.Tables, "OleDbSchemaGuid.Tables", new object[4]),
			new oleSchemaType(OleDbSchemaGuid.Tables_Info, "OleDbSchemaGuid.Tables_Info", new object[] { "", null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Table_Constraints, "OleDbSchemaGuid.Table_Constraints", new object[] { "", null, null, null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Table_Privileges, "OleDbSchemaGuid.Table_Privileges", new object[] { "", null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Table_Statistics, "OleDbSchemaGuid.Table_Statistics", new object[] { "", null, null, null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Translations, "OleDbSchemaGuid.Translations", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.Trustee, "OleDbSchemaGuid.Trustee", new object[] { "", null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Usage_Privileges, "OleDbSchemaGuid.Usage_Privileges", new object[] { "", null, null, null, null, null }),
			new oleSchemaType(OleDbSchemaGuid.Views, "OleDbSchemaGuid.Views", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.View_Column_Usage, "OleDbSchemaGuid.View_Column_Usage", new object[] { "", null, null }),
			new oleSchemaType(OleDbSchemaGuid.View_Table_Usage, "OleDbSchemaGuid.View_Table_Usage", new object[] { "", null, null })
		};

        /// <summary>
        /// Private, so the class cannot be instantiated; its methods and the schemas table are all
        /// static.
        /// </summary>
        private SchemaDiagnostics()
        {
        }

        /// <summary>
        /// This method dumps the return values of OpenSchema into a csv file
        /// WILL NOT WORK FOR Access2000 because it does not support OpenSchema.Schemas
        /// </summary>
        /// <param name="server"></param>
        /// <param name="outputFile"></param>
        public static void DetermineProviderSupportedSchemaCalls(Server server, TextWriter outputFile, TextWriter tableDumpFile)
        {
            // Holds the rowset from the latest successful OpenSchema call; only the dump step
            // reads it.
            Recordset rs = null;
            string supported = "";
            string unsupported = "";
            string errors = "";
            // Entry i is the length of the all-null criteria array sent with SchemaEnum value i,
            // and a zero entry sends no array at all. The loop below reads indexes 0 to 38, so
            // this table must keep exactly 39 entries in SchemaEnum order.
            int[] parms = {
							  3,//0
							  1,//1
							  3,//2
							  3,//3
							  4,//4
                              3,//5
							  4,//6
							  3,//7
							  7,//8
							  3,//9
							  7,//10
							  4,//11
							  5,//12
							  6,//13
							  5,//14
							  6,//15
							  4,//16
							  3,//17
							  0,//18
							  3,//19
							  4,//20
							  3,//21
							  2,//22
							  3,//23
							  3,//24
							  4,//25
							  6,//26
							  3,//27
							  4,//28
							  0,//29
							  0,//30
							  3,//31
							  5,//32
							  6,//33
							  7,//34
							  5,//35
							  9,//36
							  12,//37
							  0 //38
						  };

            // Walks SchemaEnum by integer value, 0 through 38, and casts each index to the enum
            // rather than enumerating the enum's declared members.
            for (int i = 0; i < 39; i++)
            {
                try
                {
                    object[] parametersArray = null;

                    // When parms[i] is 0, parametersArray stays null, and OpenSchema receives a
                    // null criteria array rather than an empty one.
                    if (parms[i] > 0)
                    {
                        parametersArray = new object[parms[i]];

                        for (int ix = 0; ix < parms[i]; ix++)
                        {
                            parametersArray[ix] = null;
                        }
                    }
                    // Server.OpenSchema turns every failure into ServerException, so a schema the
                    // provider rejects lands in the catch below and its name goes to the
                    // unsupported list.
                    rs = server.OpenSchema((SchemaEnum)i, parametersArray);
                    supported = supported + ((SchemaEnum)i).ToString() + Environment.NewLine;
                    // A null dump writer switches the rowset dump off; PerformDiagnostics passes
                    // null when table dumping is disabled in configuration.
                    if (tableDumpFile != null)
                    {
                        WriteDataSetToFile(((SchemaEnum)i).ToString(), rs, tableDumpFile);
                    }
                }
                catch (ServerException serverException)
                {
                    // Only ServerException is caught here, so an exception thrown while dumping a
                    // rowset ends the whole probe.
                    Console.WriteLine(serverException.Message);
                    unsupported = unsupported + ((SchemaEnum)i).ToString() + Environment.NewLine;
                }
            }
            // The lists are written only after every schema has been tried. On this path every
            // failure is counted as unsupported, so the error section is written empty.
            outputFile.WriteLine("Supported Schemas:\n{0}", supported);
            outputFile.WriteLine("Unsupported Schemas:\n{0}", unsupported);
            outputFile.WriteLine("Schema Errors:\n{0}", errors);
        }

        /// <summary>
        /// Produces the same report as DetermineProviderSupportedSchemaCalls, but through ADO.NET,
        /// calling GetOleDbSchemaTable with each schemas entry's guid and restrictions on the open
        /// connection. Here a failure counts as unsupported only when its message says so. Any
        /// other failure still lists the schema as supported and records its message under Schema
        /// Errors.
        /// </summary>
        public static void DetermineProviderSupportedSchemaCalls2(OleDbConnection connection, TextWriter outputFile, TextWriter tableDumpFile)
        {
            DataTable Table = null;
            string supported = "";
            string unsupported = "";
            string errors = "";

            foreach (oleSchemaType schemaType in schemas)
            {
                try
                {
                    Table = connection.GetOleDbSchemaTable(schemaType.Schema, schemaType.Restrictions);
                    supported = supported + schemaType.Name + "\n";
                    if (tableDumpFile != null)
                    {
                        WriteDataTableToFile2(schemaType.Name, Table, tableDumpFile);
                    }
                }
                catch (Exception serverException)
                {
                    string message = serverException.Message;
                    // Classification rests on the provider's message text. A message containing
                    // this phrase after its first character gives position > 0 and sends the
                    // schema to the unsupported list. A message without the phrase gives -1 and is
                    // listed under both supported and errors.
                    int position = message.IndexOf("not a supported schema");
                    if (position > 0)
                    {
                        unsupported = unsupported + schemaType.Name + "\n";
                    }
                    else
                    {
                        supported = supported + schemaType.Name + "\n";
                        errors = errors + schemaType.Name + ": " + serverException.Message + "\n";
                    }
                }
            }
            outputFile.WriteLine("Supported Schemas:\n{0}", supported);
            outputFile.WriteLine("Unsupported Schemas:\n{0}", unsupported);
            outputFile.WriteLine("Schema Errors:\n{0}", errors);
        }

        /// <summary>
        /// Prints every row of an ADO recordset to the console as comma-separated lines, with field
        /// names first. It rewinds with MoveFirst before reading and again after the last row, so
        /// the caller gets the recordset back positioned at its start.
        /// </summary>
        public static void WriteDataTableToConsole(Recordset recordSet)
        {
            // test print it
            recordSet.MoveFirst();
            // After MoveFirst, EOF here means the recordset has no rows.
            if (recordSet.EOF)
            {
                Console.WriteLine("Empty Recordset");
                return;
            }
            
            foreach (Field field in recordSet.Fields)
            {
                Console.Write(field.Name);
                Console.Write(",");
            }
            Console.WriteLine();

            while (!recordSet.EOF)
            {
                foreach (Field field in recordSet.Fields)
                {
                    // Each value, the last one included, is followed by a comma, so every line
                    // ends with a trailing comma.
                    Console.Write(field.Value.ToString());
                    Console.Write(",");
                }
                Console.WriteLine();
                recordSet.MoveNext();
            }
            recordSet.MoveFirst();
        }

        /// <summary>
        /// Writes a header line, the field names and then the rows of an ADO recordset, stopping
        /// once the row counter passes outputLimit. Unlike the console version it does not rewind
        /// first, so it relies on the recordset still being at its first row, as it is straight
        /// after OpenSchema. It rewinds with MoveFirst at the end.
        /// </summary>
        public static void WriteDataSetToFile(string tableName, Recordset recordSet, TextWriter outputFile)
        {
            const int outputLimit = 200;
            outputFile.WriteLine("First {0} lines of Table {1})", outputLimit, tableName);

            // test print it
            if (recordSet.EOF)
            {
                outputFile.WriteLine("Empty Recordset");
                return;
            }

            foreach (Field field in recordSet.Fields)
            {
                outputFile.Write(field.Name);
                outputFile.Write(",");
            }
            outputFile.WriteLine();

            int count = 0;
            while (!recordSet.EOF)
            {
                foreach (Field field in recordSet.Fields)
                {
                    outputFile.Write(field.Value.ToString());
                    outputFile.Write(",");
                }
                outputFile.WriteLine();
                // The counter is post-incremented and tested after the row is written, and the
                // break skips MoveNext; the MoveFirst after the loop rewinds in either case.
                if (count++ > outputLimit)
                {
                    break;
                }
                recordSet.MoveNext();
            }
            recordSet.MoveFirst();
            outputFile.WriteLine();
        }

        /// <summary>
        /// DataTable counterpart of WriteDataSetToFile. The header also states the table's full row
        /// count, so a truncated dump still shows how many rows the provider returned. Cells are
        /// written with ToString, so DBNull values come out as empty text between commas.
        /// </summary>
        public static void WriteDataTableToFile2(string tableName, DataTable Table, TextWriter outputFile)
        {
            const int outputLimit = 200;
            outputFile.WriteLine("First {0} lines of Table {1} ({2} lines total in table)", outputLimit, tableName, Table.Rows.Count);

            // print the names
            foreach (DataColumn column in Table.Columns)
            {
                outputFile.Write("{0},", column.ColumnName);
            }
            outputFile.WriteLine();

            int count = 0;
            foreach (DataRow row in Table.Rows)
            {
                foreach (DataColumn column in Table.Columns)
                {
                    outputFile.Write("{0},", row[column].ToString());
                }
                outputFile.WriteLine();
                if (count++ > outputLimit)
                {
                    break;
                }
            }
            outputFile.WriteLine();

        }

        /// <summary>
        /// Writes one reader's result as CSV. The header comes from the ColumnName column of
        /// GetSchemaTable, one name per schema row, followed by one line per data row. Unlike the
        /// other dump methods, commas go only between values. The reader is closed at the end,
        /// which TestReadAS400Tables depends on before it reuses its command.
        /// </summary>
        public static void TestWriteToFileOneTable(IDataReader reader, TextWriter outputFile)
        {
            DataTable dataTable = reader.GetSchemaTable();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                outputFile.Write(dataTable.Rows[i]["ColumnName"].ToString());
                if (i < dataTable.Rows.Count - 1)
                {
                    outputFile.Write(",");
                }
            }
            outputFile.WriteLine();

            while (reader.Read())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    outputFile.Write(reader[i].ToString());
                    if (i < reader.FieldCount - 1)
                    {
                        outputFile.Write(",");
                    }
                }
                outputFile.WriteLine();
            }
            reader.Close();
        }

        /// <summary>
        /// Dumps the system directories in CSV format into a file called as400.txt in the startup path
        /// This should really be used as a test for the composite key to be able to install the metadata
        /// </summary>
        /// <param name="connection"></param>
        public static void TestReadAS400Tables(OleDbConnection connection)
        {
            // Creating the writer this way replaces any existing as400.txt in the startup folder.
            TextWriter outputFile = new StreamWriter(Application.StartupPath + "\\as400.txt");
            IDbCommand thisCommand = new OleDbCommand();
            thisCommand.Connection = connection;
            outputFile.WriteLine("SYSKEYCST table");
            thisCommand.CommandText = "SELECT * FROM QSYS2.SYSKEYCST";
            IDataReader reader = thisCommand.ExecuteReader();
            TestWriteToFileOneTable(reader, outputFile);

            outputFile.WriteLine();
            outputFile.WriteLine("SYSKEYS table");
            // The same command object is reused for the second query; this works because the first
            // reader was already consumed and closed inside TestWriteToFileOneTable.
            thisCommand.CommandText = "SELECT * FROM QSYS2.SYSKEYS";
            reader = thisCommand.ExecuteReader();
            TestWriteToFileOneTable(reader, outputFile);

            outputFile.WriteLine();
            outputFile.Close();
        }

        /// <summary>
        /// Entry point for the ADO probe, which runs only when PerformSchemaDiagnostics is set in
        /// configuration. It writes the report to the data source name plus .diag in the startup
        /// folder. When DumpTables is also set, it writes rowset dumps to the name plus "
        /// tables.csv". Both files are closed after the probe returns.
        /// </summary>
        public static void PerformDiagnostics(Server server, BEL.DataSourceInfo dataSourceInfo)
        {
            if (BEL.ConfigurationManager.Instance.PerformSchemaDiagnostics)
            {
                string diagFile = Application.StartupPath + "\\" + dataSourceInfo.Name + ".diag";
                TextWriter diag = new StreamWriter(diagFile);
                string tablesFile = Application.StartupPath + "\\" + dataSourceInfo.Name + " tables.csv";
                // Stays null unless DumpTables is set; the probe treats a null writer as "no dump
                // wanted".
                TextWriter tables = null;
                if (BEL.ConfigurationManager.Instance.DumpTables)
                {
                    tables = new StreamWriter(tablesFile);
                }
                DetermineProviderSupportedSchemaCalls(server, diag, tables);
                diag.Close();
                if (tables != null)
                {
                    tables.Close();
                }
            }
        }

        /// <summary>
        /// ADO.NET variant of PerformDiagnostics, using the same files and configuration switches.
        /// For AS400 sources it also dumps two system catalog tables to as400.txt, after the schema
        /// probe and before the report and dump files are closed.
        /// </summary>
        public static void PerformDiagnostics2(OleDbConnection connection, BEL.DataSourceInfo dataSourceInfo)
        {
            if (BEL.ConfigurationManager.Instance.PerformSchemaDiagnostics)
            {
                string diagFile = Application.StartupPath + "\\" + dataSourceInfo.Name + ".diag";
                TextWriter diag = new StreamWriter(diagFile);
                string tablesFile = Application.StartupPath + "\\" + dataSourceInfo.Name + " tables.csv";
                TextWriter tables = null;
                if (BEL.ConfigurationManager.Instance.DumpTables)
                {
                    tables = new StreamWriter(tablesFile);
                }
                DetermineProviderSupportedSchemaCalls2(connection, diag, tables);
                if (dataSourceInfo.Provider == DataSourceProvider.AS400)
                {
                    TestReadAS400Tables(connection);
                }
                diag.Close();
                if (tables != null)
                {
                    tables.Close();
                }
            }
        }

        /// <summary>
        /// Read-only record that pairs an OLE DB schema guid with its report name and restriction
        /// array; the constructor stores the array reference exactly as given.
        /// </summary>
        public class oleSchemaType
        {
            private Guid _guid;
            private string _name;
            private object[] _restrictions = null;

            public oleSchemaType(Guid guid, string name, object[] restrictions)
            {
                _guid = guid;
                _name = name;
                _restrictions = restrictions;
            }

            public Guid Schema
            {
                get { return _guid; }
            }

            public string Name
            {
                get { return _name; }
            }

            public object[] Restrictions
            {
                get { return _restrictions; }
            }
        }
    }
}

/*
 * Gathers schema load errors, each tied to a schema GUID, into one exception whose Message lists
 * them line by line, naming each schema through SchemaDiagnostics.schemas.
 */
using System;
using System.Collections;

namespace JalviVio.SchemaBuilder
{
	/// <summary>
	/// Summary description for SchemaException
	/// </summary>
	public class SchemaException : ApplicationException
	{
		class SchemaError 
		{
			string _message;
			Guid _schema;

			public SchemaError(Guid schema, string message) 
			{
				_schema = schema;
				_message = message;
			}

			public string Message 
			{
				get 
				{
					return _message;
				}
			}

			public string SchemaName 
			{
				get 
				{
					// Linear search on every call; the first entry whose Schema matches wins, and
					// no match gives "Unknown".
					foreach (SchemaDiagnostics.oleSchemaType schema in SchemaDiagnostics.schemas) 
					{
						if (_schema == schema.Schema) return schema.Name;
					}

					return "Unknown";
				}
			}

			public Guid Schema 
			{
				get 
				{
					return _schema;
				}
			}
		}


		/// <summary>
		/// Holds SchemaError items in the order Add was called.
		/// </summary>
		ArrayList			_schemaErrors;

		public SchemaException() : base("Schema load error(s) occured")
		{
			_schemaErrors = new ArrayList();
		}

		public void Add(Guid schema, string message) 
		{
			SchemaException.SchemaError err = new SchemaError(schema, message);
			_schemaErrors.Add(err);
		}

		public override string Message 
		{
			get 
			{
				string strSchemaMsg = "Schema load error(s) occured:\r\n";
				foreach (SchemaException.SchemaError schemaErr in _schemaErrors) 
				{
					// Errors added with Guid.Empty print as the bare message; others get a "Name:
					// " prefix.
					if (schemaErr.Schema != Guid.Empty)
						strSchemaMsg += schemaErr.SchemaName + ": " + schemaErr.Message + "\r\n";
					else
						strSchemaMsg += schemaErr.Message + "\r\n";
				}

				return strSchemaMsg;
			}
		}

		public int Count
		{
			get
			{
				return _schemaErrors.Count;
			}
		}
	}
}

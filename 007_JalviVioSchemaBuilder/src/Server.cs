/*
 * Wraps one ADO connection for a single DataSourceInfo and turns ADO and AdoUtility failures into
 * ServerException. Callers construct it and call Connect before anything that reads the
 * connection, such as OpenRecordSet, OpenSchema or Version. They call Disconnect when done, and
 * TestConnection does both in one step. The connection field is null until Connect succeeds, and
 * it returns to null only when Disconnect finds it open.
 */
using System;
using System.Reflection;

using ADODB;

using JalviVio.BEL;

namespace JalviVio.SchemaBuilder
{
    /// <summary>
    /// The current connection to the database
    /// </summary>
    public class Server
    {
        private DataSourceInfo _dataSourceInfo = null;
        private ADODB.Connection _connection = null;

        public Server(DataSourceInfo DataSource)
        {
            _dataSourceInfo = DataSource;
        }

        /// <summary>
        /// Connects server to the current datasource
        /// </summary>
        public void Connect()
        {
            try
            {
                // Opens the connection in read mode, using the data source's configured timeout.
                _connection = AdoUtility.OpenConnection(_dataSourceInfo.ConnectionString, ConnectModeEnum.adModeRead, _dataSourceInfo.TimeOut);

                // When the provider reports a connection string different from the configured one,
                // the stored DataSourceInfo is updated to the provider's version. Pure ODBC
                // sources keep their original string.
                if (_connection.ConnectionString != _dataSourceInfo.ConnectionString && !_dataSourceInfo.PureODBC)
                {
                    _dataSourceInfo.ConnectionString = _connection.ConnectionString;
                }
            }
            catch (AdoUtilityException aue)
            {
                throw new ServerException(aue.Message);
            }
        }

        /// <summary>
        /// Disconnects server from the current datasource
        /// </summary>
        public void Disconnect()
        {
            // A connection that exists but is not open is left in place, so _connection stays
            // non-null in that case.
            if (_connection != null)
            {
                if (this.IsConnected)
                {
                    AdoUtility.CloseConnection(_connection);
                    _connection = null;
                }
            }
        }

        public void TestConnection()
        {
            try
            {
                Connect();
                Disconnect();
            }
            catch (ServerException se)
            {
                // Callers of this check see an ApplicationException carrying the same message
                // instead of the ServerException type.
                throw new ApplicationException(se.Message);
            }
        }

        public bool IsConnected
        {
            get
            {
                if (_connection != null)
                {
                    if (_connection.State == (int)ObjectStateEnum.adStateOpen)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public string Version
        {
            // Reads from the live connection, so it needs a prior Connect; before that,
            // _connection is null.
            get { return _connection.Version; }
        }

        /// <summary>
        /// the current connection, externally managed for connection pooling
        /// </summary>
        public Connection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// Uses the current connection
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public Recordset OpenRecordSet(string sql)
        {
            // Opens forward-only and read-only on the current connection. Any failure, including a
            // call made before Connect, surfaces as ServerException carrying only the message
            // text.
            Recordset recordSet = new RecordsetClass();
            try
            {
                recordSet.Open(sql, _connection, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockReadOnly, 1);
            }
            catch (Exception e)
            {
                throw new ServerException(e.Message);
            }
            return recordSet;
        }

        public Recordset OpenSchema(SchemaEnum schemaEnum, params object[] criteria)
        {
            object result = null;
            try
            {
                // have type cast to 'object'. Otherwise argument 1 to
                // 'result' will be implicitly converted to an enum as
                // defined in the OpenSchemaEnum idl (which is wrong).
                result = _connection.GetType().InvokeMember("OpenSchema",
                    BindingFlags.InvokeMethod,
                    null,
                    _connection,
                    new object[] { schemaEnum, criteria });
            }
            catch (TargetInvocationException tie)
            {
                // Errors raised inside the late-bound OpenSchema call arrive wrapped in
                // TargetInvocationException, so the inner exception's message is the one reported.
                throw new ServerException(tie.InnerException.Message);
            }
            catch (Exception e)
            {
                throw new ServerException(e.Message);
            }
            return (Recordset)result;
        }

        public int TimeOut
        {
            get { return _dataSourceInfo.TimeOut; }
        }
    }
}

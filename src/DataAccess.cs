/*
 * Implements the base layer's execution methods over one reusable connection, command and data
 * adapter. Each constructor sets the throw and log flags, fills the connection string and provider
 * factory, then calls initObj, which builds Conn, Cmd and an adapter whose select command is Cmd.
 * Most execution methods first call init to clear parameters, text and Err from the previous call,
 * open the connection if it is closed, and close it afterwards unless Cmd has a transaction.
 * Errors are logged and then either rethrown or turned into a failure return, depending on
 * _IsThrowEx.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Linq;
using PELDERIX.POST.Security;

namespace PELDERIX.POST.Utility
{
    /// <summary>
    /// 資料存取方法
    /// </summary>
    [System.ComponentModel.DataObject(true)]
    public class DataAccess : BaseDataAccess
    {
        #region 資料庫連線設定與資料存取
        /// <param name="IsWriteSQLLog">操作資料時，是否要寫Log</param>
        /// <param name="IsThrowEx">操作資料失敗時，是否要丟出例外。如果有Transaction，此值必需為True</param>
        public DataAccess(bool IsWriteSQLLog=true,bool IsThrowEx=false )
        {           
            this._IsWriteSQLLog = IsWriteSQLLog;
            this._IsThrowEx = IsThrowEx;
            LoadConfig("CN"); //讀取預設連線字串
            this.initObj();
            
        }
        
        /// <summary>
        /// 利用SQL連線字串在組態檔的Key為參數，設定資料庫Connection初始化資料
        /// </summary>
        /// <param name="IsWriteSQLLog">操作資料時，是否要寫Log</param>
        /// <param name="IsThrowEx">操作資料失敗時，是否要丟出例外。如果有Transaction，此值必需為True</param>
        /// <param name="ConfigName">預設組態檔的Config Name</param>
        public DataAccess(string ConfigName, bool IsWriteSQLLog = true, bool IsThrowEx = false)
        {
          
            this._IsWriteSQLLog = IsWriteSQLLog;
            this._IsThrowEx = IsThrowEx;
            LoadConfig(ConfigName);
            this.initObj();
          
        }

        /// <summary>
        /// 利用傳入參數設定初始化
        /// </summary>
        /// <param name="IsWriteSQLLog">操作資料時，是否要寫Log</param>
        /// <param name="IsThrowEx">操作資料失敗時，是否要丟出例外。如果有Transaction，此值必需為True</param>
        /// <param name="dbProvider">資料庫的Provider：SqlClient，OleDb，Odbc，Oracle</param>
        /// <param name="ConnectString">SQL連線字串</param>
        public DataAccess(DbProvider dbProvider, string ConnectString,bool IsEncode=true,bool IsWriteSQLLog = true, bool IsThrowEx = false)
        {           
            this._IsWriteSQLLog = IsWriteSQLLog;
            this._IsThrowEx = IsThrowEx;
            // Order matters here. The provider name comes before SetConnProvider so the factory
            // can be resolved, and _strConn is set first so its |AppPath| placeholder is expanded.
            // _IsEncode is set before initObj reads it.
            this.SetProviderName(dbProvider);
            this._strConn = ConnectString;
            this.SetConnProvider();
            this._IsEncode = IsEncode;
            this.initObj();
        }

        /// <summary>
        /// Only DbException is caught, so an exception of any other type leaves the constructor.
        /// Because the adapter's select command is Cmd itself, parameters and text set on one are
        /// seen through the other.
        /// </summary>
        private void initObj()
        {
            try
            {
                string ConnectString = this._IsEncode ? CryptoMemoryStream.getConnectString(this._strConn) : this._strConn;

                this.Conn = this.dataFactory.CreateConnection();
                this.Conn.ConnectionString = ConnectString;
                this.Cmd = this.Conn.CreateCommand();

                this.adapter = this.dataFactory.CreateDataAdapter();
                this.adapter.SelectCommand = this.Cmd;
            }
            catch (DbException sqlex)
            {
                WriteLog(sqlex, "init DataAccess Error");
                Err = sqlex.ToString();
                if (this._IsThrowEx) throw sqlex;
            }
        }

        private void init()
        {
            // Both Clear calls act on the same command. They drop parameters left from the
            // previous call, so the same parameter objects can be passed again; SqlClient refuses
            // a parameter that is still held by another collection.
            this.Cmd.Parameters.Clear();
            this.adapter.SelectCommand.Parameters.Clear();
            this.Cmd.CommandText = "";
            this.adapter.SelectCommand.CommandText = "";
            this.Err = "";

        }


        #endregion

        #region Public Method

        #region 有關於SQL執行方法
        public override int ExecSQLNonQuery(string strSQL, IDataParameter[] Paras = null)
        {
            
            // The result is the number of rows affected. A negative count from ExecuteNonQuery,
            // which statements other than insert, update and delete give, is reported as 0, so -1
            // is returned only after an error that was not rethrown.
            int executeValue = -1;
            try
            {
                this.init();

                if (this.Cmd.Connection.State == ConnectionState.Closed)
                    this.Cmd.Connection.Open();

                this.Cmd.CommandText = strSQL;
                if (Paras != null) this.Cmd.Parameters.AddRange(Paras);

                executeValue = this.Cmd.ExecuteNonQuery();               
                executeValue = executeValue >= 0 ? executeValue : 0;

               
                this.LogPara = this.Cmd.Parameters;
                #region 撰寫SQLLog
                this.WriteSQLLog(this.Cmd, this.LogPara, "");

                #endregion
            }
            catch (DbException sqlex)
            {
                // On a database error the connection is closed, unless a transaction owns it,
                // before the throw rule is applied.
                if (Cmd.Transaction == null && Cmd.Connection.State == ConnectionState.Open) Cmd.Connection.Close();
                WriteLog(sqlex);
                if (_IsThrowEx)
                {
                    if (Cmd.Transaction == null) Cmd.Connection.Close();
                    throw sqlex;
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex,"執行ExecSQLNonQuery失敗");
                if (_IsThrowEx)
                {
                    if (Cmd.Transaction == null) Cmd.Connection.Close();
                    throw ex;
                }
            }
            finally
            {
                if (Cmd.Transaction == null) Cmd.Connection.Close();
            }

            return executeValue;
        }

        /// <summary>
        /// 透過SQL語法取得DataReader
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public override IDataReader ExecDataReader(string strSQL, IDataParameter[] Paras = null)
        {
            // Only DbException is caught; other errors always propagate.
            IDataReader DataReader = null;
            try
            {
                this.init();
                if (Cmd.Connection.State == ConnectionState.Closed) Cmd.Connection.Open();

                Cmd.CommandText = strSQL;

                if (Paras != null)
                    Cmd.Parameters.AddRange(Paras);

                // On success the connection is not closed here. CommandBehavior.CloseConnection
                // closes it when the caller closes or disposes the returned reader.
                DataReader = Cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (DbException sqlex)
            {
                if (Cmd.Transaction == null && Cmd.Connection.State == ConnectionState.Open) Cmd.Connection.Close();
                WriteLog(sqlex);
                if (_IsThrowEx)
                {
                    if (Cmd.Transaction == null) Cmd.Connection.Close();
                    throw sqlex;
                }
            }

            return DataReader;
        }

        /// <summary>
        /// 透過SQL取得第一行的值
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="Paras"></param>
        /// <returns></returns>
        public override object ExecSQLScalar(string strSQL, IDataParameter[] Paras = null)
        {
            
            try
            {
                this.init();

                // This plain Exception is not a DbException, so it escapes whatever _IsThrowEx
                // says.
                if (Cmd.Connection == null) throw new Exception("Connection Is Null");
                if (Cmd.Connection.State == ConnectionState.Closed) Cmd.Connection.Open();

                Cmd.CommandText = strSQL;

                if (Paras != null) Cmd.Parameters.AddRange(Paras);

                // Returns the first column of the first row, null when there are no rows, and
                // DBNull.Value when that column holds NULL.
                object recordValue = Cmd.ExecuteScalar();

                return recordValue;
            }
            catch (DbException sqlex)
            {
                WriteLog(sqlex);
                if (_IsThrowEx)
                {
                    if (Cmd.Transaction == null) Cmd.Connection.Close();
                    throw sqlex;
                }
            }
            finally
            {
                if (Cmd.Transaction == null) Cmd.Connection.Close();
            }

            return null;
        }

        public override bool ExecSqlBulkCopy(System.Data.DataTable srcDT, string descTableName, bool IsThrowError = false, bool fireTriggers = false)
        {
            // Passing null column arrays makes the other overload map each source column to a
            // destination column of the same name.
            return this.ExecSqlBulkCopy(srcDT, descTableName, null, null, IsThrowError, fireTriggers);
        }

        public override bool ExecSqlBulkCopy(System.Data.DataTable srcDT, string descTableName, string[] srcColName, string[] descColName, bool IsThrowError=false,bool fireTriggers=false)
        {
            bool isSuccess = false;

            System.Data.SqlClient.SqlBulkCopy bulkCopy;

            // SqlBulkCopy opens its own connection from this string rather than using Conn, so it
            // does not take part in a transaction on Cmd.
            string ConnectString = this._IsEncode ? CryptoMemoryStream.getConnectString(this._strConn) : this._strConn;

            if (fireTriggers)
                bulkCopy = new System.Data.SqlClient.SqlBulkCopy(ConnectString, SqlBulkCopyOptions.FireTriggers);
            else
                bulkCopy = new System.Data.SqlClient.SqlBulkCopy(ConnectString, SqlBulkCopyOptions.Default);


            // Rows are sent in batches of 1000, and the whole operation times out after 60
            // seconds.
            bulkCopy.BatchSize = 1000;
            bulkCopy.BulkCopyTimeout = 60;
            bulkCopy.DestinationTableName = descTableName;

            if (srcColName == null)
            {
                foreach (DataColumn dc in srcDT.Columns)
                    bulkCopy.ColumnMappings.Add(dc.ColumnName, dc.ColumnName);
            }
            else
            {
                // Pairs srcColName[i] with descColName[i], so descColName must be at least as long
                // as srcColName.
                for (int i = 0; i < srcColName.Length; i++)
                    bulkCopy.ColumnMappings.Add(srcColName[i], descColName[i]);
            }
            try
            {
                bulkCopy.WriteToServer(srcDT);
                isSuccess = true;
            }
            catch (DbException SQLEx)
            {
                isSuccess = false;
                this.WriteLog(SQLEx);
                // IsThrowError forces a rethrow even when _IsThrowEx is false; otherwise false is
                // returned.
                if (IsThrowError || this._IsThrowEx) throw SQLEx;
            }
            finally
            {
                // Releases the bulk copy and its own connection whether or not the write
                // succeeded.
                bulkCopy.Close();
            }

            return isSuccess;
        }

        /// <summary>
        /// 將指定的Table Schema回傳
        /// </summary>
        /// <param name="TableName">The Name of Table</param>
        /// <returns></returns>
        public override DataTable ExecSchemaTable(string TableName)
        {
            // WHERE 1=2 matches no rows, so the filled table holds only column definitions. For
            // example, TableName Orders with SqlClient gives " SELECT * FROM Orders WITH(NOLOCK)
            // WHERE 1=2".
            string strSQLSchemaTable = string.Format(" SELECT * FROM {0}{1} WHERE 1=2", TableName, (this._strProviderName.ToUpper() == "SYSTEM.DATA.SQLCLIENT" ? " WITH(NOLOCK)" : string.Empty));
            DataTable returnDT = this.ExecAdapterFill(strSQLSchemaTable);
            return returnDT;
        }

        /// <summary>
        /// Rows are appended to dt, which may already hold rows. The connection is not opened here:
        /// Fill opens and closes it itself when it is closed, and leaves an already open,
        /// transaction-held connection open.
        /// </summary>
        public override void ExecAdapterFillByDT(string strSQL, DataTable dt, IDataParameter[] Paras = null)
        {
            try
            {
                this.init();

                this.adapter.SelectCommand.CommandText = strSQL;

                if (Paras != null)
                {
                    this.adapter.SelectCommand.Parameters.AddRange(Paras);
                }

                this.adapter.Fill(dt);
            }
            catch (DbException ex)
            {
                WriteLog(ex);
                if (_IsThrowEx)
                    throw ex;
            }
            catch(Exception ex2)
            {
                WriteLog(ex2, "");
                if (_IsThrowEx)
                    throw ex2;
            }
        }

        /// <summary>
        /// 透過Adpater取得DataTable
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="Paras"></param>
        /// <returns></returns>
        public override DataTable ExecAdapterFill(string strSQL, IDataParameter[] Paras = null)
        {
            // After an error that is not rethrown, the caller gets this new table empty rather
            // than null.
            DataTable retvalDT = new DataTable();
            this.ExecAdapterFillByDT(strSQL, retvalDT, Paras);

            return retvalDT;
        }


        /// <summary>
        /// 檢查資料是否存在
        /// </summary>
        /// <param name="SQL">SQL指令</param>
        /// <param name="param">參數串</param>
        /// <returns>0 - 資料不存在 || 1 - 資料存在 || -1 - 資料異常 </returns>
        public override int IsExist(string SQL, IDataParameter[] Paras = null)
        {
            // Returns 1 when the reader has at least one row, 0 when it has none, and -1 only
            // after a DbException that is not rethrown.
            int res = 0;
            try
            {
                this.init();

                if (Cmd.Connection == null) throw new Exception("Connection Is Null");
                if (Cmd.Connection.State == ConnectionState.Closed) Cmd.Connection.Open();

                Cmd.CommandText = SQL;
                if (Paras != null) Cmd.Parameters.AddRange(Paras);

                DbDataReader dr = Cmd.ExecuteReader();

                if (dr.HasRows) res = 1;

                dr.Close();
            }
            catch (DbException sqlex)
            {
                WriteLog(sqlex);
                res = -1;
                if (_IsThrowEx)
                {
                    if (Cmd.Transaction == null) Cmd.Connection.Close();
                    throw sqlex;
                }
            }
            finally
            {
                if (Cmd.Transaction == null) Cmd.Connection.Close();
            }

            return res;
        }

        /// <summary>
        /// 取得XElement,存取的SQL語法需自行是有 For XML Auto
        /// </summary>
        /// <param name="strSQL"></param>
        /// <returns></returns>
        public override System.Xml.Linq.XElement ExecXmlReader(string strSQL, IDataParameter[] Paras = null)
        {
            

            try
            {
                this.init();

                if (Cmd.Connection == null) throw new Exception("Connection Is Null");
                if (Cmd.Connection.State == ConnectionState.Closed) Cmd.Connection.Open();

                this.Cmd.CommandText = strSQL;
                if (Paras != null) Cmd.Parameters.AddRange(Paras);
                // The cast limits this method to SqlClient. With another provider it throws
                // InvalidCastException, which is not a DbException and so is not caught here.
                return XElement.Load(((SqlCommand)this.Cmd).ExecuteXmlReader());
               
            }
            catch (DbException sqlex)
            {
                WriteLog(sqlex);
                if (_IsThrowEx) 
                {
                    if (Cmd.Transaction == null) Cmd.Connection.Close();
                    throw sqlex;
                }
            }
            finally
            {
                if (Cmd.Transaction == null) Cmd.Connection.Close();
            }

            return null;
        }

        #endregion

        #endregion


        /// <summary>
        /// Clears the shared command before ExecSqlBulkCopyForAccess sets its text, so parameters
        /// from an earlier call do not stay on the select that the command builder reads.
        /// </summary>
        protected override void RunBefore()
        {
            base.RunBefore();
            this.init();
        }
    }
}

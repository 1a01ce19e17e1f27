/*
 * Holds the shared state and helpers for a database access layer that works across ADO.NET
 * providers: a provider factory, one connection, command and adapter set, matching log fields, and
 * flags that control rethrowing and connection-string handling. Either LoadConfig, or
 * SetProviderName followed by SetConnProvider, fills the connection string and the factory, and a
 * derived class then builds Conn, Cmd and adapter from them. The AddPara family turns caller
 * values into DbParameter objects, mapping sentinel values to DBNull or a given default. Execution
 * methods here are virtual placeholders, and their StringBuilder overloads forward to the string
 * versions; errors flow through WriteLog, which fills Err and ErrCode and logs caller frames.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using PELDERIX.POST.Security;
using System.Diagnostics;
using System.Xml.Linq;

namespace PELDERIX.POST.Utility
{
    /// <summary>
    /// This is BaseDataAccess class
    /// </summary>
    public class BaseDataAccess
    {
        #region Attribute
        /// <summary>
        /// Created by SetConnProvider from _strProviderName. Every AddPara call and
        /// ExecSqlBulkCopyForAccess use it, so it must be set before either runs.
        /// </summary>
        protected DbProviderFactory dataFactory;
        /// <summary>
        /// Main connection. ResetConnString rewrites its connection string and DataSource reads
        /// from it; TestConnect and CloseConnection assume it is already created.
        /// </summary>
        protected DbConnection Conn;
        /// <summary>
        /// One command reused by every execution. Whether its Transaction is set decides whether a
        /// method closes the connection when it finishes.
        /// </summary>
        protected DbCommand Cmd;
        protected DbParameterCollection Params;
        /// <summary>
        /// Separate connection for logging; ResetConnString updates it only when it is non-null.
        /// </summary>
        protected DbConnection LogConn;
        protected DbCommand LogCmd;
        protected DbParameterCollection LogPara;
        protected DbDataReader DataReader;
        protected DbDataAdapter adapter;
        /// <summary>
        /// Static logger shared by all instances; every WriteLog call ends here.
        /// </summary>
        protected static Logger DBilog = Logs.getLogs("DataAccess");

        /// <summary>
        /// Connection string as loaded or assigned. When _IsEncode is true it goes through
        /// CryptoMemoryStream.getConnectString before it is placed on a connection.
        /// </summary>
        protected string _strConn = "";
        protected string _strProviderName = "";

        /// <summary>
        /// When false, caught database errors are logged and the method returns its failure value
        /// (-1, null or false) instead of rethrowing.
        /// </summary>
        protected bool _IsThrowEx = false;
        protected bool _IsWriteSQLLog = true;
        /// <summary>
        /// Defaults to true; LoadConfig sets it false for config names ending in CNN.
        /// </summary>
        protected bool _IsEncode = true;
        protected bool _IsRollBack = false;
        protected bool _IsLogRollBack = false;
        #endregion

        #region Public Method


        #region Base Method

        #region 連線管理
        /// <summary>
        /// 回復連線字串
        /// </summary>
        public void ResetConnString()
        {
            // Rebuilds the effective string from _strConn in the same way as DataAccess.initObj,
            // so a new strConn also takes effect on connections that already exist.
            string ResetConn = _IsEncode ? CryptoMemoryStream.getConnectString(this._strConn) : this._strConn;

            if (Conn != null) Conn.ConnectionString = ResetConn;
            if (LogConn != null) LogConn.ConnectionString = ResetConn;
            // Resetting the connection string also clears the rollback flags, so IsRollBack reads
            // false afterwards.
            _IsRollBack = false;
            _IsLogRollBack = false;
        }
        
        /// <summary>
        /// 測試資料庫是否正常
        /// </summary>
        /// <returns></returns>
        public bool TestConnect()
        {
            // The connection is opened and closed only when it is closed. If it is already open,
            // or in any other state, true is returned without contacting the database.
            bool IsOK = false;
            try
            {
                if (Conn.State == ConnectionState.Closed)
                {
                    Conn.Open();
                    Conn.Close();
                }
                IsOK = true;
            }
            catch (DbException sqlex)
            {
                // Only DbException is caught; other exceptions from Open propagate regardless of
                // _IsThrowEx.
                WriteLog(sqlex);
                if (_IsThrowEx) throw sqlex;
            }
          
            return IsOK;

        }

        /// <summary>
        /// 關閉Connection連線
        /// </summary>
        public void CloseConnection()
        {
            // Closes unconditionally, unlike the execution methods, which leave the connection
            // open while Cmd has a transaction.
            Conn.Close();
        }
        #endregion

        #region 初始化Connection與讀取資料
        protected void SetConnProvider()
        {
            // Expands the |AppPath| placeholder to the application base directory, so a file path
            // in the string can be written relative to the application folder.
            if (this._strConn.Contains("|AppPath|"))
                this._strConn = this._strConn.Replace("|AppPath|", AppDomain.CurrentDomain.BaseDirectory);


            // _strProviderName must already hold a registered invariant provider name, because
            // GetFactory throws for an unknown one.
            dataFactory = DbProviderFactories.GetFactory(_strProviderName);

        }
        /// <summary>
        /// 設定資料庫的Provider
        /// </summary>
        /// <param name="dbProvider"></param>
        protected void SetProviderName(DbProvider dbProvider)
        {
            // Maps the enum to an ADO.NET invariant name. A value not listed leaves
            // _strProviderName unchanged.
            switch (dbProvider)
            {
                case DbProvider.SqlClient:
                    _strProviderName = "System.Data.SqlClient";
                    break;
                case DbProvider.OleDb:
                    this._strProviderName = "System.Data.OleDb";
                    break;
                case DbProvider.Odbc:
                    this._strProviderName = "System.Data.Odbc";
                    break;
                case DbProvider.Oracle:
                    this._strProviderName = "System.Data.OracleClient";
                    break;
            }

        }

        /// <summary>
        /// 讀取預設組態檔案
        /// </summary>
        protected void LoadConfig(string ConfigName)
        {
            try
            {
                string cmnFile;
                // When the CommonFile app setting exists, the entry is read from that separate
                // config file; otherwise it is read from the application's own config. The stored
                // string is passed through CryptoMemoryStream.Decrypt in both branches.
                if (System.Configuration.ConfigurationManager.AppSettings["CommonFile"] != null)
                {
                    cmnFile = System.Configuration.ConfigurationManager.AppSettings["CommonFile"].ToString();

                    System.Configuration.ExeConfigurationFileMap fileMap = new System.Configuration.ExeConfigurationFileMap();
                    fileMap.ExeConfigFilename = cmnFile;

                    System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fileMap, System.Configuration.ConfigurationUserLevel.None);
                    // If no entry is named ConfigName, the indexer returns null and the property
                    // access throws; the catch logs that error and rethrows it.
                    _strConn = CryptoMemoryStream.Decrypt(config.ConnectionStrings.ConnectionStrings[ConfigName].ConnectionString);
                    _strProviderName = config.ConnectionStrings.ConnectionStrings[ConfigName].ProviderName;
                    
                }
                else
                {
                    _strConn = CryptoMemoryStream.Decrypt(System.Configuration.ConfigurationManager.ConnectionStrings[ConfigName].ConnectionString);
                    _strProviderName = System.Configuration.ConfigurationManager.ConnectionStrings[ConfigName].ProviderName;
                }

                // The match ignores case because the name is uppercased first. For example,
                // "mainCnn" becomes "MAINCNN", matches, and the string is then used as is rather
                // than through getConnectString.
                if (System.Text.RegularExpressions.Regex.IsMatch(ConfigName.ToUpper(), "CNN$")) _IsEncode = false;
                // Must follow the provider-name assignment above, because SetConnProvider builds
                // the factory from it.
                SetConnProvider();
            }
            catch (Exception ex)
            {
                // Load failures are always rethrown, whatever _IsThrowEx says.
                WriteLog(ex,"執行載入Config失敗");
                throw;
            }
        }


        #endregion

        #region 參數傳遞
        /// <summary>
        /// Add SQL String use to call Stroe Precedure
        /// </summary>
        /// <param name="ParaID">S - Stroe Procedure || I - In Parameter || O - Out Parameter || IO - In/Out Parameter </param>
        /// <param name="ParaValue"></param>
        /// <returns></returns>
        public DbParameter AddPara(string ParaID, object ParaValue, object NullDefaultValue = null)
        {

            // The parameter is only built and returned, not added to any collection; callers pass
            // it in the Paras array. Direction stays at its default and the provider infers the
            // type from the value.
            DbParameter para = dataFactory.CreateParameter();
            para.ParameterName = ParaID;
            para.Value = this.GetParaValue(ParaValue,false, NullDefaultValue);
            return para;
        }
        /// <summary>
        /// Same as AddPara, but with IsNullValue true, so an empty string also becomes
        /// DBNull.Value. For example, "" gives DBNull here but stays "" through AddPara.
        /// </summary>
        public DbParameter AddParaNull(string ParaID, object ParaValue)
        {

            DbParameter para = dataFactory.CreateParameter();
            para.ParameterName = ParaID;
            para.Value = this.GetParaValue(ParaValue, true);
            return para;
        }
        /// <summary>
        /// Built through AddPara with no null default, then given its direction. Size is applied
        /// only when positive, so the default 0 leaves the provider's own size.
        /// </summary>
        public DbParameter AddParaWithDirection(string ParaID, object ParaValue, ParameterDirection ParaDirection, int Size = 0)
        {
            DbParameter para = this.AddPara(ParaID, ParaValue, null);
            para.Direction = ParaDirection;
            if (Size > 0) para.Size = Size;
            
            return para;
        }



        /// <summary>
        /// DbType is set after the value, so it overrides the type the provider inferred from that
        /// value.
        /// </summary>
        public DbParameter AddParaWithType(string ParaId, object ParaValue, DbType dbType, object NullDefaultValue = null)
        {
            DbParameter para = this.AddPara(ParaId, ParaValue, NullDefaultValue);
            para.DbType = dbType;

            return para;
        }
        /// <summary>
        /// Null, DateTime.MinValue, int.MinValue and decimal.MinValue count as missing, and so do
        /// empty strings when IsNullValue is set; for these the null default or DBNull.Value is
        /// returned. The MinValue check comes before the DateTime formatting branch, so MinValue is
        /// never formatted. Any other DateTime is returned as a string in yyyy-MM-dd HH:mm:ss form
        /// wrapped in # marks, not as a DateTime.
        /// </summary>
        private object GetParaValue(object ParaValue,bool IsNullValue, object NullDefaultValue = null)
        {
            object retVal = null;
            if (ParaValue == null)
                retVal = GetDefaultValue(NullDefaultValue);
            else if (ParaValue is DateTime && (DateTime)ParaValue == DateTime.MinValue)
                retVal = GetDefaultValue(NullDefaultValue);
            else if (ParaValue is DateTime? && ((DateTime?)ParaValue).HasValue == false)
                retVal = GetDefaultValue(NullDefaultValue);
            else if (ParaValue is int && (int)ParaValue == int.MinValue)
                retVal = GetDefaultValue(NullDefaultValue);
            else if (ParaValue is int? && ((int?)ParaValue).HasValue == false)
                retVal = GetDefaultValue(NullDefaultValue);
            else if (ParaValue is decimal && (decimal)ParaValue == decimal.MinValue)
                retVal = GetDefaultValue(NullDefaultValue);
            else if (ParaValue is decimal? && ((decimal?)ParaValue).HasValue == false)
                retVal = GetDefaultValue(NullDefaultValue);
            else if (ParaValue is string && ParaValue.ToString().Length==0 && IsNullValue==true)
                retVal = GetDefaultValue(NullDefaultValue);
            else if (ParaValue is DateTime)
                retVal = "#" + ((DateTime)ParaValue).ToString("yyyy-MM-dd HH:mm:ss") + "#";
            else
                retVal = ParaValue;

            return retVal;

        }
        /// <summary>
        /// Returns the caller's substitute when one is given, otherwise DBNull.Value, which
        /// providers send as SQL NULL.
        /// </summary>
        private object GetDefaultValue(object NullDefaultValue)
        {
            if (NullDefaultValue != null)
                return NullDefaultValue;
            else
                return DBNull.Value;

        }
        #endregion

        #region 利用Transaction 進行新增、修改、刪除資料
        /// <summary>
        /// 進行Rollback Transaction最
        /// </summary>
        public virtual void RollBack()
        {

        }

        /// <summary>
        /// 進行commit Transaction
        /// </summary>
        public virtual void Commit()
        {

        }
        #endregion

        #region 執行指令
        /// <summary>
        /// 檢查資料是否存在
        /// </summary>
        /// <param name="SQL">SQL指令</param>
        /// <param name="param">參數串</param>
        /// <returns>0 - 資料不存在 || 1 - 資料存在 || -1 - 資料異常 </returns>
        public virtual int IsExist(string SQL, IDataParameter[] Paras = null)
        {
            // Base version returns -1, the documented abnormal result.
            return -1;
        }

        /// <summary>
        /// Like the other StringBuilder overloads, this converts the builder to a string and
        /// dispatches to the virtual string version, so one override covers both.
        /// </summary>
        public int IsExist(StringBuilder SQL, IDataParameter[] Paras = null)
        {
            return IsExist(SQL.ToString(), Paras);
        }

        public virtual int ExecSQLNonQuery(string strSQL, IDataParameter[] Paras = null)
        {
            return -1;
        }

        public int ExecSQLNonQuery(StringBuilder strSQL, IDataParameter[] Paras = null)
        {
            return ExecSQLNonQuery(strSQL.ToString(), Paras);
        }

        /// <summary>
        /// 透過SQL取得第一行的值
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="Paras"></param>
        /// <returns></returns>
        public virtual object ExecSQLScalar(string strSQL, IDataParameter[] Paras = null)
        {
            return null;
        }

        public object ExecSQLScalar(StringBuilder strSQL, IDataParameter[] Paras = null)
        {
            return ExecSQLScalar(strSQL.ToString(), Paras);
        }
        /// <summary>
        /// 執行填充SQL語法
        /// </summary>
        /// <param name="strSQL"></param>
        /// <param name="Paras"></param>
        /// <returns></returns>
        public virtual DataTable ExecAdapterFill(string strSQL, IDataParameter[] Paras = null)
        {
            return null;
        }

        public DataTable ExecAdapterFill(StringBuilder strSQL, IDataParameter[] Paras = null)
        {
            return ExecAdapterFill(strSQL.ToString(), Paras);
        }

        public virtual void ExecAdapterFillByDT(string strSQL,DataTable dt, IDataParameter[] Paras = null)
        {

        }
        public void ExecAdapterFillByDT(StringBuilder strSQL, DataTable dt, IDataParameter[] Paras = null)
        {
            ExecAdapterFillByDT(strSQL.ToString(), dt, Paras);
        }

        public virtual XElement ExecXmlReader(string strSQL, IDataParameter[] Paras = null)
        {
            return null;
        }

        public XElement ExecXmlReader(StringBuilder strSQL, IDataParameter[] Paras = null)
        {
            return ExecXmlReader(strSQL.ToString(), Paras);
        }

        public virtual bool ExecSqlBulkCopy(System.Data.DataTable srcDT, string descTableName, string[] srcColName, string[] descColName, bool IsThrowError = false, bool fireTriggers = false)
        {
            return false;
        }

        public virtual bool ExecSqlBulkCopy(System.Data.DataTable srcDT, string descTableName, bool IsThrowError = false, bool fireTriggers = false)
        {
            return false;
        }

        public virtual IDataReader ExecDataReader(string strSQL, IDataParameter[] Paras = null)
        {
            return null;
        }

        public IDataReader ExecDataReader(StringBuilder strSQL, IDataParameter[] Paras = null)
        {
            return ExecDataReader(strSQL.ToString(), Paras);
        }

        public virtual DataTable ExecSchemaTable(string TableName)
        {
            return null;
        }
        #endregion

        #endregion

        #region SqlBulkCopy
        /// <summary>
        /// Hooks around ExecSqlBulkCopyForAccess: RunBefore runs before the command is changed,
        /// RunAfter after a successful Update, and RunError on failure. They do nothing here.
        /// </summary>
        protected virtual void RunBefore()
        {

        }

        protected virtual void RunAfter()
        {

        }

        protected virtual void RunError()
        {

        }

        /// <summary>
        /// 透過CommandBuilder將DataTable的異動寫回資料庫
        /// </summary>
        /// <param name="strSQL">ex:Select * From Test For Update</param>
        /// <param name="dt">The DataTable to Bulk</param>
        /// <returns></returns>
        public int ExecSqlBulkCopyForAccess(string strSQL, DataTable dt)
        {
            // Generates insert, update and delete commands from the select in strSQL and writes
            // the DataTable's pending row changes back. Returns the affected row count, or -1 on
            // an error that is not rethrown. The command builder reads the adapter's select
            // command, so this depends on adapter.SelectCommand being Cmd, as DataAccess.initObj
            // sets up.
            int RetVal = -1;
            try
            {
                RunBefore();
                // The command type is restored only after a successful Update; after an exception
                // it stays TableDirect.
                CommandType tempCommandType = Cmd.CommandType;
                if (Cmd.Connection.State == ConnectionState.Closed) Cmd.Connection.Open();
                Cmd.CommandText = strSQL;
                Cmd.CommandType = CommandType.TableDirect;

                DbCommandBuilder cb = dataFactory.CreateCommandBuilder();
                // Bracket quoting makes generated statements wrap table and column names in [ ],
                // so names with spaces or reserved words still work.
                cb.QuotePrefix = "[";
                cb.QuoteSuffix = "]";
                cb.DataAdapter = adapter;
                // SetAllValues makes each update write every column. OverwriteChanges keeps only
                // key columns in the WHERE clause, so updates and deletes match on the key alone
                // and overwrite whatever is stored.
                cb.SetAllValues = true;
                cb.ConflictOption = ConflictOption.OverwriteChanges;
                adapter.UpdateCommand = cb.GetUpdateCommand();
                adapter.DeleteCommand = cb.GetDeleteCommand();
                adapter.InsertCommand = cb.GetInsertCommand();



                // The generated commands are separate objects, so they must be given Cmd's
                // transaction explicitly; providers such as SqlClient reject a command without it
                // while a transaction is open on the connection.
                if (Cmd.Transaction != null)
                {
                    adapter.UpdateCommand.Transaction = Cmd.Transaction;
                    adapter.DeleteCommand.Transaction = Cmd.Transaction;
                    adapter.InsertCommand.Transaction = Cmd.Transaction;
                }

                // Returns the number of rows changed; a table with no pending changes gives 0.
                RetVal = adapter.Update(dt);
                RunAfter();
                Cmd.CommandType = tempCommandType;

            }
            catch (DbException sqlex)
            {
                // A database error runs RunError, is logged and follows the throw rule; otherwise
                // -1 is returned.
                if (Cmd.Transaction == null && Cmd.Connection.State == ConnectionState.Open) Cmd.Connection.Close();
                RunError();
                WriteLog(sqlex);
                if (_IsThrowEx) throw sqlex;
            }
            catch (Exception ex)
            {
                WriteLog(ex,"執行ExecSQLNonQuery失敗");
                if (_IsThrowEx)
                {
                    if (Cmd.Transaction == null) Cmd.Connection.Close();
                    throw ex;
                }
                else
                {
                    // A non-database error calls RunError only when it is not rethrown.
                    RunError();
                }

            }
            finally
            {
                // Closes the connection after success too whenever no transaction is attached.
                // With a transaction, the connection stays open for the commands that follow.
                if (Cmd.Transaction == null) Cmd.Connection.Close();
            }

            return RetVal;
        }
        #endregion

        #endregion

        #region Protected Method
        /// <summary>
        /// Stores the message and provider error code in Err and ErrCode, so callers can check them
        /// after an error that was not rethrown. The code is also appended to the log text.
        /// </summary>
        protected void WriteLog(DbException sqlex)
        {
            string strCust = Environment.NewLine;
            strCust = strCust + Environment.NewLine + "ErrorCode：" + sqlex.ErrorCode.ToString();

            Err = sqlex.Message;
            ErrCode = sqlex.ErrorCode;

            WriteLog(sqlex, strCust);
        }

        protected void WriteLog(Exception ex, string strCust)
        {

            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
            // Frame 0 is this method and frame 1 its direct caller, so the loop logs frames 2 to
            // 4, at most three frames. When called through WriteLog(DbException), frame 2 is the
            // data method that failed; when a data method calls it directly, the log starts at
            // that method's caller.
            for (int i = 2; i < (stackTrace.FrameCount < 5 ? stackTrace.FrameCount : 5); i++)
            {
                System.Diagnostics.StackFrame sFrame = stackTrace.GetFrame(i);
                strCust = strCust + Environment.NewLine + string.Format("ErrorCaller: {0} {1} ", sFrame.GetMethod().ReflectedType, sFrame.GetMethod());
            }
           
            DBilog.Error(strCust, ex);
            
        }

        /// <summary>
        /// DataAccess calls this after each ExecSQLNonQuery; it does nothing here.
        /// </summary>
        protected virtual void WriteSQLLog(DbCommand cmd, DbParameterCollection paras, string LogDesc = "")
        {

        }
        #endregion

        #region Property Method

        public bool IsRollBack
        {
            get { return this._IsRollBack; }
        }


        /// <summary>
        /// Setting Command replaces Cmd but not adapter.SelectCommand, so methods that use the
        /// adapter keep the command that initObj built.
        /// </summary>
        public DbCommand Command
        {
            get { return this.Cmd; }
            set { this.Cmd = value; }
        }


        /// <summary>
        /// 連線字串
        /// </summary>
        public string strConn
        {
            get
            {
                return this._strConn;
            }
            set
            {
                // The new value goes through ResetConnString at once, so it must be in the form
                // that _IsEncode expects.
                this._strConn = value;
                this.ResetConnString();
            }
        }

        /// <summary>
        /// 資料庫名稱
        /// </summary>
        public virtual string DataSource
        {
            get
            {
                return this.Conn == null ? string.Empty : this.Conn.DataSource;
            }
            set
            {
                // Replaces every occurrence of the current data source text inside _strConn but
                // does not update Conn; the change applies after ResetConnString, for example
                // through the strConn setter. With Conn null, nothing happens.
                if (this.Conn != null) this._strConn = this._strConn.Replace(Conn.DataSource, value);
            }
        }

        /// <summary>
        /// Err and ErrCode hold the last logged database error. DataAccess.init resets Err before
        /// each command, but ErrCode keeps its last value.
        /// </summary>
        string m_Err = "";
        public string Err
        {
            get { return m_Err; }
            set { m_Err = value; }
        }

        int m_ErrCode;

        public int ErrCode
        {
            get { return m_ErrCode; }
            set { m_ErrCode = value; }
        }

        #endregion

    }
}

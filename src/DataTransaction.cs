/*
 * Runs the commands of a unit of work inside one database transaction, optionally mirrored by a
 * second connection and transaction that carry the SQL log. The Exec methods open a closed
 * connection and begin its transaction on first use, clear and refill the shared command's
 * parameters, execute, and then write the finished statement to the log. A DbException raised
 * while a command runs rolls both transactions back and sets a flag that makes every later Exec
 * call return a sentinel without touching the database until Commit clears it. Commit and RollBack
 * close the connections, so the next command starts a new transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;



namespace PELDERIX.POST.Utility
{
    /// <summary>
    /// The connections, commands, adapter, flags and log helpers used here are inherited from
    /// BaseDataAccess; this class declares only the two transactions.
    /// </summary>
    public class DataTransaction : BaseDataAccess
    {

        /// <summary>
        /// Main transaction, begun by OpenConnection when Conn is opened; it stays null until the
        /// first command, which RollBack treats as nothing to undo.
        /// </summary>
        protected DbTransaction Tra;
        /// <summary>
        /// Transaction on the log connection, begun only when SQL logging is on, so whatever runs
        /// on LogCmd is committed or rolled back together with the main work.
        /// </summary>
        protected DbTransaction LogTra;
        /// <summary>
        /// Uses the configuration named CN; DbExceptions are rethrown by default.
        /// </summary>
        public DataTransaction(bool IsWriteSQLLog = true, bool IsThrowEx = true)
        {
            _IsWriteSQLLog = IsWriteSQLLog;
            _IsThrowEx = IsThrowEx;
            LoadConfig("CN");
            initObj();
        }

        /// <summary>
        /// Same as the default constructor but with a caller-chosen configuration name.
        /// </summary>
        public DataTransaction(string ConfigName, bool IsWriteSQLLog = true, bool IsThrowEx = true)
        {
            _IsWriteSQLLog = IsWriteSQLLog;
            _IsThrowEx = IsThrowEx;
            LoadConfig(ConfigName);

            initObj();
        }

        /// <summary>
        /// Takes the provider and connection string directly instead of from configuration; unlike
        /// the other constructors it swallows DbExceptions by default, since IsThrowEx defaults to
        /// false.
        /// </summary>
        public DataTransaction(DbProvider dbProvider, string ConnectString, bool IsEncode = true, bool IsWriteSQLLog = true, bool IsThrowEx = false)
        {
            _IsWriteSQLLog = IsWriteSQLLog;
            _IsThrowEx = IsThrowEx;
            SetProviderName(dbProvider);
            _strConn = ConnectString;
            SetConnProvider();
            // _IsEncode must be set before initObj, which reads it to decide whether the
            // connection string is decoded.
            _IsEncode = IsEncode;
            initObj();
        }

        private void initObj()
        {
            try
            {
                // An encoded string goes through the project's decoder first; the same resulting
                // string serves both connections.
                string ConnectString = _IsEncode ? Security.CryptoMemoryStream.getConnectString(_strConn) : _strConn;
                Conn = dataFactory.CreateConnection();
                Conn.ConnectionString = ConnectString;
                // The adapter reuses Cmd as its SelectCommand, so fills run on the same connection
                // and transaction as every other command.
                Cmd = Conn.CreateCommand();
                adapter = dataFactory.CreateDataAdapter();
                adapter.SelectCommand = Cmd;
                // LogConn and LogCmd exist only when logging is on, which is why every later use
                // of LogCmd is guarded by _IsWriteSQLLog.
                if (_IsWriteSQLLog)
                {
                    LogConn = dataFactory.CreateConnection();
                    LogConn.ConnectionString = ConnectString;
                    LogCmd = LogConn.CreateCommand();
                }
            }
            catch (DbException DBex)
            {
                WriteLog(DBex);
                // A setup DbException is logged and rethrown only when _IsThrowEx is set; any
                // other exception is logged and always rethrown.
                if (_IsThrowEx)
                    throw DBex;
            }
            catch (Exception ex)
            {
                DBilog.Error("init DataAccess Error", ex);
                throw;
            }
        }

        /// <summary>
        /// Commits the work before the log, then closes both connections; the next command reopens
        /// them and starts a fresh transaction. A connection that is closed, after a rollback or
        /// before any command, holds no transaction and is skipped.
        /// </summary>
        public override void Commit()
        {
            if (Cmd.Connection.State == System.Data.ConnectionState.Open)
                Tra.Commit();
            if (_IsWriteSQLLog && LogCmd.Connection.State == System.Data.ConnectionState.Open)
                LogTra.Commit();
            if (Cmd.Connection.State == System.Data.ConnectionState.Open)
                Cmd.Connection.Close();
            if (_IsWriteSQLLog && LogCmd.Connection.State == System.Data.ConnectionState.Open)
                LogCmd.Connection.Close();

            // Clearing the flags re-enables the Exec methods, which return early while a rollback
            // is recorded.
            _IsRollBack = false;
            _IsLogRollBack = false;
        }

        public override void RollBack()
        {
            // Acts once per unit of work: a second call, or a call before any command has begun
            // Tra, does nothing.
            if (!_IsRollBack && Tra!=null )
            {
                Exception e;
                // A failing Rollback is logged and swallowed so the log transaction is still
                // rolled back and both connections still close.
                try
                {
                    Tra.Rollback();
                }
                catch (Exception Ex)
                {
                    e = Ex;
                    WriteLog(e, "");
                }
                _IsRollBack = true;
                if (_IsWriteSQLLog && !_IsLogRollBack && LogTra!=null)
                {
                    try
                    {
                        LogTra.Rollback();
                    }
                    catch (Exception Ex)
                    {
                        e = Ex;
                        WriteLog(e, "");
                    }
                }
                // Set even when logging is off, recording that the log side is finished too.
                _IsLogRollBack = true;
                if (Cmd.Connection.State == System.Data.ConnectionState.Open)
                    Cmd.Connection.Close();
                if (_IsWriteSQLLog && LogCmd.Connection.State == System.Data.ConnectionState.Open)
                    LogCmd.Connection.Close();
            }
        }

        /// <summary>
        /// Opens only a Closed connection, then begins its transaction and attaches it to the
        /// command; an already open connection keeps its current transaction. The ref parameters
        /// write the new transaction back into the caller's field.
        /// </summary>
        private void OpenConnection(DbConnection Dbconn,ref DbTransaction Dbtra,ref DbCommand DbComm)
        {
            try
            {
                if (Dbconn.State == System.Data.ConnectionState.Closed)
                {
                Dbconn.Open();
                    Dbtra = Dbconn.BeginTransaction();
                    DbComm.Transaction = Dbtra;
                }
            }
            catch (DbException DBex)
            {
                WriteLog(DBex);
                if (_IsThrowEx)
                    throw DBex;
            }
        }

       

        public override void ExecAdapterFillByDT(string strSQL, DataTable dt, IDataParameter[] Paras = null)
        {
            if (_IsRollBack)
                return;

            try
            {
                // Opening here rather than in the constructor starts the transaction lazily at the
                // first command after construction, Commit or RollBack.
                OpenConnection(this.Conn, ref Tra, ref Cmd);
                if (_IsWriteSQLLog)
                    OpenConnection(this.LogConn, ref LogTra, ref LogCmd);

                // Cmd is shared by every call, so the previous statement's parameters must be
                // cleared before the new ones are added.
                adapter.SelectCommand.Parameters.Clear();
                adapter.SelectCommand.CommandText = strSQL;
                if (Paras != null)
                    adapter.SelectCommand.Parameters.AddRange(Paras);
                // Fill results are not passed to WriteSQLLog, unlike the other Exec methods.
                adapter.Fill(dt);

            }
            catch (DbException DBex)
            {
                // Rolling back first undoes the failed unit of work and makes later calls return
                // early.
                RollBack();
                WriteLog(DBex);
                if (_IsThrowEx)
                    throw DBex;
            }
        }

        public override DataTable ExecAdapterFill(string strSQL, IDataParameter[] Paras = null)
        {
            DataTable dt = new DataTable();
            // A failed or skipped fill returns an empty table rather than null.
            ExecAdapterFillByDT(strSQL, dt, Paras);
            return dt;
        }


        /// <summary>
        /// Returns 1 when the query yields at least one row, otherwise 0, and -1 after a rollback;
        /// the rows themselves are not read.
        /// </summary>
        public override int IsExist(string SQL, IDataParameter[] Paras = null)
        {
            int Nrow = 0;
            if (_IsRollBack)
                return -1;
            try
            {
                OpenConnection(this.Conn, ref Tra, ref Cmd);
                if (_IsWriteSQLLog)
                    OpenConnection(this.LogConn, ref LogTra, ref LogCmd);

                Cmd.Parameters.Clear();
                Cmd.CommandText = SQL;
                if (Paras != null)
                    Cmd.Parameters.AddRange(Paras);

                DbDataReader dr = Cmd.ExecuteReader();
                // Only HasRows is checked, so a zero-row result gives 0 and any number of rows
                // gives 1.
                if (dr.HasRows)
                    Nrow = 1;
                //一定要關掉，不然下面執行 nonquery會失敗
                dr.Close();
                //只將完整的執行結果寫進LOG
                if (_IsWriteSQLLog)
                {
                    LogCmd.Parameters.Clear();
                    // The log receives the main command's parameter collection, written only after
                    // the statement succeeded.
                    LogPara = Cmd.Parameters;
                    WriteSQLLog(Cmd, LogPara);
                }
            }
            catch (DbException ex)
            {
                RollBack();
                WriteLog(ex);
                if (_IsThrowEx)
                    throw ex;
            }

            return Nrow;
        }


        public override IDataReader ExecDataReader(string strSQL, IDataParameter[] Paras = null)
        {
            IDataReader dr = null;
            if (_IsRollBack)
                return dr;

            try
            {
                OpenConnection(this.Conn, ref Tra, ref Cmd);
                if (_IsWriteSQLLog)
                    OpenConnection(this.LogConn, ref LogTra, ref LogCmd);

                Cmd.Parameters.Clear();
                Cmd.CommandText = strSQL;
                if (Paras != null)
                    Cmd.Parameters.AddRange(Paras);
                // The reader is returned open on the transaction's connection; the caller must
                // close it before this object runs its next command, as IsExist does with its own
                // reader.
                dr = Cmd.ExecuteReader();
                if (_IsWriteSQLLog)
                {
                    LogCmd.Parameters.Clear();
                    LogPara = Cmd.Parameters;
                    WriteSQLLog(Cmd, LogPara);
                }

            }
            catch (DbException DBex)
            {
                RollBack();
                WriteLog(DBex);
                if (_IsThrowEx)
                    throw DBex;
            }
            // Null after a rollback, or after a DbException swallowed because _IsThrowEx is false.
            return dr;
        }

        public override int ExecSQLNonQuery(string strSQL, IDataParameter[] Paras = null)
        {
            // -1 marks a skipped or failed statement; otherwise it is the count ExecuteNonQuery
            // returns.
            int nRow = -1;
            if (_IsRollBack)
                return nRow;
            try
            {
                OpenConnection(this.Conn, ref Tra, ref Cmd);
                if (_IsWriteSQLLog)
                    OpenConnection(this.LogConn, ref LogTra, ref LogCmd);

                Cmd.Parameters.Clear();
                Cmd.CommandText = strSQL;
                if (Paras != null)
                    Cmd.Parameters.AddRange(Paras);
                nRow = Cmd.ExecuteNonQuery();
                if (_IsWriteSQLLog)
                {
                    LogCmd.Parameters.Clear();
                    LogPara = Cmd.Parameters;
                    WriteSQLLog(Cmd, LogPara);
                }
            }
            catch (DbException DBex)
            {
                RollBack();
                WriteLog(DBex);
                if (_IsThrowEx)
                    throw DBex;
            }
            return nRow;
        }

        public override object ExecSQLScalar(string strSQL, IDataParameter[] Paras = null)
        {
            object Scalar;
            if (_IsRollBack)
                return null;

            try
            {
                OpenConnection(this.Conn, ref Tra, ref Cmd);
                if (_IsWriteSQLLog)
                    OpenConnection(this.LogConn, ref LogTra, ref LogCmd);

                Cmd.Parameters.Clear();
                Cmd.CommandText = strSQL;
                if (Paras != null)
                    Cmd.Parameters.AddRange(Paras);
                // ExecuteScalar yields the first column of the first row, or null when there are
                // no rows, so null here does not by itself mean failure.
                Scalar = Cmd.ExecuteScalar();
                if (_IsWriteSQLLog)
                {
                    LogCmd.Parameters.Clear();
                    LogPara = Cmd.Parameters;
                    WriteSQLLog(Cmd, LogPara);
                }
                return Scalar;
            }
            catch (DbException DBex)
            {
                RollBack();
                WriteLog(DBex);
                if (_IsThrowEx)
                    throw DBex;
            }
            return null;
        }


        public override bool ExecSqlBulkCopy(DataTable srcDT, string descTableName, string[] srcColName, string[] descColName, bool IsThrowError = false, bool fireTriggers = false)
        {
            bool result = false;
            if (_IsRollBack)
                return false;
            // SqlBulkCopy needs SqlConnection and SqlTransaction, so any other provider gets false
            // without any work.
            if (_strProviderName != "System.Data.SqlClient")
                return false;

            // The bulk copy is enrolled in Tra, so its rows commit or roll back with the rest of
            // the unit of work.
            OpenConnection(this.Conn, ref Tra, ref Cmd);
            if (_IsWriteSQLLog)
                OpenConnection(this.LogConn, ref LogTra, ref LogCmd);

            SqlBulkCopy sqlbc;
            if (fireTriggers)
                sqlbc = new SqlBulkCopy((SqlConnection)this.Conn, SqlBulkCopyOptions.FireTriggers, (SqlTransaction)Tra);
            else
                sqlbc = new SqlBulkCopy((SqlConnection)this.Conn, SqlBulkCopyOptions.Default, (SqlTransaction)Tra);

            // Rows are sent in batches of 1000, and the whole copy may take at most 60 seconds.
            sqlbc.BatchSize = 1000;
            sqlbc.BulkCopyTimeout = 60;
            sqlbc.DestinationTableName = descTableName;
            //map every column by its own name when srcColName==null
            if (srcColName == null)
            {
                foreach (DataColumn dc in srcDT.Columns)
                    sqlbc.ColumnMappings.Add(dc.ColumnName, dc.ColumnName);
            }
            else
            {
                // Pairs are matched by index, so descColName must be at least as long as
                // srcColName.
                for (int i = 0; i < srcColName.Length; i++)
                    sqlbc.ColumnMappings.Add(srcColName[i], descColName[i]);
            }
            try
            {
                sqlbc.WriteToServer(srcDT);
                if (_IsWriteSQLLog)
                {
                    LogCmd.Parameters.Clear();
                    // No command text exists for a bulk copy, so the log gets a summary line with
                    // the table name and row count instead.
                    WriteSQLLog(null, null, string.Format("BUILK|Bulk TableName={0} RowCount={1}", descTableName, srcDT.Rows.Count));
                }
                result = true;
            }
            catch (DbException DBex)
            {

                RollBack();
                result = false;
                WriteLog(DBex);
                // IsThrowError can force a rethrow even when the instance otherwise swallows
                // errors.
                if (IsThrowError || _IsThrowEx) throw DBex;
            }
            finally
            {
                // The bulk copy object is closed on every path, including a rethrow.
                sqlbc.Close();
            }

            return result;
        }



        public override bool ExecSqlBulkCopy(DataTable srcDT, string descTableName, bool IsThrowError=false, bool fireTriggers = false)
        {
            // Maps every source column to a destination column of the same name.
            return this.ExecSqlBulkCopy(srcDT, descTableName, null, null, IsThrowError, fireTriggers);
        }

        protected override void RunBefore()
        {
            base.RunBefore();
            // Only the main connection is opened here; the log connection waits for an Exec
            // method.
            OpenConnection(Conn, ref Tra, ref Cmd);
        }

        protected override void RunError()
        {
            base.RunError();
            // A failure reported through the base hook undoes the whole unit of work.
            RollBack();
        }
    }
}

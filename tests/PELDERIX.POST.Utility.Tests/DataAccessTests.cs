/*
 * Exercises DataAccess and DataTransaction against the default configured database, using ?
 * placeholders for parameters. Tables are dropped and recreated by name and counted through fresh
 * DataAccess instances. Because tests share that database, the assembly attribute turns off
 * parallel test runs. Error handling is tested in two modes: by default failures return -1 and
 * fill Err, while other constructor flags make them throw or mark a transaction for rollback.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using Xunit;
using PELDERIX.POST.Utility;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELDERIX.POST.Utility.Tests
{
    public class DataAccessTests
    {
        /// <summary>
        /// Dropping before creating lets a test rerun on a database left over from an earlier run.
        /// The CREATE statement reports 0 affected rows.
        /// </summary>
        private static DataAccess NewTable(string table)
        {
            var da = new DataAccess();
            da.ExecSQLNonQuery("DROP TABLE IF EXISTS " + table);
            Assert.Equal(0, da.ExecSQLNonQuery("CREATE TABLE " + table + " (ID INTEGER, NAME TEXT, NOTE TEXT)"));
            return da;
        }

        private static int Count(string table)
        {
            // Counts through a new instance, so the result reflects what is stored rather than
            // work pending on the instance under test.
            return Convert.ToInt32(new DataAccess().ExecSQLScalar("SELECT COUNT(*) FROM " + table));
        }

        [Fact]
        public void DataAccessRunsStatementsAndReportsErrors()
        {
            var da = NewTable("DA_T");
            // AddParaNull with an empty string stores DBNull, while AddPara with an empty string
            // stores "". The assertions on the NOTE column check both cases.
            Assert.Equal(1, da.ExecSQLNonQuery("INSERT INTO DA_T VALUES (?, ?, ?)", new IDataParameter[] { da.AddPara("ID", 1), da.AddPara("NAME", "A"), da.AddParaNull("NOTE", "") }));
            Assert.Equal(1, da.ExecSQLNonQuery("INSERT INTO DA_T VALUES (?, ?, ?)", new IDataParameter[] { da.AddPara("ID", 2), da.AddPara("NAME", "B"), da.AddPara("NOTE", "") }));

            DataTable dt = da.ExecAdapterFill("SELECT * FROM DA_T ORDER BY ID");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("A", dt.Rows[0]["NAME"]);
            Assert.Equal(DBNull.Value, dt.Rows[0]["NOTE"]);
            Assert.Equal("", dt.Rows[1]["NOTE"]);
            Assert.Equal(2, Count("DA_T"));
            // IsExist returns 1 when the query finds a row and 0 when it finds none.
            Assert.Equal(1, da.IsExist("SELECT 1 FROM DA_T WHERE NAME = ?", new IDataParameter[] { da.AddPara("NAME", "B") }));
            Assert.Equal(0, da.IsExist("SELECT 1 FROM DA_T WHERE NAME = ?", new IDataParameter[] { da.AddPara("NAME", "C") }));

            using (IDataReader dr = da.ExecDataReader("SELECT NAME FROM DA_T WHERE ID = ?", new IDataParameter[] { da.AddPara("ID", 2) }))
            {
                Assert.True(dr.Read());
                Assert.Equal("B", dr.GetString(0));
            }

            // ExecSchemaTable returns the table's three columns with no rows.
            DataTable schema = da.ExecSchemaTable("DA_T");
            Assert.Equal(0, schema.Rows.Count);
            Assert.Equal(3, schema.Columns.Count);

            // By default a failing statement returns -1 and Err names the missing table. The
            // (true, true) constructor throws a DbException instead.
            Assert.Equal(-1, da.ExecSQLNonQuery("INSERT INTO NO_SUCH_TABLE VALUES (1)"));
            Assert.Contains("NO_SUCH_TABLE", da.Err);
            Assert.ThrowsAny<DbException>(() => new DataAccess(true, true).ExecSQLNonQuery("INSERT INTO NO_SUCH_TABLE VALUES (1)"));

            // Opening the connection and attaching a transaction to da.Command makes the next
            // statements run inside it. The failed statement returns -1 but does not undo the
            // earlier insert, so after Commit the count is 3.
            da.Command.Connection.Open();
            da.Command.Transaction = da.Command.Connection.BeginTransaction();
            Assert.Equal(1, da.ExecSQLNonQuery("INSERT INTO DA_T (ID) VALUES (3)"));
            Assert.Equal(-1, da.ExecSQLNonQuery("INSERT INTO NO_SUCH_TABLE VALUES (1)"));
            da.Command.Transaction.Commit();
            Assert.Equal(3, Count("DA_T"));

            // Choosing the Oracle provider yields an OracleConnection. Only its type is checked.
            Assert.Equal("OracleConnection", new DataAccess(DbProvider.Oracle, "Data Source=orcl", false).Command.Connection.GetType().Name);
        }

        [Fact]
        public void DataTransactionCommitsAndRollsBack()
        {
            NewTable("TR_T");
            var tr = new DataTransaction();
            tr.ExecSQLNonQuery("INSERT INTO TR_T (ID) VALUES (?)", new IDataParameter[] { tr.AddPara("ID", 1) });
            tr.ExecSQLNonQuery("INSERT INTO TR_T (ID) VALUES (?)", new IDataParameter[] { tr.AddPara("ID", 2) });
            tr.Commit();
            Assert.Equal(2, Count("TR_T"));

            // With (true, false), the first failure sets IsRollBack. After that, statements return
            // -1, scalars return null and the earlier insert of 3 is gone, so the count stays 2.
            // Commit clears the flag and the transaction accepts new work, which brings the count
            // to 3 after inserting 5.
            var failing = new DataTransaction(true, false);
            Assert.Equal(1, failing.ExecSQLNonQuery("INSERT INTO TR_T (ID) VALUES (3)"));
            Assert.Equal(-1, failing.ExecSQLNonQuery("INSERT INTO NO_SUCH_TABLE VALUES (1)"));
            Assert.True(failing.IsRollBack);
            Assert.Equal(-1, failing.ExecSQLNonQuery("INSERT INTO TR_T (ID) VALUES (4)"));
            Assert.Null(failing.ExecSQLScalar("SELECT COUNT(*) FROM TR_T"));
            Assert.Equal(2, Count("TR_T"));
            failing.Commit();
            Assert.False(failing.IsRollBack);
            Assert.Equal(1, failing.ExecSQLNonQuery("INSERT INTO TR_T (ID) VALUES (5)"));
            failing.Commit();
            Assert.Equal(3, Count("TR_T"));

            var undone = new DataTransaction();
            undone.ExecSQLNonQuery("DELETE FROM TR_T");
            // RollBack undoes the pending DELETE, so the three rows remain.
            undone.RollBack();
            Assert.Equal(3, Count("TR_T"));
        }

        [Fact]
        public void EncryptedPasswordsAreDecodedUnlessTheNameEndsInCnn()
        {
            // A named connection whose name ends in Cnn is used as configured, and it connects.
            Assert.True(new DataAccess("TESTCNN").TestConnect());

            // An inline connection string has its PWD value decrypted before it reaches the
            // connection, while the |AppPath| part is passed through.
            var da = new DataAccess(DbProvider.Odbc, "Driver=SQLite3;Database=|AppPath|/test.db;PWD=9S2BdfEaM6y9hGTrGAMiWw==");
            Assert.EndsWith("PWD=secret", da.Command.Connection.ConnectionString);
            Assert.True(da.TestConnect());

            // A PWD value that does not decrypt under the key makes the constructor throw
            // CryptographicException.
            Assert.Throws<CryptographicException>(() => new DataAccess(DbProvider.Odbc, "Driver=SQLite3;Database=|AppPath|/test.db;PWD=AAAAAAAAAAAAAAAAAAAAAA=="));
        }
    }
}

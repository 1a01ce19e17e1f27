/*
 * Checks each command-line argument as an identity or business number and inserts each accepted
 * one, with a timestamp, through one DataTransaction. The transaction commits only when at least
 * one insert succeeded. A separate DataAccess then lists every stored row, and the logger records
 * how many arguments were stored. The table is created first so the insert and the select both
 * have a target.
 */
using System;
using System.Data;
using PELDERIX.POST.Utility;
using PELDERIX.POST.Utility.Regular;

namespace PELDERIX.POST.Utility.Example
{
    /// <summary>
    /// 檢查參數中的身分證號、統編，將正確者存入資料庫後列出
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Logger log = Logs.getLogs();
            DataAccess da = new DataAccess();
            da.ExecSQLNonQuery("CREATE TABLE IF NOT EXISTS IDENTIFY_NO (ID_NO TEXT, CREATE_TIME TEXT)");

            DataTransaction tran = new DataTransaction();
            int inserted = 0;
            foreach (string id in args)
            {
                if (!IdentifyNo.IsIdentifyNo(id))
                {
                    Console.WriteLine("Refused: {0}", id);
                    continue;
                }
                // Each successful insert adds its affected-row count of 1 to inserted, so inserted
                // also decides at the Commit step whether anything is committed.
                inserted += tran.ExecSQLNonQuery("INSERT INTO IDENTIFY_NO (ID_NO, CREATE_TIME) VALUES (?, ?)",
                    new IDataParameter[] { tran.AddPara("ID_NO", id), tran.AddPara("CREATE_TIME", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) });
            }
            if (inserted > 0) tran.Commit();

            Console.WriteLine("Stored numbers:");
            foreach (DataRow row in da.ExecAdapterFill("SELECT ID_NO, CREATE_TIME FROM IDENTIFY_NO").Rows)
                Console.WriteLine("{0}  {1}", row["ID_NO"], row["CREATE_TIME"]);

            log.InfoFormat("Stored {0} of {1} numbers", inserted, args.Length);
        }
    }
}

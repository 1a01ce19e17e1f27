/*
 * Writes through each Logger method and a failing DataAccess statement, then shuts log4net down
 * and reads the day's log file from the Logs folder under the base directory. The file name is
 * built from the LogsName global property and the current date. The test expects every message,
 * the exception text and the ErrorCode marker written for the failed SQL.
 */
using System;
using System.IO;
using Xunit;
using PELDERIX.POST.Utility;

namespace PELDERIX.POST.Utility.Tests
{
    public class LogsTests
    {
        [Fact]
        public void LoggersAndFailedStatementsWriteToTheDatedLogFile()
        {
            Logger log = Logs.getLogs("LogsTests");
            log.Info("info line");
            log.Error("error line", new InvalidOperationException("boom"));
            log.InfoFormat("info {0}", "formatted");
            log.ErrorFormat("error {0}", "formatted");
            new DataAccess().ExecSQLNonQuery("SELECT * FROM NO_SUCH_LOG_TABLE");
            // Shutdown flushes and closes the appenders, so the file holds every line and can be
            // read before the assertions.
            log4net.LogManager.Shutdown();

            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", log4net.GlobalContext.Properties["LogsName"] + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            string text = File.ReadAllText(file);
            Assert.Contains("info line", text);
            Assert.Contains("error line", text);
            Assert.Contains("boom", text);
            Assert.Contains("info formatted", text);
            Assert.Contains("error formatted", text);
            Assert.Contains("ErrorCode：", text);
        }
    }
}

/*
 * Sets up log4net once per process and returns Logger wrappers around named log4net loggers. Each
 * getLogs overload first passes a name to SetLogsName, which, only while the static IsLoad flag is
 * still false, stores it in the log4net global property LogsName and runs default XML
 * configuration. Init then loads the configured log4net file and sets IsLoad. Because of that
 * order, only the first getLogs call decides LogsName; later calls change just the logger name.
 */
using System;
using System.IO;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using System.Configuration;

using log4net;
using log4net.Config;

namespace PELDERIX.POST.Utility
{
    /// <summary>
    /// log4net共用產生Log物件。
    /// 
    /// 應用程式必須在此檔案所屬類別庫專案【相同目錄中】之App.Config參考「log4net共用設定檔」
    /// 
    /// 使用範例：
    /// private Logger getLogger = Logs.getLogs();
    /// </summary>
    public class Logs
    {
        /// <summary>
        /// 判斷是否讀取過
        /// </summary>
        static bool IsLoad = false;
        /// <summary>
        /// Name last written to the LogsName global property; it stays empty until SetLogsName
        /// runs.
        /// </summary>
        static string _LogsName = string.Empty;

        /// <summary>
        /// 初始化Logging設定
        /// </summary>
        private static void Init()
        {
            // IsLoad is static and is set only at the end of this block, so the configuration
            // below runs on the first call and is skipped afterwards; from then on SetLogsName
            // also has no effect.
            if (!IsLoad)
            {
                string log4netFile = "";
                // Lookup order: the application's own log4netFile setting, then a log4netFile key
                // inside the config file named by CommonFile, and with neither key the standard
                // log4net section of the application config.
                if (ConfigurationManager.AppSettings["log4netFile"] != null)
                {
                    log4netFile = ConfigurationManager.AppSettings["log4netFile"].ToString();
                }
                else if (ConfigurationManager.AppSettings["CommonFile"] != null)
                {
                    // The CommonFile path is opened as a mapped config; if that file has no
                    // log4netFile key, no file is configured here.
                    string strConfigFile = ConfigurationManager.AppSettings["CommonFile"].ToString();

                    var configMap = new ExeConfigurationFileMap();
                    configMap.ExeConfigFilename = strConfigFile;
                    Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

                    // https://stackoverflow.com/questions/28533916/get-apps-setting-within-class-library
                    log4netFile = configuration.AppSettings.Settings["log4netFile"]?.Value;
                }
                else
                {
                    XmlConfigurator.Configure();
                }

                // An empty or missing path leaves in place whatever configuration has already run.
                if (!string.IsNullOrEmpty(log4netFile))
                {
                    // The |AppPath| token lets the setting name a file under the application base
                    // directory; ConfigureAndWatch also reloads the configuration when that file
                    // changes.
                    log4netFile = log4netFile.Replace("|AppPath|", AppDomain.CurrentDomain.BaseDirectory);
                    XmlConfigurator.ConfigureAndWatch(new FileInfo(log4netFile));
                }
                IsLoad = true;
            }
        }

        /// <summary>
        /// 設定Log的檔名，通常在是Winform，WebApp不需要使用此方法。
        /// 此方法在getLogs(string objName)之前執行之後，
        /// getLogs(string objName)的參數才會失效。
        /// </summary>
        /// <param name="LogsName"> Log檔名 </param>
        public static void SetLogsName(string LogsName)
        {
            // Only effective before Init has run; once IsLoad is true every later name is ignored.
            if (!IsLoad) {
                // An empty name falls back to the process friendly name with a trailing
                // .vshost.exe or .exe removed, e.g. Shop.exe gives Shop.
                if (string.IsNullOrEmpty(LogsName)) _LogsName = Regex.Replace(AppDomain.CurrentDomain.FriendlyName, ".vshost.exe$|.exe$", "");
                else _LogsName = LogsName;

                // The property is set before Configure below, so a configuration that reads it
                // already sees the name.
                log4net.GlobalContext.Properties["LogsName"] = _LogsName;
                XmlConfigurator.Configure();
            }
        }

        /// <summary>
        /// 取得相關物件的Log，自動建立名稱
        /// </summary>
        /// <param name="objName">物件的名稱，通常可帶入與物件相同的名稱。
        /// 如果這個參數是空白，而在事先使用SetLogsName設定檔名，
        /// 則以SetLogsName設定檔名為主。
        /// 兩個設定參數皆為空白，則以【系統目錄快照的應用程式名稱】為檔名。
        /// ex:User_20190101.log
        /// </param>
        /// <returns>傳回這個物件的Log</returns>
        public static Logger getLogs(string objName)
        {
            // objName is used twice: as the LogsName candidate (first call only) and as the logger
            // name, so getLogs("User") followed by getLogs("Order") logs to Order under a LogsName
            // of User.
            SetLogsName(objName);
            Init();
            ILog log = LogManager.GetLogger(objName);
            return new Logger(log);
        }

        /// <summary>
        /// 取得相關物件的Log，自動建立名稱
        /// </summary>
        /// <param name="objType">物件的型別。使用此方法固定以物件名稱做為Log檔名。
        /// ex:System.Windows.Forms.Button.Log
        /// </param>
        /// <returns>傳回這個物件的Log</returns>
        public static Logger getLogs(Type objType)
        {
            // The short type name (Button, not System.Windows.Forms.Button) goes to LogsName,
            // while the logger itself is named from the full type.
            SetLogsName(objType.Name);
            Init();
            ILog log = LogManager.GetLogger(objType);
            return new Logger(log);
        }        
        
        /// <summary>
        /// 取得AppSetting的LogsName值作為Log檔名。
        /// 若沒有參數使用則以應用程式檔名(exe)取代去除(.vshost.exe或.exe)。
        /// </summary>
        /// <returns>傳回這個物件的Log</returns>
        public static Logger getLogs()
        {
            string objName = string.Empty;
            // The LogsName app setting wins; otherwise the executable name is derived the same way
            // as in SetLogsName's empty-name fallback, so on a first call the logger name and
            // LogsName match.
            if (ConfigurationManager.AppSettings["LogsName"] != null)
                objName = ConfigurationManager.AppSettings["LogsName"].ToString();
            else
                objName = Regex.Replace(AppDomain.CurrentDomain.FriendlyName, ".vshost.exe$|.exe$", "");

            SetLogsName(objName);
            Init();
            return new Logger(LogManager.GetLogger(objName));
        }
    }
}

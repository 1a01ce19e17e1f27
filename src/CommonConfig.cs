/*
 * Reads application settings and opens the configuration that holds shared settings. GetConfig
 * returns an appSettings value, or null when the key is absent. GetCommonConfig opens the file
 * named by the CommonFile setting, returns null if that file does not exist, and falls back to the
 * executable's own configuration when CommonFile is not set.
 */
using System.Configuration;

namespace PELDERIX.POST.Utility
{
    /// <summary>
    /// This is CommonConfig class
    /// </summary>
    public class CommonConfig
    {
        /// <summary>
        /// 取得系統Config參數
        /// </summary>
        /// <param name="ConfigName"></param>
        /// <returns></returns>
        public static string GetConfig(string ConfigName)
        {

            string Config = ConfigurationManager.AppSettings[ConfigName];


            return Config;
            
        }

        public static System.Configuration.Configuration GetCommonConfig()
        {
            System.Configuration.Configuration CommonFileConfig;

            if (ConfigurationManager.AppSettings["CommonFile"] != null)
            {
                string cmnFile = ConfigurationManager.AppSettings["CommonFile"].ToString();

                // The file is checked before it is opened, so a CommonFile setting that points to
                // a missing file yields null, which callers must handle.
                if (System.IO.File.Exists(cmnFile))
                {
                    System.Configuration.ExeConfigurationFileMap fileMap = new System.Configuration.ExeConfigurationFileMap();
                    fileMap.ExeConfigFilename = cmnFile;
                    CommonFileConfig = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fileMap, System.Configuration.ConfigurationUserLevel.None);
                }
                else
                    CommonFileConfig = null;
            }
            else
                CommonFileConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);

            return CommonFileConfig;
        }
    }
}

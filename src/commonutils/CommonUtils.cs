/*
 * Persists the global settings to an encrypted file in the session target root and reads them
 * back, and prepares log4net at startup. StoreGlobalSetting and ReadGlobalSetting resolve the same
 * file name under DirectoryUtil.GetTargetRoot(targetSession) and go through PersistanceUtility.
 * Both log a warning on failure instead of throwing. configureLog4Net first rewrites the log file
 * path in the log4net XML configuration through fixLogFile and only then loads that configuration.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TsShareNet;
using BribeRo.datacontracts.subscriptions;
using com.quadaro.commons;

namespace BribeRo.commonutils
{
    public class CommonUtils
    {
        public const int CurrentVersion = 1;
        /// <summary>
        /// Serializes directory creation and the file write across concurrent StoreGlobalSetting
        /// calls within the process.
        /// </summary>
        private static readonly Object Lockkey = new Object();
        private const String GSettings = "Global.trk";
        public const String ServiceAppName = "QuadaRoAgentForms";

        /// <summary>
        /// Creates the session target root if it is gone, then writes the setting there; any
        /// exception is logged as a warning and not rethrown.
        /// </summary>
        public static void StoreGlobalSetting(GlobalSetting setting)
        {
            // verify that the directory is still there
            try
            {
                var targetRoot = DirectoryUtil.GetTargetRoot(DirectoryUtil.targetSession);
                lock (Lockkey)
                {
                    if (!Directory.Exists(targetRoot))
                    {
                        Directory.CreateDirectory(targetRoot);
                    }

                    var fileName = Path.Combine(DirectoryUtil.GetTargetRoot(DirectoryUtil.targetSession), GSettings);
                    PersistanceUtility.StoreObject(setting, fileName);
                }
                Log4NetHelper.LogInstance.Debug("global settings have been stored");
            }
            catch (Exception exc)
            {
                Log4NetHelper.LogInstance.WarnFormat("global settings could not be stored {0}", exc.Message);
            }
        }

        /// <summary>
        /// Starts from a new GlobalSetting, so a missing file or a failure before deserialization
        /// yields default settings rather than an exception. ReadObject fills the passed instance
        /// through its ref parameter; the as cast gives null if obj ends up holding another type.
        /// </summary>
        public static GlobalSetting ReadGlobalSetting()
        {
            Log4NetHelper.LogInstance.Debug("global settings will be read");

            var result = new GlobalSetting();
            try
            {
                var fileName = Path.Combine(DirectoryUtil.GetTargetRoot(DirectoryUtil.targetSession), GSettings);
                if (File.Exists(fileName))
                {
                    Object obj = result;
                    PersistanceUtility.ReadObject(ref obj, fileName);
                    result = obj as GlobalSetting;
                }
            }
            catch (Exception exc)
            {
                Log4NetHelper.LogInstance.WarnFormat("global settings will read error {0}", exc.Message);
            }
            return result;
        }

        /// <summary>
        /// Joins name and type with a pipe, e.g. name Alpha and type Beta give Alpha|Beta.
        /// </summary>
        public static String getComponentSignature(Component component)
        {
            return component.Name + @"|" + component.Type;
        }

        // after the initial attempt to fine tune the physical path of the log file, the
        // file will not be touch from setup. that is untiul the installer will be able 
        // to set the appropriate physical link
        private static void fixLogFile(String filename)
        {
            var programDataFolder = QuadaRoEnvironment.GetFolderPath(SpecialFolder.ProgramData);
            var currLogFile = System.IO.Path.Combine(programDataFolder, filename);
            if (System.IO.File.Exists(currLogFile))
            {
                var doc = XDocument.Load(currLogFile);
                var root = doc.Root;
                var appenders = root.Elements("appender");
                // Selects the appender whose name attribute is exactly RollingFileAppender;
                // SingleOrDefault throws if several match.
                var rollingfileappender = appenders.Where(e => e.Attribute("name").Value.Equals("RollingFileAppender")).SingleOrDefault();
                var fileElement = rollingfileappender.Element("file");
                var currValue = fileElement.Attribute("value").Value;
                var loggerFileInfo = new FileInfo(currValue);
                var logDirectory = DirectoryUtil.getLogDirectory();
                // Only the directory part is replaced and the file name is kept: C:\Old\agent.log
                // with log directory D:\Logs becomes D:\Logs\agent.log. The comparison is exact
                // and case-sensitive, and the file is saved only when it changes.
                if (!loggerFileInfo.DirectoryName.Equals(logDirectory))
                {
                    var newPath = System.IO.Path.Combine(logDirectory, loggerFileInfo.Name);
                    fileElement.SetAttributeValue("value", newPath);
                    doc.Save(currLogFile);
                }
            }
        }

        public static void configureLog4Net(String filename)
        {
            log4net.ILog log = null;
            try
            {
                // Must run before ConfigureFromFile so that log4net reads the corrected path.
                fixLogFile(filename);
                var programDataFolder = QuadaRoEnvironment.GetFolderPath(SpecialFolder.ProgramData);
                Log4NetHelper.ConfigureFromFile(programDataFolder, filename);

                log = Log4NetHelper.getLogInstance(typeof(CommonUtils));
                log.Debug("Logger loaded");
            }
            catch (Exception exc)
            {
                // log is set only after configuration succeeds, so failures in fixLogFile or
                // ConfigureFromFile are not logged here.
                if (log != null)
                {
                    log.Error(exc.Message, exc);
                }
            }
        }
    }
}

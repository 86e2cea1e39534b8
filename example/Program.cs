/*
 * Runs the library once from start to end. It copies the log4net config into ProgramData and lets
 * the agent load it. It then prints the folder layout of session 42 and one item, and stores and
 * reads back the global and session settings. Next it writes components.xml for a previous version
 * 1.1 (three components) and a current version 1.2 (two), and hands the current components to the
 * platform. Each step needs the folders made just before it: ProgramData before the copy, the
 * session folder before its setting, each version folder before its XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TsShareNet;
using BribeRo.commonutils;
using BribeRo.commonutils.subscriptions;
using BribeRo.datacontracts.subscriptions;
using QuadaRoNetworkLibrary.EasyLanguage;

namespace Example
{
    public class Program
    {
        public static void Main()
        {
            // setup leaves the log config in ProgramData; the agent moves its file into the Log folder and loads it
            const String logConfig = "log4net.config";
            var programData = QuadaRoEnvironment.GetFolderPath(SpecialFolder.ProgramData);
            // File.Copy throws DirectoryNotFoundException when the destination folder is missing,
            // so the folder is made first.
            Directory.CreateDirectory(programData);
            // Overwriting lets the program run again over an earlier copy.
            File.Copy(Path.Combine(DirectoryUtil.getProgramDirectory(), logConfig), Path.Combine(programData, logConfig), true);
            // Only the file name is passed. The tests expect the agent to point the appender's
            // file into the Log folder and rewrite the copy in ProgramData, so the next line reads
            // the path back from that copy.
            CommonUtils.configureLog4Net(logConfig);
            // The config must have an appender with a file element; XElement.Element returns null
            // otherwise, and the chain throws NullReferenceException.
            var logFile = XDocument.Load(Path.Combine(programData, logConfig)).Root.Element("appender").Element("file").Attribute("value").Value;
            Console.WriteLine("Log file: {0} (exists: {1})", logFile, File.Exists(logFile));

            // folder layout of one session, item and version
            const int sessionId = 42;
            // The name holds characters a Windows file name can't. By the tests' example "Trend
            // <Rider>: a/b" becoming "Trend _Rider__ a_b", its folder is "Trend _Rider__ Pro".
            const String itemName = "Trend <Rider>: Pro";
            Console.WriteLine("Session root: " + DirectoryUtil.GetTargetRoot(DirectoryUtil.targetSession));
            Console.WriteLine("Cache root:   " + DirectoryUtil.GetTargetRoot(DirectoryUtil.targetCache));
            Console.WriteLine("Log folder:   " + DirectoryUtil.getLogDirectory());
            // The tests expect the Session root joined with the id, here ".../Session/42".
            Console.WriteLine("Session:      " + DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, sessionId));
            var itemDir = DirectoryUtil.getItemDirectory(DirectoryUtil.targetSession, sessionId, itemName);
            Console.WriteLine("Item:         " + itemDir);
            // Version 1.1 plays the previous version that the later steps replace.
            var previousDir = DirectoryUtil.getVersionDirectory(DirectoryUtil.targetSession, sessionId, itemName, "1.1");
            var currentDir = DirectoryUtil.getVersionDirectory(DirectoryUtil.targetSession, sessionId, itemName, "1.2");
            Console.WriteLine("Version:      " + currentDir);

            // global and session settings
            CommonUtils.StoreGlobalSetting(new GlobalSetting() { LastSessionId = sessionId, LastUpdated = DateTime.Now });
            var global = CommonUtils.ReadGlobalSetting();
            Console.WriteLine("Global setting: last session {0}, updated {1}", global.LastSessionId, global.LastUpdated);
            // The session setting is written as Settings.trk inside this folder, so the folder
            // must exist first.
            Directory.CreateDirectory(DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, sessionId));
            VersionUtils.StoreSetting(sessionId, new LocalSetting() { SessionId = sessionId, DisableDailyDisplay = true, LastDatePendingItemShown = DateTime.Today });
            var setting = VersionUtils.ReadSetting(sessionId);
            Console.WriteLine("Session setting: session {0}, daily display disabled {1}, pending items shown {2:d}", setting.SessionId, setting.DisableDailyDisplay, setting.LastDatePendingItemShown);

            // components.xml of the previous and the current version
            var app = new Component() { name = "TrendRiderApp", whType = Services.WH_APPLICATION, ProgId = 101 };
            var indicator = new Component() { name = "TrendRiderIndicator", whType = 2, ProgId = 102 };
            var oldStrategy = new Component() { name = "TrendRiderStrategy", whType = 3, ProgId = 103 };
            // oldStrategy is only in the previous list, so it is the component the platform is
            // later told to delete.
            var previousComponents = new List<Component>() { app, indicator, oldStrategy };
            Directory.CreateDirectory(previousDir);
            VersionUtils.SerializeComponents(previousDir, previousComponents);
            Directory.CreateDirectory(currentDir);
            VersionUtils.SerializeComponents(currentDir, new List<Component>() { app, indicator });

            String importedDir;
            // The tests expect the folder of another version under itemDir that holds
            // components.xml, here 1.1. When there is none, the result is false and importedDir is
            // "".
            bool imported = VersionUtils.AreProductComponentsImported(itemDir, currentDir, out importedDir);
            if (imported)
            {
                Console.WriteLine("Imported version: " + importedDir);
            }
            // The components are read back from the XML in currentDir instead of reusing the list
            // above.
            var version = new Strategy() { Name = itemName, Number = "1.2", Directory = currentDir, Components = VersionUtils.DeserializeComponents(currentDir) };
            int appCount;
            // The boolean result is dropped; only the count is used. That gives 1 here, since only
            // app has type WH_APPLICATION.
            VersionUtils.ContainsTradingApp(version, out appCount);
            Console.WriteLine("Trading apps ({0}): {1}", appCount, String.Join(", ", VersionUtils.SerializeTradingAppComponents(version.Components)));
            foreach (var component in version.Components)
            {
                // A signature is name and whType, e.g. "TrendRiderIndicator|2".
                Console.WriteLine("Component: {0} (trading app: {1})", CommonUtils.getComponentSignature(component), VersionUtils.IsTradingApp(component));
            }

            // hand the new version's components to the platform and remove the one it lacks
            VersionUtils.UpdateDllPath(true, currentDir, version.Components);
            VersionUtils.UpdateBinaryVersion(true, "1.2.0.0", version.Components);
            VersionUtils.UpdateStrategyID(true, "5001", version.Components);
            VersionUtils.UpdateSubscriptionName(true, "Trend Rider Pro", version.Components);
            if (imported)
            {
                // Previous components whose name|whType signature is missing from the new list are
                // deleted. Here that is "TrendRiderStrategy|3", progId 103.
                VersionUtils.RemovePreviousComponents(true, VersionUtils.DeserializeComponents(importedDir), version.Components);
            }

            // only the current version's folder stays
            DirectoryUtil.RemovePreviousVersionDirectories(itemDir, currentDir);
            Console.WriteLine("Version folders left: " + String.Join(", ", Directory.GetDirectories(itemDir).Select(Path.GetFileName)));
        }
    }
}

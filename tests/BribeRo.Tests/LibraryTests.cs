/*
 * xUnit tests for the agent library. They point XDG_DATA_HOME at a fresh temp folder, so every
 * agent folder, setting file and log lands there instead of in the user's data. They check folder
 * naming, encrypted object files, where the global and session settings live, how log4net is
 * reconfigured, components.xml round trips, and the lookup of an imported version. Platform calls
 * are checked by capturing the lines the EasyLanguage stub prints to the console. Tests share
 * DataHome, the process-wide Console.Out and the log4net repository, so parallel runs are turned
 * off. Each test makes its own subfolders or clears what it reads.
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
using com.quadaro.commons;
using QuadaRoNetworkLibrary.EasyLanguage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BribeRo.Tests
{
    // the folders and log4net are process-wide: every test runs in this one class, one after another
    public class LibraryTests
    {
        /// <summary>
        /// A new GUID in 32-digit "N" form gives each run its own folder, so files left by earlier
        /// runs can't change results.
        /// </summary>
        private static readonly String DataHome = Path.Combine(Path.GetTempPath(), "BribeRo.Tests." + Guid.NewGuid().ToString("N"));

        static LibraryTests()
        {
            // On Unix, .NET takes LocalApplicationData from XDG_DATA_HOME, so the agent folders
            // resolve under DataHome. The static constructor runs before the first test instance
            // is made.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        }

        private static Component NewComponent(String name, int whType, int progId)
        {
            return new Component() { name = name, whType = whType, ProgId = progId };
        }

        private static String NewFolder(params String[] parts)
        {
            // CreateDirectory makes any missing parents and returns an existing folder without
            // error. FullName makes the result absolute for the equality asserts.
            return Directory.CreateDirectory(Path.Combine(DataHome, Path.Combine(parts))).FullName;
        }

        /// <summary>
        /// Swaps Console.Out for a StringWriter so the stub's printed calls can be inspected.
        /// </summary>
        private static String CaptureConsole(Action action)
        {
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                // Restoring in finally keeps later output on the real console even when the action
                // throws. In that case the exception propagates and no text is returned.
                Console.SetOut(previous);
            }
            return writer.ToString();
        }

        [Fact]
        public void FolderLayoutNestsSafeNamesBelowTheTargetRoots()
        {
            var agent = QuadaRoEnvironment.GetFolderPath(SpecialFolder.Agent);
            Assert.Equal(Path.Combine(agent, "Session"), DirectoryUtil.GetTargetRoot(DirectoryUtil.targetSession));
            Assert.Equal(Path.Combine(agent, "Cache"), DirectoryUtil.GetTargetRoot(DirectoryUtil.targetCache));
            Assert.Equal(DirectoryUtil.getLogDirectory(), DirectoryUtil.GetTargetRoot(DirectoryUtil.targetLog));
            // Any root name the agent doesn't know falls back to the agent folder itself.
            Assert.Equal(agent, DirectoryUtil.GetTargetRoot("Other"));

            // Worked example: " 1.2. " is trimmed and loses its trailing dot to become "1.2". Each
            // of '<', '>', ':' and '/' in the item becomes '_'.
            var version = DirectoryUtil.getVersionDirectory(DirectoryUtil.targetSession, 12, "Trend <Rider>: a/b", " 1.2. ");
            Assert.Equal(Path.Combine(agent, "Session", "12", "Trend _Rider__ a_b", "1.2"), version);

            // Session id 0 is rejected with a CriticalException even for the cache target.
            var error = Assert.Throws<CriticalException>(() => DirectoryUtil.getItemDirectory(DirectoryUtil.targetCache, 0, "item"));
            Assert.Equal("Session is missing", error.Message);
        }

        [Fact]
        public void RemovePreviousVersionDirectoriesKeepsOnlyTheCurrentVersion()
        {
            var product = NewFolder("remove", "product");
            NewFolder("remove", "product", "1.0");
            var current = NewFolder("remove", "product", "2.0");

            // The current folder is passed upper-cased, and 2.0 must still survive, so the match
            // is expected to ignore case.
            DirectoryUtil.RemovePreviousVersionDirectories(product, current.ToUpperInvariant());
            Assert.Equal(new[] { current }, Directory.GetDirectories(product));

            // A product folder that doesn't exist is expected to pass without an exception.
            DirectoryUtil.RemovePreviousVersionDirectories(Path.Combine(DataHome, "remove", "missing"), current);
        }

        [Fact]
        public void StoredObjectReadsBackEqualAndIsNotPlainText()
        {
            var file = Path.Combine(NewFolder("objects"), "object.trk");
            PersistanceUtility.StoreObject(new GlobalSetting() { LastSessionId = 4321, LastUpdated = new DateTime(2026, 3, 4) }, file);
            // The stored file is encrypted, so the id can't show up as plain XML text.
            Assert.DoesNotContain("4321", File.ReadAllText(file));

            // ReadObject takes the target type from obj, so it must be an instance of the stored
            // type.
            Object obj = new GlobalSetting();
            PersistanceUtility.ReadObject(ref obj, file);
            Assert.Equal(4321, ((GlobalSetting)obj).LastSessionId);
            Assert.Equal(new DateTime(2026, 3, 4), ((GlobalSetting)obj).LastUpdated);

            Object nothing = null;
            // With a null obj, the type can't be read, and NullReferenceException is expected.
            Assert.Throws<NullReferenceException>(() => PersistanceUtility.ReadObject(ref nothing, file));
            Assert.Throws<FileNotFoundException>(() => PersistanceUtility.ReadObject(ref obj, file + ".missing"));
        }

        [Fact]
        public void GlobalSettingIsStoredInTheSessionRoot()
        {
            var root = DirectoryUtil.GetTargetRoot(DirectoryUtil.targetSession);
            if (Directory.Exists(root))
            {
                // The Session root is cleared so the first read finds no Global.trk and yields a
                // default setting with id 0.
                Directory.Delete(root, true);
            }
            Assert.Equal(0, CommonUtils.ReadGlobalSetting().LastSessionId);

            CommonUtils.StoreGlobalSetting(new GlobalSetting() { LastSessionId = 9 });
            Assert.True(File.Exists(Path.Combine(root, "Global.trk")));
            Assert.Equal(9, CommonUtils.ReadGlobalSetting().LastSessionId);
        }

        [Fact]
        public void SessionSettingIsStoredInTheSessionFolderAndDefaultsOtherwise()
        {
            // StoreSetting writes into the session folder, so the folder is made first.
            var sessionDir = Directory.CreateDirectory(DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, 5)).FullName;
            VersionUtils.StoreSetting(5, new LocalSetting() { SessionId = 5, DisableDailyDisplay = true });
            Assert.True(File.Exists(Path.Combine(sessionDir, "Settings.trk")));
            var stored = VersionUtils.ReadSetting(5);
            Assert.Equal(5, stored.SessionId);
            Assert.True(stored.DisableDailyDisplay);

            // Session 6 has no folder and 0 is the missing-session id. Both are expected to give a
            // default LocalSetting rather than throw, unlike getItemDirectory.
            foreach (var sessionId in new[] { 6, 0 })
            {
                var setting = VersionUtils.ReadSetting(sessionId);
                Assert.Equal(0, setting.SessionId);
                Assert.False(setting.DisableDailyDisplay);
                Assert.Equal(DateTime.MinValue, setting.LastDatePendingItemShown);
            }
        }

        [Fact]
        public void ConfigureLog4NetMovesTheLogFileIntoTheLogFolderAndLoadsTheConfig()
        {
            var programData = QuadaRoEnvironment.GetFolderPath(SpecialFolder.ProgramData);
            Directory.CreateDirectory(programData);
            // A config with no appender is loaded first; configuring must cope without a file
            // element to move.
            File.WriteAllText(Path.Combine(programData, "plain.config"), "<log4net><root><level value=\"DEBUG\" /></root></log4net>");
            CommonUtils.configureLog4Net("plain.config");

            var config = Path.Combine(programData, "agent.config");
            // The appender's file points outside the agent's folders so the move into the Log
            // folder can be seen.
            File.WriteAllText(config,
                "<log4net><appender name=\"RollingFileAppender\" type=\"log4net.Appender.RollingFileAppender\">" +
                "<file value=\"" + Path.Combine(DataHome, "elsewhere", "agent.log") + "\" />" +
                "<layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%message%newline\" /></layout>" +
                "</appender><root><level value=\"DEBUG\" /><appender-ref ref=\"RollingFileAppender\" /></root></log4net>");
            CommonUtils.configureLog4Net("agent.config");
            Log4NetHelper.LogInstance.Info("after configure");

            var logFile = Path.Combine(DirectoryUtil.getLogDirectory(), "agent.log");
            // The config file in ProgramData itself is expected to hold the new path, keeping the
            // file name "agent.log".
            Assert.Equal(logFile, XDocument.Load(config).Root.Element("appender").Element("file").Attribute("value").Value);
            // FileShare.ReadWrite is needed because the rolling appender still holds the log open
            // for writing.
            using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var text = reader.ReadToEnd();
                // "Logger loaded" is expected to be written by configureLog4Net itself, and the
                // second line by the logger afterwards.
                Assert.Contains("Logger loaded", text);
                Assert.Contains("after configure", text);
            }
        }

        [Fact]
        public void ComponentSignatureIsNameAndType()
        {
            // ProgId 30 is left out of the signature.
            Assert.Equal("Rider|3", CommonUtils.getComponentSignature(NewComponent("Rider", 3, 30)));
        }

        [Fact]
        public void TradingAppsAreTheApplicationComponents()
        {
            var version = new Strategy();
            version.Components.Add(NewComponent("Indicator", 2, 20));
            // One indicator of type 2 alone is not a trading app.
            Assert.False(VersionUtils.ContainsTradingApp(version));

            version.Components.Add(NewComponent("App1", Services.WH_APPLICATION, 1));
            version.Components.Add(NewComponent("App2", Services.WH_APPLICATION, 2));
            int count;
            Assert.True(VersionUtils.ContainsTradingApp(version, out count));
            Assert.Equal(2, count);
            Assert.True(VersionUtils.ContainsTradingApp(version));
            Assert.True(VersionUtils.IsTradingApp(version.Components[1]));
            Assert.False(VersionUtils.IsTradingApp(version.Components[0]));
            // Names come back in list order, only for components of type WH_APPLICATION.
            Assert.Equal(new[] { "App1", "App2" }, VersionUtils.SerializeTradingAppComponents(version.Components));
        }

        [Fact]
        public void ComponentsXmlReadsBackWhatWasWritten()
        {
            var folder = NewFolder("xml", "1.0");
            VersionUtils.SerializeComponents(folder, new List<Component>() { NewComponent("App", Services.WH_APPLICATION, 7), NewComponent("Indicator", 2, 8) });

            var components = VersionUtils.DeserializeComponents(folder);
            // Components read back in the order written, with their progIds.
            Assert.Equal(new[] { "App|" + Services.WH_APPLICATION, "Indicator|2" }, components.Select(CommonUtils.getComponentSignature));
            Assert.Equal(new[] { 7, 8 }, components.Select(c => c.ProgId));
            // A folder without components.xml gives an empty list, not an exception.
            Assert.Empty(VersionUtils.DeserializeComponents(NewFolder("xml", "empty")));
        }

        [Fact]
        public void ImportedVersionIsTheFirstOtherVersionHoldingComponentsXml()
        {
            var product = NewFolder("imported");
            var folders = new[] { "1.0", "2.0", "3.0", "4.0" }.Select(v => NewFolder("imported", v)).ToArray();
            foreach (var folder in folders.Take(3))
            {
                // Versions 1.0 to 3.0 get a components.xml; 4.0 stays without one.
                VersionUtils.SerializeComponents(folder, new List<Component>());
            }
            String imported;
            // With 3.0 as the current folder, it is excluded. The expected answer is 2.0, not 1.0,
            // though both hold the file.
            Assert.True(VersionUtils.AreProductComponentsImported(product, folders[2], out imported));
            Assert.Equal(folders[1], imported);
            NewFolder("bare", "1.0");
            Assert.False(VersionUtils.AreProductComponentsImported(NewFolder("bare"), folders[2], out imported));
            // When no version holds components.xml, the result is false and the out value is "",
            // not null.
            Assert.Equal("", imported);

            var versions = new List<Strategy>()
            {
                new Strategy() { Number = "missing", Directory = Path.Combine(product, "missing") },
                new Strategy() { Number = "4.0", Directory = folders[3] },
                new Strategy() { Number = "1.0", Directory = folders[0] },
                new Strategy() { Number = "2.0", Directory = folders[1] }
            };
            Strategy version;
            // The list overload skips the missing folder and 4.0, which has no XML. It returns the
            // first remaining entry in list order, 1.0.
            Assert.True(VersionUtils.AreProductComponentsImported(versions, out version));
            Assert.Equal("1.0", version.Number);
            // Only entries without components.xml remain, so the result is false and version is
            // null.
            Assert.False(VersionUtils.AreProductComponentsImported(versions.Take(2).ToList(), out version));
            Assert.Null(version);
        }

        [Fact]
        public void UpdateCallsHandEveryComponentToThePlatform()
        {
            var components = new List<Component>() { NewComponent("App", Services.WH_APPLICATION, 11), NewComponent("Indicator", 2, 12) };
            var output = CaptureConsole(() =>
            {
                VersionUtils.UpdateDllPath(true, "/versions/1.0", components);
                VersionUtils.UpdateBinaryVersion(true, "1.0.0.3", components);
                VersionUtils.UpdateStrategyID(true, "501", components);
                // Even with false as the first argument, the tests expect the call to reach the
                // platform.
                VersionUtils.UpdateSubscriptionName(false, "Trend Rider", components);
            });

            foreach (var call in new[] { "SetDllPath {0}: " + Path.Combine("/versions/1.0", "Content"), "SetBinaryVersion {0}: 1.0.0.3", "SetStrategyID {0}: 501", "SetSubscriptionName {0}: Trend Rider" })
            {
                // Each call must print one line for each component, with its name, whType and
                // progId.
                Assert.Contains(String.Format(call, "App whType=" + Services.WH_APPLICATION + " progId=11"), output);
                Assert.Contains(String.Format(call, "Indicator whType=2 progId=12"), output);
            }
        }

        [Fact]
        public void RemovePreviousComponentsDeletesOnlyThoseTheNewListLacks()
        {
            var previous = new List<Component>() { NewComponent("App", 1, 21), NewComponent("Indicator", 2, 22), NewComponent("Old", 3, 23) };
            // Only "App|1" matches by name and whType. Indicator changes type 2 to 4, so its
            // previous entry counts as removed even though the name is kept.
            var current = new List<Component>() { NewComponent("App", 1, 31), NewComponent("Indicator", 4, 32) };
            var output = CaptureConsole(() => VersionUtils.RemovePreviousComponents(true, previous, current));

            // Trim drops the '\r' left by splitting on '\n' where lines end in "\r\n".
            var deleted = output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Where(l => l.StartsWith("DeleteAnalysisTechnique")).Select(l => l.Trim());
            // Deletions use the previous list's progIds, 22 and 23, not the new ones.
            Assert.Equal(new[] { "DeleteAnalysisTechnique whType=2 progId=22", "DeleteAnalysisTechnique whType=3 progId=23" }, deleted);
        }

        [Fact]
        public void AssociatedProductsAreIdentifiedByName()
        {
            var product = new AssociatedProduct() { Name = "Rider", Association = AssociationType.Subscription };
            var same = new AssociatedProduct() { Name = "Rider", Association = AssociationType.Trial };
            // Equality looks at Name only; the differing Association is ignored.
            Assert.Equal(product, same);
            // Equal hash codes keep equal products together in hashed collections such as HashSet.
            Assert.Equal(product.GetHashCode(), same.GetHashCode());
            Assert.NotEqual(product, new AssociatedProduct() { Name = "Other" });
        }
    }
}

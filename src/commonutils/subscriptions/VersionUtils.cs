/*
 * Static helpers for product versions and their components. Components count as trading apps when
 * whType equals Services.WH_APPLICATION. Per-session LocalSetting values are saved to and loaded
 * from a settings file in the session directory. A version's component list goes to and from a
 * components.xml file, and that same file marks which version directory is already imported. The
 * Update methods map each component to an ELProgramItem (name, whType, progId) and hand the list
 * to an Import call. Every Import-based method holds a lock on typeof(Import), so none of them
 * runs at the same time as another.
 */
namespace BribeRo.commonutils.subscriptions
{
	using com.quadaro.commons;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;
	using BribeRo.datacontracts.subscriptions;
	using QuadaRoNetworkLibrary.EasyLanguage;
	using DC = BribeRo.datacontracts.subscriptions;


	public class VersionUtils
	{
        #region static methods

        /// <summary>
        /// File name joined to the session directory by both StoreSetting and ReadSetting, so both
        /// always address the same file.
        /// </summary>
        const string LSettings = "Settings.trk";

        /// <summary>
        /// Only StoreSetting takes this lock, so two writes never overlap; ReadSetting does not
        /// take it and can run during a write.
        /// </summary>
        private static readonly object Lockkey = new object();
		public static bool IsTradingApp(DC.Component app)
		{
			return app.whType == Services.WH_APPLICATION;
		}

		/// <summary>
		/// An empty Components list gives false; a null list throws.
		/// </summary>
		public static bool ContainsTradingApp(Strategy version)
		{
			return version.Components.Any(x => x.whType == Services.WH_APPLICATION);
		}

		/// <summary>
		/// For three components of which two have whType WH_APPLICATION, count is 2 and the result
		/// is true; with none, count is 0 and the result is false.
		/// </summary>
		public static bool ContainsTradingApp(Strategy version, out int count)
		{
			count = version.Components.Count(x => x.whType == Services.WH_APPLICATION);
			return count > 0;
		}

        /// <summary>
        /// The path comes from the session directory of DirectoryUtil.targetSession for sessionId.
        /// Any failure is logged as a warning and swallowed, so the caller cannot tell whether the
        /// write happened.
        /// </summary>
        public static void StoreSetting(int sessionId, LocalSetting setting)
        {
            lock (Lockkey)
            {
                try
                {
                    string settingsFile = Path.Combine(DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, sessionId), LSettings);
                    PersistanceUtility.StoreObject(setting, settingsFile);
                    Log4NetHelper.LogInstance.Debug("settings has been stored");
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.WarnFormat("settings coult not be stored {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns defaults (daily display enabled, SessionId 0, LastDatePendingItemShown at
        /// DateTime.MinValue) when the file is missing or reading fails. SessionId is not taken
        /// from the sessionId argument.
        /// </summary>
        public static LocalSetting ReadSetting(int sessionId)
        {
            Log4NetHelper.LogInstance.Debug("settings will be read");
            LocalSetting setting = new LocalSetting()
            {
                DisableDailyDisplay = false,  
                SessionId = 0,
                LastDatePendingItemShown = DateTime.MinValue
            };
            try
            {
                string settingsFile = Path.Combine(DirectoryUtil.getSessionDirectory(DirectoryUtil.targetSession, sessionId), LSettings);
                if (File.Exists(settingsFile))
                {
                    // ReadObject takes a ref object, so the defaults are passed in boxed as object
                    // and cast back afterwards.
                    object objSetting = setting;
                    PersistanceUtility.ReadObject(ref objSetting, settingsFile);
                    // If ReadObject leaves an object that is not a LocalSetting, the as cast
                    // yields null and the method returns null.
                    setting = objSetting as LocalSetting;
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.WarnFormat("Error reading setting, ex: {0}", ex.Message);
            }
            return setting;
        }

        /// <summary>
        /// Checks sibling version folders under productDirectory, highest name first, skipping
        /// versionDirectory itself. The first folder holding components.xml wins, and its full path
        /// is returned in versionImported. The result is false with an empty string when the
        /// product directory is missing or no folder matches.
        /// </summary>
        public static bool AreProductComponentsImported(string productDirectory, string versionDirectory, out string versionImported)
        {
            bool result = false;
            versionImported = "";

            if (Directory.Exists(productDirectory))
            {
                String[] directories = Directory.GetDirectories(productDirectory);
                // Ordering uses the default string comparer, so it is not numeric: "2.9" sorts
                // above "2.10" because '9' follows '1'.
                var decreasingDirs = directories.OrderByDescending(c => c);
                foreach (var dir in decreasingDirs)
                {
                    // The match is an exact string comparison, so versionDirectory must have the
                    // same form as GetDirectories returns (productDirectory joined with the folder
                    // name) to be skipped.
                    if (dir != versionDirectory && Directory.Exists(dir))
                    {
                        result = Directory.GetFiles(dir, "components.xml").Length > 0;
                        if (result)
                        {
                            versionImported = dir;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks versions in list order with no exclusion, and returns the first whose Directory
        /// exists and holds components.xml; otherwise false and null.
        /// </summary>
        public static bool AreProductComponentsImported(List<Strategy> versions, out Strategy versionImported)
        {
            bool result = false;
            versionImported = null;
            foreach (Strategy version in versions)
            {
                if (Directory.Exists(version.Directory))
                {
                    result = Directory.GetFiles(version.Directory, "components.xml").Length > 0;
                    if (result)
                    {
                        versionImported = version;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the names of trading-app components, or an empty array when there are none. If
        /// an exception occurs, such as a null list, it is logged and the result is null.
        /// </summary>
        public static string[] SerializeTradingAppComponents(List<Component> components)
        {
            try
            {
                List<Component> svcs = components.Where(x => x.whType == Services.WH_APPLICATION).ToList();
                return svcs.Select(x => x.Name).ToArray();
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error serializing trading app components", ex);
                Trace.TraceError("Error serializing trading app components", ex);
            }
            return null;
        }

        /// <summary>
        /// Writes the list as UTF-8 XML into path/components.xml, replacing any earlier file. That
        /// file is what DeserializeComponents and AreProductComponentsImported look for. Errors are
        /// logged and swallowed.
        /// </summary>
        public static void SerializeComponents(string path, List<Component> components)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<Component>));
                String filename = Path.Combine(path, "components.xml");
                using (XmlTextWriter writer = new XmlTextWriter(filename, Encoding.UTF8))
                {
                    serializer.Serialize(writer, components);
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error serializing components", ex);
                Trace.TraceError("Error serializing components", ex);
            }
        }

        /// <summary>
        /// Never returns null: a missing file or a failed read gives an empty list.
        /// </summary>
        public static List<Component> DeserializeComponents(string path)
        {
            List<Component> components = null;
            try
            {
                String filename = Path.Combine(path, "components.xml");
                if(File.Exists(filename) )
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<Component>));
                    using (XmlTextReader reader = new XmlTextReader(filename))
                    {
                        // Prohibiting DTDs and clearing the resolver stop the reader from
                        // processing DTDs or fetching external resources named in the file.
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        reader.XmlResolver = null;
                        components = serializer.Deserialize(reader) as List<Component>;
                    }
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogInstance.Error("Error deserializing components", ex);
                Trace.TraceError("Error deserializing components", ex);
            }
            if (components == null)
                components = new List<Component>();
            return components;
        }

        /// <summary>
        /// Registers the Content subfolder of path as the DLL location for every given component.
        /// For path "v1" the value passed is "v1\Content".
        /// </summary>
        public static void UpdateDllPath(bool forceCleanup, string path, List<Component> components)
        {
            lock (typeof(Import))
            {
                Import import = new Import();
                try
                {
                    string dllPath = Path.Combine(path, "Content");
                    Services.ELProgramItems programs = null;
                    Services services = null;
                    // The locks are taken in the order Import, ELProgramItems, Services here and
                    // in each of the other Update methods, so these methods cannot deadlock on one
                    // another.
                    lock (typeof(Services.ELProgramItems))
                    {
                        programs = new Services.ELProgramItems();
                        services = new Services();
                        lock (typeof(Services))
                        {
                            foreach (var component in components)
                            {
                                // Maps Name to name, Type to whType and ProgId to progId; the
                                // other Update methods use the same mapping.
                                var program = new Services.ELProgramItem()
                                {
                                    name = component.Name,
                                    whType = component.Type,
                                    progId = component.ProgId
                                };
                                programs.items.Add(program);
                            }
                        }
                    }

                    import.SetDllPath(services, programs, dllPath);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error("Error updating DLL path for Version", ex);
                    Trace.TraceError("Error updating DLL path for Version", ex);
                }
                finally
                {
                    if (forceCleanup)
                    {
                        import = null;
                    }
                }
            }
        }


        /// <summary>
        /// Builds the same program list as UpdateDllPath and passes binaryVersion to
        /// Import.SetBinaryVersion; errors are logged and swallowed.
        /// </summary>
        public static void UpdateBinaryVersion(bool forceCleanup, string binaryVersion, List<Component> components)
        {
            lock (typeof(Import))
            {
                Import import = new Import();
                try
                {
                    Services.ELProgramItems programs = null;
                    Services services = null;
                    lock (typeof(Services.ELProgramItems))
                    {
                        programs = new Services.ELProgramItems();
                        services = new Services();
                        lock (typeof(Services))
                        {
                            foreach (var component in components)
                            {
                                var program = new Services.ELProgramItem()
                                {
                                    name = component.Name,
                                    whType = component.Type,
                                    progId = component.ProgId
                                };
                                programs.items.Add(program);
                            }
                        }
                    }

                    import.SetBinaryVersion(services, programs, binaryVersion);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error("Error updating Binary Version for Version", ex);
                    Trace.TraceError("Error updating Binary Version for Version", ex);
                }
                finally
                {
                    if (forceCleanup)
                    {
                        import = null;
                    }
                }
            }

        }

        /// <summary>
        /// removes from previous components that are not in components collection
        /// </summary>
        public static void RemovePreviousComponents(bool forceCleanup, List<Component> prevComponents, List<Component> components)
        {
            // Components are matched on name and whType, but deletion uses the old component's
            // whType and ProgId. An exception stops the loop, so components after the failing one
            // are not deleted.
            lock (typeof(Import))
            {
                Import import = new Import();
                string msg;
                try
                {
                    foreach (var component in prevComponents)
                    {
                        // With previous {A,1},{B,2} and current {A,1},{B,3}, B is deleted because
                        // its whType differs, while A stays.
                        if (!components.Any(c => c.name.Equals(component.name) && c.whType.Equals(component.whType)))
                        {
                            // msg is reset before each call; its returned text is not read
                            // afterwards.
                            msg = "";
                            import.DeleteAnalysisTechnique(component.whType, component.ProgId, ref msg);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error("Error Removing component {0}:{1}:{2}",ex);
                }
                finally
                {
                    if (forceCleanup)
                    {
                        import = null;
                    }
                }
            }
        }


        /// <summary>
        /// Same program list as the other Update methods, passed to Import.SetStrategyID; errors
        /// are logged and swallowed.
        /// </summary>
        public static void UpdateStrategyID(bool forceCleanup, string strategyID, List<Component> components)
        {
            lock (typeof(Import))
            {
                Import import = new Import();
                try
                {
                    Services.ELProgramItems programs = null;
                    Services services = null;
                    lock (typeof(Services.ELProgramItems))
                    {
                        programs = new Services.ELProgramItems();
                        services = new Services();
                        lock (typeof(Services))
                        {
                            foreach (var component in components)
                            {
                                var program = new Services.ELProgramItem()
                                {
                                    name = component.Name,
                                    whType = component.Type,
                                    progId = component.ProgId
                                };
                                programs.items.Add(program);
                            }
                        }
                    }

                    import.SetStrategyID(services, programs, strategyID);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error("Error updating Strategy ID for Version", ex);
                    Trace.TraceError("Error updating Strategy ID for Version", ex);
                }
                finally
                {
                    if (forceCleanup)
                    {
                        import = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same program list again, passed to Import.SetSubscriptionName; errors are logged and
        /// swallowed.
        /// </summary>
        public static void UpdateSubscriptionName(bool forceCleanup, string subscriptionName, List<Component> components)
        {
            lock (typeof(Import))
            {
                Import import = new Import();
                try
                {
                    Services.ELProgramItems programs = null;
                    Services services = null;
                    lock (typeof(Services.ELProgramItems))
                    {
                        programs = new Services.ELProgramItems();
                        services = new Services();
                        lock (typeof(Services))
                        {
                            foreach (var component in components)
                            {
                                var program = new Services.ELProgramItem()
                                {
                                    name = component.Name,
                                    whType = component.Type,
                                    progId = component.ProgId
                                };
                                programs.items.Add(program);
                            }
                        }

                    }

                    import.SetSubscriptionName(services, programs, subscriptionName);
                }
                catch (Exception ex)
                {
                    Log4NetHelper.LogInstance.Error("Error updating Subscription Name for Version", ex);
                    Trace.TraceError("Error updating Subscription Name for Version",ex);
                }
                finally
                {
                    if (forceCleanup)
                    {
                        import = null;
                    }
                }
            }
        }
        #endregion
    }
}

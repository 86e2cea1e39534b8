/*
 * Builds the agent's storage paths from QuadaRoEnvironment special folders and removes outdated
 * program version folders. GetTargetRoot maps a target key to a folder below the agent directory.
 * The session, item and version helpers each extend the previous level's path by one decorated
 * segment, so they share the same root and the same session check.
 * RemovePreviousVersionDirectories works on its own, on a product folder passed in by the caller.
 */
using System;
using System.Diagnostics;
using System.IO;

using TsShareNet;
using QuadaRoNetworkLibrary;

namespace BribeRo.commonutils
{
    public class DirectoryUtil
    {
        private const String STR_SessionIsMissing = "Session is missing";

        // related to directory structure
        protected const String rootDirectory = "TradingApp Store";
        protected const String itemsDirectory = "Items";
        protected const String cacheDirectory = "Cache";
        protected const String logDirectory = "Log";

        /// <summary>
        /// Target keys recognised by GetTargetRoot; any other string resolves to the agent
        /// directory itself.
        /// </summary>
        public const String targetSession = "Session";
        public const String targetCache = "Cache";
        public const String targetLog = "Log";
        public const String targetTransactions = @"Cache\Transactions";

        private static String m_ProgramDirectory;

        /// <summary>
        /// Recursively deletes every direct subdirectory of prodDir whose full path differs from
        /// currVersionDir, ignoring case. currVersionDir must therefore be a full path in the form
        /// Directory.GetDirectories returns. Example: subfolders C:\P\v1 and C:\P\v2 with
        /// currVersionDir c:\p\V2 remove only v1. A missing prodDir does nothing.
        /// </summary>
        public static void RemovePreviousVersionDirectories(String prodDir, String currVersionDir)
        {
            Debug.WriteLine("pgm Directry " + prodDir);
            Debug.WriteLine("new pgm folder "+ currVersionDir);
            if (Directory.Exists(prodDir))
            {
                String[] subDirs = Directory.GetDirectories(prodDir);
                foreach (var subDir in subDirs)
                {
                    if (subDir.ToLower() != currVersionDir.ToLower())
                    {
                        Debug.WriteLine("Removing folder "+ subDir);
                        Directory.Delete(subDir, true);
                    }
                    else
                    {
                        Debug.WriteLine("Dont delete current folder " + subDir);
                    }
                }
            }
        }

        public static String getProgramDirectory()
        {
            return QuadaRoEnvironment.GetFolderPath(SpecialFolder.ProgramX86);
        }

        public static String getLogDirectory()
        {
            return QuadaRoEnvironment.GetFolderPath(SpecialFolder.Log);
        }

        // session directory = ... \SessionXXXX\
        public static String getSessionDirectory(String target, int sessionID)
        {
            // Rejects zero and negative IDs before any path is built, so the item and version
            // helpers fail the same way.
            if (sessionID <= 0)
            {
                throw new CriticalException(STR_SessionIsMissing);
            }

            String TargetRoot = GetTargetRoot(target);
            // The numeric ID goes through CreateDecoratedPathNameEx rather than being used as the
            // raw number.
            String sessionDir = Path.Combine(TargetRoot, sessionID.ToString().CreateDecoratedPathNameEx());

            return sessionDir;
        }

        // item directory = ... \Session0000\item\
        public static String getItemDirectory(String target, int sessionID, String itemname)
        {
            String sessionDir = getSessionDirectory(target, sessionID);
            String itemDir = Path.Combine(sessionDir, itemname.CreateDecoratedPathNameEx());

            return itemDir;
        }

        // version directory = ... \Session0000\item\version\
        public static String getVersionDirectory(String target, int sessionID, String itemname, String version)
        {
            String itemDir = getItemDirectory(target, sessionID, itemname);
            String versionDir = Path.Combine(itemDir, version.CreateDecoratedPathNameEx());

            return versionDir;
        }
        private static String GetAgentDirectory()
        {
            return QuadaRoEnvironment.GetFolderPath(SpecialFolder.Agent);
        }
        public static String GetTargetRoot(String target)
        {
            switch (target)
            {
                // The Session and Cache folder names are decorated with CreateDecoratedPathName,
                // while Log is combined as the plain name.
                case targetSession: return Path.Combine(GetAgentDirectory(), targetSession.CreateDecoratedPathName());
                case targetCache: return Path.Combine(GetAgentDirectory(), targetCache.CreateDecoratedPathName());
                case targetLog: return Path.Combine(GetAgentDirectory(), targetLog);
            }

            return GetAgentDirectory();
        }
    }
}

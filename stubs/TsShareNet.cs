// Stands in for TsShareNet, the agent's shared library of special folders, critical errors and
// folder-name helpers: only the members that BribeRo calls.
using System;
using System.IO;
using System.Linq;

namespace TsShareNet
{
    public enum SpecialFolder
    {
        ProgramData,
        ProgramX86,
        Log,
        Agent
    }

    public static class QuadaRoEnvironment
    {
        private const String ProductFolder = "QuadaRo";

        // ProgramX86 is the folder the running program is installed in; the others lie in one
        // product folder under the user's local application data (XDG_DATA_HOME on Linux)
        public static String GetFolderPath(SpecialFolder folder)
        {
            if (folder == SpecialFolder.ProgramX86)
            {
                return AppContext.BaseDirectory;
            }

            var product = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), ProductFolder);
            switch (folder)
            {
                case SpecialFolder.ProgramData: return Path.Combine(product, "ProgramData");
                case SpecialFolder.Log: return Path.Combine(GetFolderPath(SpecialFolder.Agent), "Log");
            }
            return Path.Combine(product, "TradingApp Store");
        }
    }

    public class CriticalException : Exception
    {
        public CriticalException(String message) : base(message)
        {
        }
    }

    public static class PathNameExtensions
    {
        private static readonly char[] InvalidCharacters = "<>:\"/\\|?*".ToCharArray();

        // every character that a Windows file name can't hold becomes '_'
        public static String CreateDecoratedPathName(this String name)
        {
            return new String(name.Select(c => Char.IsControl(c) || InvalidCharacters.Contains(c) ? '_' : c).ToArray());
        }

        // the same, trimmed of white space and trailing dots; "_" for an empty name
        public static String CreateDecoratedPathNameEx(this String name)
        {
            var decorated = name.CreateDecoratedPathName().Trim().TrimEnd('.');
            return decorated.Length == 0 ? "_" : decorated;
        }
    }
}

using System;
using System.IO;

namespace Melrivik.Helper
{
    /// <summary>
    /// Where the game keeps its files.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// The game's folder in the user's configuration folder, created when missing.
        /// </summary>
        public static string GetConfigFolder()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "MelriviksMansion");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The folder that error logs are written to, created when missing.
        /// </summary>
        public static string GetLogFolder()
        {
            var folder = Path.Combine(GetConfigFolder(), "Logs");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Prefixes a file name with today's date, e.g. "2026-12-11_Log.txt".
        /// </summary>
        public static string GetDateStampedFilename(string filename)
        {
            return DateTime.Now.ToString("yyyy-MM-dd") + "_" + filename;
        }
    }
}

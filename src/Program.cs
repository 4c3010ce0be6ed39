/*
 * Starts the game once per session under a named mutex. Any exception that escapes the run is
 * appended to a date-stamped log file in the log folder.
 */
using System;
using System.Text;
using System.Threading;
using Melrivik.Helper;
using Melrivik.Objects;

namespace Melrivik
{
    public static class Program
    {
        /// <summary>
        /// The mutex is requested with initial ownership. If another process already holds it,
        /// WaitOne(0) returns false at once and Main exits without starting the game.
        /// </summary>
        private static Mutex singleton = new Mutex(true, "MelriviksMansion");

        [STAThread]
        static void Main()
        {
            // Only one copy of the game runs at a time
            if (!singleton.WaitOne(0))
            {
                return;
            }

            try
            {
                using (var game = new Main())
                    game.Run();
            }
            catch (GameException e)
            {
                // A GameException logs only its ExtraInfo, with empty details. Any other exception
                // logs its message followed by the full ToString text, which includes the stack
                // trace.
                ReportError(e.ExtraInfo, "");
            }
            catch (Exception e)
            {
                ReportError(e.Message, e.ToString());
            }
        }

        public static void ReportError(string errorText, string details)
        {
            // The date-stamped name is combined with the log folder path, and the text is
            // appended, so entries with the same stamped name collect in one file.
            var filename = FileHelper.GetDateStampedFilename("Log.txt");
            filename = System.IO.Path.Combine(FileHelper.GetLogFolder(), filename);

            try
            {
                // Each entry holds the current time, the error text and the details, then a dashed
                // separator and two blank lines to set it apart from the next entry.
                var builder = new StringBuilder();
                builder.AppendLine(DateTime.Now.ToString());
                builder.AppendLine(errorText);
                builder.AppendLine(details);

                builder.AppendLine("----------------------------------------------------------------------------------------");
                builder.AppendLine("");
                builder.AppendLine("");

                System.IO.File.AppendAllText(filename, builder.ToString());
            }
            catch (Exception)
            {
                // The error could not be recorded; nothing more can be done here
            }
        }
    }
}

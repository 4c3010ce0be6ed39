using System;
using System.Linq;

namespace Melrivik.Helper {
    /// <summary>
    /// Represents a single high score value
    /// </summary>
    public class Score {

        #region Properties
        /// <summary>
        /// Gets or sets the position in the high score list
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets the display name
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the display time taken
        /// </summary>
        public string TimeTaken { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the percentage of rooms visited
        /// </summary>
        public int RoomsVisited { get; set; }
        #endregion

        /// <summary>
        /// Instantiates a new Score
        /// </summary>
        /// <param name="scoreString">The score string from the server</param>
        public Score(string scoreString) {
            // Expects exactly four '|'-separated fields: position, name, total seconds, rooms
            // visited. Any other field count leaves the defaults (zero and empty strings).
            // Non-numeric numbers make int.Parse throw.
            string[] scores = scoreString.Split('|');

            if (scores.Length == 4) {
                Position = int.Parse(scores[0]);
                Name = scores[1];

                int total = int.Parse(scores[2]);
                // Example: 3725 seconds gives h=1, m=(3725-3600)/60=2, s=5, so "01h 02m 05s". The
                // "00" format pads to two digits but never truncates, so 100 or more hours still
                // print in full.
                int h = total / 3600;
                int m = (total - (h * 3600)) / 60;
                int s = total - (h * 3600) - (m * 60);

                TimeTaken = $"{h.ToString("00")}h {m.ToString("00")}m {s.ToString("00")}s";
                RoomsVisited = int.Parse(scores[3]);
            }
        }
    }
}

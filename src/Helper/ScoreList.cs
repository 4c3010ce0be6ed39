using System;
using System.Collections.Generic;
using System.Linq;

namespace Melrivik.Helper {
    /// <summary>
    /// Represents a list of high scores
    /// </summary>
    public class ScoreList:List<Score> {
        /// <summary>
        /// Instantiatesthe list
        /// </summary>
        /// <param name="scoresString">String retrieved from high score server</param>
        public ScoreList(string scoresString) {
            // Entries are separated by "::". Empty pieces from leading, trailing or doubled
            // separators are skipped, but a malformed non-empty entry still adds a default Score.
            string[] scoreStrings = scoresString.Split("::");

            foreach (string str in scoreStrings) {
                if (str != string.Empty)
                    this.Add(new Score(str));
            }
        }
    }
}

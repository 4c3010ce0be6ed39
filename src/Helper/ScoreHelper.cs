using System;

namespace Melrivik.Helper
{
    /// <summary>
    /// Posts scores to the online leader board and reads its ranking.
    /// </summary>
    public static class ScoreHelper
    {
        /// <summary>
        /// The character of the game being played, sent with its score.
        /// </summary>
        public static string Character { get; private set; } = string.Empty;

        /// <summary>
        /// The map seed of the game being played, sent with its score.
        /// </summary>
        public static string Seed { get; private set; } = string.Empty;

        /// <summary>
        /// Starts a new game's score.
        /// </summary>
        public static void Reset(string character, string seed)
        {
            Character = character;
            Seed = seed;
        }

        public static WebResult PostScore(string name, int seconds, int percent)
        {
            throw new NotImplementedException("issue 9: leaderboard");
        }

        public static WebResult GetScores(int position, int count)
        {
            throw new NotImplementedException("issue 9: leaderboard");
        }
    }
}

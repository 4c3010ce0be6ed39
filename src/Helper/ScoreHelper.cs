using System;

namespace Melrivik.Helper
{
    /// <summary>
    /// Posts scores to the online leader board and reads its ranking.
    /// </summary>
    public static class ScoreHelper
    {
        public static void Reset(string character, string seed)
        {
            throw new NotImplementedException("issue 9: leaderboard");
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

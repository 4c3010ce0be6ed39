using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Melrivik.Helper
{
    /// <summary>
    /// Posts scores to the online leader board and reads its ranking; ConfigHelper.LeaderboardAddress says where it is.
    /// </summary>
    public static class ScoreHelper
    {
        #region Variables

        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        #endregion

        #region Properties

        /// <summary>
        /// The character of the game being played, sent with its score.
        /// </summary>
        public static string Character { get; private set; } = string.Empty;

        /// <summary>
        /// The map seed of the game being played, sent with its score.
        /// </summary>
        public static string Seed { get; private set; } = string.Empty;

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts a new game's score.
        /// </summary>
        public static void Reset(string character, string seed)
        {
            Character = character;
            Seed = seed;
        }

        /// <summary>
        /// Posts a score: the answer's data is the position it was ranked at.
        /// </summary>
        public static WebResult PostScore(string name, int seconds, int percent)
        {
            var fields = new Dictionary<string, string>
            {
                { "name", name },
                { "seconds", seconds.ToString() },
                { "percent", percent.ToString() },
                { "character", Character },
                { "seed", Seed }
            };

            return Send(() => _client.PostAsync(new Uri(new Uri(ConfigHelper.LeaderboardAddress), "scores"), new FormUrlEncodedContent(fields)));
        }

        /// <summary>
        /// Reads count scores of the ranking around a position.
        /// </summary>
        public static WebResult GetScores(int position, int count)
        {
            return Send(() => _client.GetAsync(new Uri(new Uri(ConfigHelper.LeaderboardAddress), $"scores?position={position}&count={count}")));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Makes the request and parses the answer; a request that fails gives Error with the reason.
        /// </summary>
        private static WebResult Send(Func<System.Threading.Tasks.Task<HttpResponseMessage>> request)
        {
            var result = new WebResult();

            try
            {
                using (var response = request().GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                    result.ParseReponseString(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is UriFormatException)
            {
                result.Code = WebResult.ResultCode.Error;
                result.Data = e.Message;
            }

            return result;
        }

        #endregion
    }
}

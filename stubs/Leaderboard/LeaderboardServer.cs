// STAND-IN for the game's online leaderboard server, which can't be had here: a tiny HTTP server on
// 127.0.0.1 that stores scores in a ScoreTable and answers in the plain-text format the game parses.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Melrivik.Leaderboard
{
    /// <summary>
    /// Serves POST /scores (store a score) and GET /scores?position=P&amp;count=N (a slice of the ranking).
    /// </summary>
    public class LeaderboardServer : IDisposable
    {
        private readonly ScoreTable _scores = new ScoreTable();
        private HttpListener _listener;

        /// <summary>
        /// Initialises the server for the given port; it does not listen until Start is called.
        /// </summary>
        public LeaderboardServer(int port)
        {
            Port = port;
        }

        /// <summary>
        /// The port listened on at 127.0.0.1.
        /// </summary>
        public int Port { get; }

        #region Public Methods

        /// <summary>
        /// Starts listening on http://127.0.0.1:{Port}/ and serves requests on a background task.
        /// </summary>
        public void Start()
        {
            if (_listener != null)
                return;

            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            _ = Serve(_listener);
        }

        /// <summary>
        /// Stops listening; the stored scores are kept should the server be started again.
        /// </summary>
        public void Stop()
        {
            if (_listener == null)
                return;

            _listener.Close();
            _listener = null;
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        public void Dispose() => Stop();

        #endregion

        #region Private Methods

        private async Task Serve(HttpListener listener)
        {
            try
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(() => Respond(context));
                }
            }
            catch (Exception)
            {
                // Stop closed the listener.
            }
        }

        private void Respond(HttpListenerContext context)
        {
            try
            {
                var body = Encoding.UTF8.GetBytes(Answer(context.Request));
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.Close(body, true);
            }
            catch (Exception)
            {
                context.Response.Abort(); // the client went away or the server stopped
            }
        }

        private string Answer(HttpListenerRequest request)
        {
            if (request.Url.AbsolutePath != "/scores")
                return "ERROR:unknown path";
            if (request.HttpMethod == "GET")
                return GetScores(request.QueryString);
            if (request.HttpMethod != "POST")
                return "ERROR:unknown method";

            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return PostScore(HttpUtility.ParseQueryString(reader.ReadToEnd()));
        }

        private string PostScore(NameValueCollection fields)
        {
            var name = (fields["name"] ?? string.Empty).Trim();

            if (!TryGetInt(fields, "seconds", out var seconds) || !TryGetInt(fields, "percent", out var percent))
                return "ERROR:seconds and percent must be integers";
            if (seconds < 0)
                return "ERROR:seconds must not be negative";
            if (percent < 0 || percent > 100)
                return "ERROR:percent must be 0 to 100";
            if (name.Length == 0 || name.Length > 20 || name.IndexOfAny(new[] { '|', ':' }) >= 0)
                return "ERROR:name must be 1 to 20 characters, without | or :";

            return $"OK:{_scores.Add(name, seconds, percent)}";
        }

        private string GetScores(NameValueCollection query)
        {
            if (!TryGetInt(query, "position", out var position) || !TryGetInt(query, "count", out var count))
                return "ERROR:position and count must be integers";
            if (position < 1)
                return "ERROR:position must be at least 1";
            if (count < 1 || count > 50)
                return "ERROR:count must be 1 to 50";

            return "OK:" + string.Join("::", _scores.GetSlice(position, count).Select(r => $"{r.Position}|{r.Name}|{r.Seconds}|{r.Percent}"));
        }

        private static bool TryGetInt(NameValueCollection fields, string key, out int value)
        {
            return int.TryParse(fields[key], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
        }

        #endregion
    }
}

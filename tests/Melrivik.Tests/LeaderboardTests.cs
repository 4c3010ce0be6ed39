/*
 * Exercises the online leaderboard end to end against a LeaderboardServer started on a free
 * loopback port. ScoreHelper posts and fetches scores, WebResult turns the server's text answers
 * into a code and data, and ScoreList splits that data into rows. StartServer points
 * ConfigHelper.LeaderboardAddress at the new server, so a test must start it before calling
 * ScoreHelper. The last test drives the SubmitScore module by key presses after a played game.
 */
using System.Net;
using System.Net.Sockets;
using Melrivik.Helper;
using Melrivik.Leaderboard;
using Melrivik.Modules;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melrivik.Tests
{
    public class LeaderboardTests
    {
        /// <summary>
        /// Binding to port 0 makes the operating system choose an unused port, and the listener
        /// stops at once so the port is free again for whoever binds it next.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static LeaderboardServer StartServer()
        {
            // The game reads its settings as it starts, so it starts first
            Assert.NotNull(TestGame.Game);
            var server = new LeaderboardServer(FreePort());
            server.Start();
            // Set after Start, so that Port is the port actually bound.
            ConfigHelper.LeaderboardAddress = $"http://127.0.0.1:{server.Port}/";
            return server;
        }

        [Fact]
        public void PostedScoresAreRankedByRoomsThenTimeAndReadBackAroundAPosition()
        {
            using (StartServer())
            {
                // Data holds the new entry's rank: ANNA, with 80 rooms, is first and BOB, with 60,
                // is second.
                Assert.Equal("1", ScoreHelper.PostScore("ANNA", 300, 80).Data);
                Assert.Equal("2", ScoreHelper.PostScore("BOB", 100, 60).Data);

                // CARL ties ANNA on 80 rooms but took 200 against her 300, so time breaks the tie
                // and CARL takes rank 1, pushing ANNA down to 2.
                var carl = ScoreHelper.PostScore("CARL", 200, 80);
                var slice = ScoreHelper.GetScores(1, 2);
                var scores = new ScoreList(slice.Data);

                Assert.Equal(WebResult.ResultCode.Success, carl.Code);
                Assert.Equal("1", carl.Data);
                Assert.Equal(new[] { "CARL", "ANNA" }, new[] { scores[0].Name, scores[1].Name });
                // A name containing the field separator | is refused with the Error code.
                Assert.Equal(WebResult.ResultCode.Error, ScoreHelper.PostScore("A|B", 1, 1).Code);
            }
        }

        [Fact]
        public void AnUnreachableServerGivesAnErrorWithTheReason()
        {
            // Nothing listens on the freed port, so the connection fails.
            ConfigHelper.LeaderboardAddress = $"http://127.0.0.1:{FreePort()}/";

            var result = ScoreHelper.PostScore("ANNA", 300, 80);

            Assert.Equal(WebResult.ResultCode.Error, result.Code);
            // Data carries the reason for the failure rather than being empty.
            Assert.NotEmpty(result.Data);
        }

        [Fact]
        public void AnswersAreParsedIntoCodesDataAndScores()
        {
            var ok = new WebResult();
            // An answer is a code, a colon, then data. Rows are split by :: and their fields by |
            // as position, name, seconds and rooms. 3725 seconds is 3600 + 120 + 5, shown as 01h
            // 02m 05s.
            ok.ParseReponseString("OK:3|ANNA|3725|80::4|BOB|59|7");
            var blocked = new WebResult();
            // A bare code with no colon leaves Data empty.
            blocked.ParseReponseString("BLOCK");
            var error = new WebResult();
            error.ParseReponseString("ERROR:bad name");
            var scores = new ScoreList(ok.Data);

            Assert.Equal(WebResult.ResultCode.Success, ok.Code);
            Assert.Equal((WebResult.ResultCode.Block, ""), (blocked.Code, blocked.Data));
            Assert.Equal((WebResult.ResultCode.Error, "bad name"), (error.Code, error.Data));
            Assert.Equal(2, scores.Count);
            Assert.Equal((3, "ANNA", "01h 02m 05s", 80), (scores[0].Position, scores[0].Name, scores[0].TimeTaken, scores[0].RoomsVisited));
            // Empty data gives no rows.
            Assert.Empty(new ScoreList(""));
        }

        [Fact]
        public void SubmitScoreTakesANameSubmitsItAndShowsTheRanking()
        {
            using (StartServer())
            {
                ConfigHelper.OnlineName = string.Empty;
                var stages = "";

                // A game first, so that there is a score to submit
                MansionTests.Play((loop, update) => true);
                TestGame.Start(ModuleBase.Modules.SubmitScore);

                TestGame.Run((game, module, update) =>
                {
                    // _stage is read by reflection on each update, and each new stage is appended
                    // once, so stages records the order they came in.
                    var stage = TestGame.Field<object>(module, "_stage").ToString();

                    if (!stages.EndsWith(stage))
                        stages += "/" + stage;

                    if (update == 1)
                    {
                        // Submit with no name is refused; then the letter A, and Submit again
                        TestGame.Type(Keys.Up, Keys.Enter);
                    }
                    else if (update == 60)
                    {
                        TestGame.Type(Keys.Down, Keys.Enter, Keys.Up, Keys.Enter);
                    }

                    // The run ends once the ranking is on screen.
                    return stage == "ShowResult";
                });

                // _scores holds the ranking the module fetched after submitting.
                var scores = TestGame.Field<ScoreList>(TestGame.CurrentModule(TestGame.Game), "_scores");

                Assert.Equal("/GetName/Submit/ShowResult", stages);
                // The typed name is kept in ConfigHelper.OnlineName.
                Assert.Equal("A", ConfigHelper.OnlineName);
                Assert.Equal("A", scores[0].Name);
            }
        }
    }
}

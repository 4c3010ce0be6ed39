/*
 * Initialise formats the elapsed game time and the share of rooms visited, then starts the song.
 * Update counts frames until input or a time-out selects SubmitScore, and Draw renders the four
 * lines of text. Title, line, song and title colour are virtual, so GameOver reuses all of this
 * with its own values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Melrivik.Helper;

namespace Melrivik.Modules
{
    /// <summary>
    /// Shows the time taken and the rooms visited of a completed game, then goes on to SubmitScore.
    /// </summary>
    public class Completed : ModuleBase
    {
        protected int Counter { get; private set; }

        protected virtual string Title => "Well Done!";

        protected virtual string Line => "You escaped from Melrivik's Mansion";

        protected virtual MusicManager.Music Song => MusicManager.Music.Completed;

        /// <summary>
        /// The palette index cycles from 9 to 15 and moves on every 6 updates. For example, Counter
        /// 42 gives 9 + 7 % 7 = 9 again.
        /// </summary>
        protected virtual Color TitleColour => GraphicsManager.GetColour(9 + (Counter / 6) % 7);

        private string _time = string.Empty;
        private int _rooms;

        public override void Initialise()
        {
            var time = TimeSpan.FromMilliseconds(GameHelper.GameTimerMilliseconds);
            // TotalHours is cast instead of using Hours, so the hours do not wrap at a day. For
            // example, 3,725,000 ms shows as 01h 02m 05s.
            _time = $"{(int)time.TotalHours:00}h {time.Minutes:00}m {time.Seconds:00}s";
            // This divides the visited rooms by one percent of the room count. For example, 30 of
            // 120 rooms gives 30 / 1.2 = 25, truncated to a whole number.
            _rooms = (int)(MapManager.MapData.Rooms.CountVisited() / (MapManager.MapData.RoomCount / 100f));

            MusicManager.PlaySong(Song, false);

            base.Initialise();
        }

        /// <summary>
        /// Fire, Space or Enter (after a moment), or a time-out, go on to the leader board.
        /// </summary>
        public override ModuleAction Update(GameTime gameTime)
        {
            var result = ModuleAction.Continue;

            GameHelper.Input.RefreshState();
            Counter++;

            // Counter is incremented before this test, so input is accepted from the 61st update
            // and the time-out fires on the 501st.
            if (Counter > 500 || (Counter > 60 && (GameHelper.Input.CheckInput(InputType.Fire, false) || GameHelper.Input.CheckInput(InputType.Spacebar, false) || GameHelper.Input.CheckInput(InputType.Enter, false))))
            {
                TargetModule = Modules.SubmitScore;
                result = ModuleAction.Goto;
            }

            return result;
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsManager.SetRenderTarget(BackBuffer);
            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

            GraphicsManager.DrawText(Font.Score, 240, 60, Title, GraphicsManager.Alignment.Centre, TitleColour, 1);
            GraphicsManager.DrawText(Font.Main, 240, 100, Line, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15));
            GraphicsManager.DrawText(Font.Main, 240, 140, "Time Taken: " + _time, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7));
            GraphicsManager.DrawText(Font.Main, 240, 156, "Rooms Visited: " + _rooms + "%", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7));

            GraphicsManager.MainSpriteBatch.End();
        }
    }
}

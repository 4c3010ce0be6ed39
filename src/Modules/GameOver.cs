using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Melrivik.Helper;

namespace Melrivik.Modules
{
    /// <summary>
    /// Shows the result of a game that was lost, then goes on to SubmitScore.
    /// </summary>
    public class GameOver : ModuleBase
    {
        private int _counter;
        private string _time = string.Empty;
        private int _rooms;

        public override void Initialise()
        {
            var time = TimeSpan.FromMilliseconds(GameHelper.GameTimerMilliseconds);
            _time = $"{(int)time.TotalHours:00}h {time.Minutes:00}m {time.Seconds:00}s";
            _rooms = (int)(MapManager.MapData.Rooms.CountVisited() / (MapManager.MapData.RoomCount / 100f));

            MusicManager.PlaySong(MusicManager.Music.GameOver, false);

            base.Initialise();
        }

        public override ModuleAction Update(GameTime gameTime)
        {
            var result = ModuleAction.Continue;

            GameHelper.Input.RefreshState();
            _counter++;

            if (_counter > 400 || (_counter > 60 && (GameHelper.Input.CheckInput(InputType.Fire, false) || GameHelper.Input.CheckInput(InputType.Spacebar, false) || GameHelper.Input.CheckInput(InputType.Enter, false))))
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

            GraphicsManager.DrawText(Font.Score, 240, 80, "Game Over", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(Math.Min(15, 8 + _counter / 10)), 1);
            GraphicsManager.DrawText(Font.Main, 240, 130, "Melrivik keeps his mansion for now", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7));
            GraphicsManager.DrawText(Font.Main, 240, 160, "Time Taken: " + _time, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7));
            GraphicsManager.DrawText(Font.Main, 240, 176, "Rooms Visited: " + _rooms + "%", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7));

            GraphicsManager.MainSpriteBatch.End();
        }
    }
}

/*
 * Each Update counts one frame up and a countdown down, and switches to MainMenu with the
 * transition effect on a time-out or key press. Draw uses the up-counter to cycle the title colour
 * and blink the prompt. It also draws frame 0 of each character's base frames through the entity
 * manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Melrivik.Helper;
using Melrivik.Iso;

namespace Melrivik.Modules
{
    /// <summary>
    /// The title screen; Fire, Space or Enter, or a time-out, go on to the main menu.
    /// </summary>
    public class Intro : ModuleBase
    {
        /// <summary>
        /// Each name is passed as the entity name to GetEntityFrame and is also drawn as the label
        /// under that frame.
        /// </summary>
        private static readonly string[] _characters = { "Knight", "Princess", "Witch", "Serf" };

        /// <summary>
        /// The decrement comes before the test, so the time-out happens on the 600th Update.
        /// </summary>
        private int _countdown = 600;
        private int _counter;

        public override void Initialise()
        {
            MusicManager.PlaySong(MusicManager.Music.Menu, true);

            base.Initialise();
        }

        public override ModuleAction Update(GameTime gameTime)
        {
            var result = ModuleAction.Continue;

            GameHelper.Input.RefreshState();

            _counter++;
            _countdown--;

            if (_countdown == 0 ||
                GameHelper.Input.CheckInput(InputType.Fire, false) ||
                GameHelper.Input.CheckInput(InputType.Spacebar, false) ||
                GameHelper.Input.CheckInput(InputType.Enter, false))
            {
                TargetModule = Modules.MainMenu;
                UseTransitionEffect = true;
                result = ModuleAction.Goto;
            }

            return result;
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsManager.SetRenderTarget(BackBuffer);
            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

            GraphicsManager.DrawText(Font.Score, 240, 50, "Melrivik's Mansion", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(9 + (_counter / 8) % 7), 1);

            for (var i = 0; i < _characters.Length; i++)
            {
                var frame = IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, _characters[i], 0, true, true);
                // The columns are centred at x = 120, 200, 280 and 360, and each frame's bottom
                // edge sits at y = 130, just above its label at 140.
                GraphicsManager.Draw(frame, new Vector2(120 + i * 80 - frame.Width / 2, 130 - frame.Height), Color.White);
                GraphicsManager.DrawText(Font.Main, 120 + i * 80, 140, _characters[i], GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7));
            }

            // The prompt shows for 30 updates and is hidden for the next 30.
            if ((_counter / 30) % 2 == 0)
                GraphicsManager.DrawText(Font.Main, 240, 210, "Press Fire to begin", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15));

            GraphicsManager.MainSpriteBatch.End();
        }
    }
}

/*
 * Shows a short farewell screen. Initialise picks one of four character names and one quoted
 * message at random, then works out a left edge that centres the sprite and text together around x
 * = 240. Update brightens the text colour and counts down, returning ModuleAction.Exit on its 50th
 * call. Draw renders the character frame and the message into BackBuffer on each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Melrivik.Helper;
using Melrivik.Iso;

namespace Melrivik.Modules
{
    public class ByeBye : ModuleBase
    {
        private int _countdown = 50;
        private int _posX;
        /// <summary>
        /// Colour index is kept as a float so it can rise by a quarter on each update; only its
        /// whole part is used when drawing.
        /// </summary>
        private float _colour = 8f;
        private string[] _message =
          {
            "Bye bye",
            "See you later",
            "Au revoir",
            "Come back soon",
            "Thanks for playing",
            "Toodle pip",
            "See ya",
            "Goodbye",
            "Nice seeing you",
            "Take care",
            "We're done here",
            "It's hard to say goodbye",
            "Laters",
            "So long",
            "Sayonara",
            "Farewell",
            "Enjoy your day",
            "Fare thee well",
            "Cheerio",
            "Until next time",
            "Keep in touch",
            "See you next time",
            "Adios",
            "Bon voyage",
            "Auf wiedersehen",
            "Adeus"
          };
        private string _text = string.Empty;
        private string _character = string.Empty;

        public override void Initialise()
        {
            // Results 0 to 3 map to the four characters; any other result leaves _character empty.
            switch (GameHelper.GetRandomInt(0, 3))
            {
                case 0:
                    _character = "Knight";
                    break;
                case 1:
                    _character = "Princess";
                    break;
                case 2:
                    _character = "Witch";
                    break;
                case 3:
                    _character = "Serf";
                    break;
            }

            _text = "\"" + _message[GameHelper.GetRandomInt(0, _message.Length - 1)]  + "\"";

            // The extra 44 pixels make room for the character sprite to the left of the text, and
            // half the combined width is taken off 240. For text 100 pixels wide, (100 + 44) / 2 =
            // 72, so the sprite starts at 168 and the text at 212.
            _posX = 240 - (((int)GraphicsManager.MeasureString(Font.Main, _text).X + 44) / 2);

            base.Initialise();
        }

        public override ModuleAction Update(GameTime gameTime)
        {
            ModuleAction result = ModuleAction.Continue;

            GameHelper.Input.RefreshState();

            // Rising 0.25 per call from 8, the colour reaches 15 after 28 calls and then holds;
            // the drawn index steps up once every four calls.
            if (_colour < 15f)
            {
                _colour += 0.25f;
            }

            // Decrementing before the test means the 50th call is the one that returns Exit.
            _countdown--;
            if (_countdown == 0)
            {
                result = ModuleAction.Exit;
            }

            return result;
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsManager.SetRenderTarget(BackBuffer);
            // Begin is paired with the End at the close of Draw; the draws between them are
            // batched in call order.
            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred);

            GraphicsManager.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, _character, 1, true, true), new Vector2(_posX, 105), Color.White);
            // Text sits 44 pixels right of the sprite's left edge and 17 pixels lower, using
            // _colour truncated to an int.
            GraphicsManager.DrawText(Font.Main, _posX + 44, 122, _text, GraphicsManager.Alignment.Left, GraphicsManager.GetColour((int)_colour));

            GraphicsManager.MainSpriteBatch.End();
        }
    }
}

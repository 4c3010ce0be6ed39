/*
 * Runs the main menu as three option lists, the main row, the settings and the keys, with _current
 * pointing at the one shown. Each Update reads input and either waits for a key being redefined,
 * goes back a list, moves the cursor, steps a setting or carries out the chosen option; only
 * starting a game or quitting returns Goto with TargetModule set. Settings go into ConfigHelper
 * and the managers at once. The palette swatch is rebuilt into Main.PaletteIndependentTextures
 * each update, and Draw shows either the character row or a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Objects;

namespace Melrivik.Modules
{
    /// <summary>
    /// The main menu: start a game as one of the four characters, change the options, redefine the keys or quit.
    /// </summary>
    public class MainMenu : ModuleBase
    {
        #region Textures, these are static to be shared

        public static Texture2D BackgroundTop { get; set; }

        public static Texture2D BackgroundBottom { get; set; }

        public static Texture2D SoundBar { get; set; }

        /// <summary>
        /// A swatch row of 8 pixels for each palette, in TilePaletteType's order.
        /// </summary>
        public static Texture2D Palettes { get; set; }

        #endregion

        #region Variables

        /// <summary>
        /// Their order matches the first four main options, so a cursor below _characters.Length
        /// indexes this array directly.
        /// </summary>
        private static readonly GameVariation.PlayerType[] _characters =
        {
            GameVariation.PlayerType.Knight,
            GameVariation.PlayerType.Princess,
            GameVariation.PlayerType.Witch,
            GameVariation.PlayerType.Serf
        };

        /// <summary>
        /// Their order matches the key rows, so a key row's index is its index here; the Back row
        /// follows them.
        /// </summary>
        private static readonly InputType[] _redefinableKeys =
        {
            InputType.Up,
            InputType.Down,
            InputType.Left,
            InputType.Right,
            InputType.Fire,
            InputType.Collect
        };

        private MenuOptionList _mainOptions;
        private MenuOptionList _settingOptions;
        private MenuOptionList _keyOptions;
        private MenuOptionList _current;
        /// <summary>
        /// None means no key is being waited for; otherwise Update sends all input to RedefineKey.
        /// </summary>
        private InputType _redefining = InputType.None;
        /// <summary>
        /// Stays false until every key is up, so the key that chose the row isn't taken as the new
        /// key.
        /// </summary>
        private bool _redefineKeysReleased;
        /// <summary>
        /// Counts updates; DrawListOptions uses it to flash "Press a key".
        /// </summary>
        private int _counter;

        #endregion

        #region Initialise

        public override void Initialise()
        {
            _mainOptions = new MenuOptionList("Main", new Vector2(120, 130));

            foreach (var character in _characters)
            {
                var definition = IsoEngine.EntityManager.GetEntityTypeDefinition(character.ToString());
                // The default frame comes first, then the WALK frames, so FocusFrame indexes into
                // this list.
                var images = new List<int> { definition.DefaultFrame };
                var walk = definition.Animations.FirstOrDefault(animation => animation.ID == "WALK");

                if (walk != null)
                    images.AddRange(walk.Frames);

                _mainOptions.Add(character.ToString(), images, "PLAY", true);
            }

            _mainOptions.Add("Options", new List<int>(), "OPTIONS", false);
            _mainOptions.Add("Quit", new List<int>(), "QUIT", false);
            // IndexOf gives -1 when the current character isn't one of the four, which Max turns
            // into the first character.
            _mainOptions.Cursor = Math.Max(0, Array.IndexOf(_characters, GameVariation.PlayerCharacter));

            _settingOptions = new MenuOptionList("Options", new Vector2(120, 52));
            _settingOptions.Add("Sound Volume", new List<int>(), "SOUND", false);
            _settingOptions.Add("Music Volume", new List<int>(), "MUSIC", false);
            _settingOptions.Add("Palette", new List<int>(), "PALETTE", false);
            _settingOptions.Add("Scanlines", new List<int>(), "SCANLINES", false);
            _settingOptions.Add("Smoothing", new List<int>(), "SMOOTH", false);
            _settingOptions.Add("Effects", new List<int>(), "EFFECTS", false);
            _settingOptions.Add("Optimised Drawing", new List<int>(), "OPTIMISED", false);
            _settingOptions.Add("Gamepad Sensitivity", new List<int>(), "SENSITIVITY", false);
            _settingOptions.Add("Redefine Keys", new List<int>(), "KEYS", false);
            _settingOptions.Add("Back", new List<int>(), "BACK", false);

            _keyOptions = new MenuOptionList("Keys", new Vector2(160, 70));

            foreach (var input in _redefinableKeys)
                _keyOptions.Add(input.ToString(), new List<int>(), "KEY", false);

            _keyOptions.Add("Back", new List<int>(), "BACK", false);

            _current = _mainOptions;

            MusicManager.PlaySong(MusicManager.Music.Menu, true);

            base.Initialise();
        }

        public override void Terminate()
        {
            Main.PaletteIndependentTextures.Clear();

            base.Terminate();
        }

        #endregion

        #region Update

        public override ModuleAction Update(GameTime gameTime)
        {
            var result = ModuleAction.Continue;
            var input = GameHelper.Input;

            input.RefreshState();
            _counter++;

            if (_redefining != InputType.None)
            {
                RedefineKey();
            }
            else if (input.CheckInput(InputType.Back, false) || input.CheckInput(InputType.MenuBack, false))
            {
                // On the main list Back does nothing.
                if (_current != _mainOptions)
                {
                    SoundManager.PlaySound(SoundManager.SFX.Chirp);
                    GoBack();
                }
            }
            else
            {
                // The main list is a row, so Left and Right move its cursor; in the other lists
                // they step the focused setting instead.
                var sideways = _current == _mainOptions;

                if (input.CheckInput(InputType.CursorUp, false) || (sideways && input.CheckInput(InputType.CursorLeft, false)))
                    MoveCursor(-1);
                else if (input.CheckInput(InputType.CursorDown, false) || (sideways && input.CheckInput(InputType.CursorRight, false)))
                    MoveCursor(1);
                else if (!sideways && input.CheckInput(InputType.CursorLeft, false))
                    ChangeSetting(-1);
                else if (!sideways && input.CheckInput(InputType.CursorRight, false))
                    ChangeSetting(1);
                else if (input.CheckInput(InputType.Fire, false) || input.CheckInput(InputType.Spacebar, false) || input.CheckInput(InputType.Enter, false))
                    result = Choose();
            }

            // Runs every update, whatever the input, so the focused option keeps animating.
            _current.CurrentOption.FocusFrameUpdate();
            RefreshPaletteSwatch();

            return result;
        }

        private void MoveCursor(int step)
        {
            if (_current.CurrentOption.CauseAnimationReset)
                _current.CurrentOption.FocusFrame = 0;

            // Adding Count keeps the result from going negative: with 6 main options, 0 stepping
            // -1 gives 5, Quit.
            _current.Cursor = (_current.Cursor + step + _current.Count) % _current.Count;
            SoundManager.PlaySound(SoundManager.SFX.Step1);
        }

        private void GoBack()
        {
            // From the keys list back to settings, from settings back to the main list.
            _current = _current == _keyOptions ? _settingOptions : _mainOptions;
        }

        /// <summary>
        /// Carries out the chosen option.
        /// </summary>
        private ModuleAction Choose()
        {
            var result = ModuleAction.Continue;

            SoundManager.PlaySound(SoundManager.SFX.Chirp);

            switch (_current.CurrentOption.Command)
            {
                case "PLAY":
                    // Only character options carry PLAY, so the cursor is below _characters.Length
                    // here.
                    GameVariation.SetCharacter(_characters[_current.Cursor]);
                    TargetModule = Modules.GameLoop;
                    UseTransitionEffect = true;
                    result = ModuleAction.Goto;
                    break;
                case "OPTIONS":
                    _current = _settingOptions;
                    break;
                case "KEYS":
                    _current = _keyOptions;
                    break;
                case "KEY":
                    // Plays the chirp and starts waiting for keys to be let go; the new key is
                    // read in later updates.
                    _redefining = _redefinableKeys[_current.Cursor];
                    _redefineKeysReleased = false;
                    break;
                case "BACK":
                    GoBack();
                    break;
                case "QUIT":
                    TargetModule = Modules.ByeBye;
                    result = ModuleAction.Goto;
                    break;
                // Settings rows step up by one, as Right would; this also plays the step sound
                // after the chirp.
                default:
                    ChangeSetting(1);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Steps the focused setting up or down; it takes effect at once.
        /// </summary>
        private void ChangeSetting(int step)
        {
            switch (_current.CurrentOption.Command)
            {
                case "SOUND":
                    // The volume is changed through the manager and then read back into
                    // ConfigHelper, so the saved value is the one the manager holds.
                    SoundManager.SoundVolume += step * 10;
                    ConfigHelper.SoundVolume = SoundManager.SoundVolume;
                    break;
                case "MUSIC":
                    MusicManager.MusicVolume += step * 10;
                    ConfigHelper.MusicVolume = MusicManager.MusicVolume;
                    break;
                case "PALETTE":
                    var count = Enum.GetValues(typeof(ConfigHelper.TilePaletteType)).Length;
                    // Wraps like MoveCursor: from the first palette, a step of -1 gives the last.
                    ConfigHelper.Palette = (ConfigHelper.TilePaletteType)(((int)ConfigHelper.Palette + step + count) % count);
                    break;
                case "SCANLINES":
                    ConfigHelper.DrawScanlines = !ConfigHelper.DrawScanlines;
                    break;
                case "SMOOTH":
                    ConfigHelper.DrawSmooth = !ConfigHelper.DrawSmooth;
                    break;
                case "EFFECTS":
                    ConfigHelper.DrawEffects = !ConfigHelper.DrawEffects;
                    break;
                case "OPTIMISED":
                    ConfigHelper.DrawOptimised = !ConfigHelper.DrawOptimised;
                    break;
                case "SENSITIVITY":
                    // Kept within 1 to 5, and the input is told at once so the new sensitivity
                    // takes effect.
                    ConfigHelper.GamepadSensitivity = Math.Clamp(ConfigHelper.GamepadSensitivity + step, 1, 5);
                    GameHelper.Input.RefreshSensitivity();
                    break;
                // Back, Redefine Keys and key rows don't react to Left or Right, and no sound
                // plays.
                default:
                    return;
            }

            SoundManager.PlaySound(SoundManager.SFX.Step1);
        }

        /// <summary>
        /// Waits for the keys to be let go, then takes the next key pressed: a valid key is set, Escape gives up, others are refused.
        /// </summary>
        private void RedefineKey()
        {
            var pressed = GameHelper.Input.PressedKeys;

            if (!_redefineKeysReleased)
            {
                // Nothing is taken while any key is still down; the first update with no keys
                // pressed arms the next read.
                _redefineKeysReleased = pressed.Length == 0;
                return;
            }

            if (pressed.Length == 0)
                return;

            // Only the first pressed key counts; disarming again means even a refused key must be
            // let go before the next try, so a held key isn't refused every update.
            var key = pressed[0];
            _redefineKeysReleased = false;

            // Escape gives up and leaves the key as it was.
            if (key == Keys.Escape)
            {
                SoundManager.PlaySound(SoundManager.SFX.Chirp);
                _redefining = InputType.None;
            }
            else if (GameHelper.Input.IsKeyValid(key))
            {
                // The live input mapping and the stored setting are both updated, the key kept as
                // its int value.
                GameHelper.Input.SetKey(_redefining, key);
                SetKeySetting(_redefining, (int)key);
                SoundManager.PlaySound(SoundManager.SFX.Chirp);
                _redefining = InputType.None;
            }
            else
            {
                SoundManager.PlaySound(SoundManager.SFX.Reject);
            }
        }

        private static void SetKeySetting(InputType input, int key)
        {
            // Each of the six redefinable inputs has its own setting; other inputs change nothing.
            switch (input)
            {
                case InputType.Up: ConfigHelper.KeyboardUp = key; break;
                case InputType.Down: ConfigHelper.KeyboardDown = key; break;
                case InputType.Left: ConfigHelper.KeyboardLeft = key; break;
                case InputType.Right: ConfigHelper.KeyboardRight = key; break;
                case InputType.Fire: ConfigHelper.KeyboardFire = key; break;
                case InputType.Collect: ConfigHelper.KeyboardCollect = key; break;
            }
        }

        /// <summary>
        /// Shows the chosen palette's swatch beside its option, in its own colours whatever the palette.
        /// </summary>
        private void RefreshPaletteSwatch()
        {
            // Cleared every update, so the swatch shows only while the settings list is current,
            // and Terminate clears it when leaving the menu.
            Main.PaletteIndependentTextures.Clear();

            if (_current == _settingOptions)
            {
                var row = _settingOptions.FindIndex(option => option.Command == "PALETTE");
                // Each palette's row is 8 pixels high, so the palette index times 8 picks its row.
                var source = new Rectangle(0, (int)ConfigHelper.Palette * 8, 64, 8);
                // Uses the same 16 pixel row spacing as DrawListOptions, so the swatch lines up
                // with the Palette row, right of its name, which is drawn ending at 290.
                Main.PaletteIndependentTextures.Add(new PaletteIndependentTexture(Palettes, source, new Vector2(296, _settingOptions.Position.Y + row * 16 + 1)));
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            GraphicsManager.SetRenderTarget(BackBuffer);
            // PointClamp sampling draws the pixel art without filtering.
            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null);

            // The 56 by 48 background tiles repeat across the screen width, along the top at y 0
            // and the bottom at y 222.
            for (var x = 0; x < GraphicsManager.ScreenWidth; x += 56)
            {
                GraphicsManager.Draw(BackgroundTop, new Rectangle(0, 0, 56, 48), new Vector2(x, 0), GraphicsManager.GetColour(1));
                GraphicsManager.Draw(BackgroundBottom, new Rectangle(0, 0, 56, 48), new Vector2(x, 222), GraphicsManager.GetColour(1));
            }

            GraphicsManager.DrawText(Font.Score, 240, 16, "Melrivik's Mansion", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(14), 1);

            if (_current == _mainOptions)
                DrawMainOptions();
            else
                DrawListOptions();

            GraphicsManager.MainSpriteBatch.End();
        }

        private void DrawMainOptions()
        {
            for (var i = 0; i < _mainOptions.Count; i++)
            {
                var option = _mainOptions[i];
                var focused = i == _mainOptions.Cursor;
                var colour = GraphicsManager.GetColour(focused ? 15 : 7);

                if (i < _characters.Length)
                {
                    // Characters sit 80 apart from x 120: 120, 200, 280 and 360.
                    var x = (int)_mainOptions.Position.X + i * 80;
                    // The option text is the character's name, which is also its entity type ID,
                    // as used in Initialise.
                    var frame = IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, option.Text, option.ImageList[option.FocusFrame], true, true);

                    if (focused)
                        GraphicsManager.DrawRectangle(new Rectangle(x - 34, 66, 68, 84), GraphicsManager.GetColour(1));

                    // Each frame is centred on x with its bottom on the row's Y, and the name goes
                    // 6 pixels below.
                    GraphicsManager.Draw(frame, new Vector2(x - frame.Width / 2, (int)_mainOptions.Position.Y - frame.Height), Color.White);
                    GraphicsManager.DrawText(Font.Main, x, (int)_mainOptions.Position.Y + 6, option.Text, GraphicsManager.Alignment.Centre, colour);
                }
                else
                {
                    // Options and Quit are stacked under the row, 20 apart from y 170.
                    var y = 170 + (i - _characters.Length) * 20;

                    if (focused)
                        GraphicsManager.DrawRectangle(new Rectangle(190, y - 4, 100, 18), GraphicsManager.GetColour(1));

                    GraphicsManager.DrawText(Font.Main, 240, y, option.Text, GraphicsManager.Alignment.Centre, colour);
                }
            }
        }

        private void DrawListOptions()
        {
            var title = _current == _keyOptions ? "Redefine Keys" : "Options";
            GraphicsManager.DrawText(Font.Main, 240, (int)_current.Position.Y - 18, title, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(13));

            for (var i = 0; i < _current.Count; i++)
            {
                var option = _current[i];
                var y = (int)_current.Position.Y + i * 16;
                var colour = GraphicsManager.GetColour(i == _current.Cursor ? 15 : 7);

                // The bar spans from 6 left of the list's X to as far from the right edge, so it
                // is centred on the screen.
                if (i == _current.Cursor)
                    GraphicsManager.DrawRectangle(new Rectangle((int)_current.Position.X - 6, y - 3, GraphicsManager.ScreenWidth - (int)_current.Position.X * 2 + 12, 15), GraphicsManager.GetColour(1));

                GraphicsManager.DrawText(Font.Main, (int)_current.Position.X, y, option.Text, GraphicsManager.Alignment.Left, colour);

                switch (option.Command)
                {
                    case "SOUND":
                        DrawVolume(SoundManager.SoundVolume, y);
                        break;
                    case "MUSIC":
                        DrawVolume(MusicManager.MusicVolume, y);
                        break;
                    case "PALETTE":
                        // The palette name ends at 290 to leave room for the swatch at 296.
                        DrawValue(ConfigHelper.Palette.ToString(), y, colour, 290);
                        break;
                    case "SCANLINES":
                        DrawValue(ConfigHelper.DrawScanlines ? "On" : "Off", y, colour);
                        break;
                    case "SMOOTH":
                        DrawValue(ConfigHelper.DrawSmooth ? "On" : "Off", y, colour);
                        break;
                    case "EFFECTS":
                        DrawValue(ConfigHelper.DrawEffects ? "On" : "Off", y, colour);
                        break;
                    case "OPTIMISED":
                        DrawValue(ConfigHelper.DrawOptimised ? "On" : "Off", y, colour);
                        break;
                    case "SENSITIVITY":
                        DrawValue(ConfigHelper.GamepadSensitivity.ToString(), y, colour);
                        break;
                    case "KEY":
                        var key = _redefinableKeys[i];
                        // Key rows come first in the list, so i indexes _redefinableKeys; the key
                        // being waited for flashes "Press a key", changing every 15 updates.
                        var text = _redefining == key ? ((_counter / 15) % 2 == 0 ? "Press a key" : string.Empty) : GameHelper.Input.GetKeyDescription(GameHelper.Input.GetKeySetting(key));
                        DrawValue(text, y, colour);
                        break;
                }
            }
        }

        /// <summary>
        /// Values are right-aligned, ending at x 360 unless told otherwise.
        /// </summary>
        private void DrawValue(string text, int y, Color colour, int right = 360)
        {
            GraphicsManager.DrawText(Font.Main, right, y, text, GraphicsManager.Alignment.Right, colour);
        }

        /// <summary>
        /// Ten bars, lit up to the volume, as the pause popup draws them.
        /// </summary>
        private static void DrawVolume(int volume, int y)
        {
            for (var i = 0; i < 10; i++)
            {
                // Bar i is lit when volume is over i * 10: a volume of 30 lights bars 0 to 2. The
                // black copy one pixel lower gives each bar a shadow.
                GraphicsManager.Draw(SoundBar, new Rectangle(volume > i * 10 ? 36 : 54, 0, 18, 9), new Vector2(296 + (i * 5), y + 1), Color.Black);
                GraphicsManager.Draw(SoundBar, new Rectangle(volume > i * 10 ? 36 : 54, 0, 18, 9), new Vector2(296 + (i * 5), y), Color.White);
            }
        }

        #endregion
    }
}

/*
 * Drives the main menu with typed keys and checks that its choices reach GameVariation,
 * SoundManager, MusicManager, ConfigHelper and the key bindings. InMenu queues keys and runs the
 * game until TestGame reports them all typed and more than ten updates have passed. Some tests
 * first delete the settings file and call ConfigHelper.Initialise, so that defaults are in force.
 * The redefined key and the saved file are put back at the end for the tests that follow.
 */
using System.Reflection;
using Melrivik.Helper;
using Melrivik.Modules;
using Melrivik.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melrivik.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Types the keys in the open menu and runs until they are all done.
        /// </summary>
        private static void InMenu(params Keys[] keys)
        {
            TestGame.Type(keys);
            TestGame.Run((game, module, update) => TestGame.Typed && update > 10);
        }

        [Theory]
        [InlineData(0, GameVariation.PlayerType.Knight)]
        [InlineData(3, GameVariation.PlayerType.Serf)]
        public void ChoosingACharacterStartsAGameAsThatCharacter(int rights, GameVariation.PlayerType character)
        {
            TestGame.Start(ModuleBase.Modules.MainMenu);
            var started = false;

            TestGame.Run((game, module, update) =>
            {
                // Keys are queued once, on the first update; Right is pressed rights times from
                // the Knight, so 3 reaches the Serf.
                if (update == 1)
                {
                    // Start on the Knight
                    TestGame.Field<MenuOptionList>(module, "_mainOptions").Cursor = 0;

                    for (var i = 0; i < rights; i++)
                        TestGame.Type(Keys.Right);

                    TestGame.Type(Keys.Enter);
                }

                started = module is GameLoop;
                // 200 updates after the typing ends bound the run in case no game starts.
                return started || (TestGame.Typed && update > 200);
            });

            Assert.True(started);
            Assert.Equal(character, GameVariation.PlayerCharacter);
        }

        [Fact]
        public void OptionsChangeTheSettingsAtOnceWithinTheirBounds()
        {
            System.IO.File.Delete(ConfigHelper.SettingsFile);
            ConfigHelper.Initialise();
            TestGame.Start(ModuleBase.Modules.MainMenu);
            // Starting at 90 and 10, two steps each way end at the bounds of 100 and 0.
            SoundManager.SoundVolume = 90;
            MusicManager.MusicVolume = 10;

            // Options: sound up (to its top), music down twice (to its bottom), next palette, scanlines on, sensitivity up
            InMenu(Keys.Left, Keys.Left, Keys.Enter,
                Keys.Right, Keys.Right, Keys.Down, Keys.Left, Keys.Left, Keys.Down, Keys.Right, Keys.Down, Keys.Enter,
                Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Right);

            // SoundManager and ConfigHelper both hold the new volume, so the change applies at
            // once and is also stored.
            Assert.Equal(100, SoundManager.SoundVolume);
            Assert.Equal(100, ConfigHelper.SoundVolume);
            Assert.Equal(0, MusicManager.MusicVolume);
            Assert.Equal(ConfigHelper.TilePaletteType.Greyscale, ConfigHelper.Palette);
            Assert.True(ConfigHelper.DrawScanlines);
            Assert.Equal(4, ConfigHelper.GamepadSensitivity);
        }

        [Fact]
        public void ARedefinedKeyIsTakenAndAnInvalidOneRefused()
        {
            // Recorded so the refusal can be checked and the key restored at the end.
            var upBefore = GameHelper.Input.GetKeySetting(InputType.Up);
            TestGame.Start(ModuleBase.Modules.MainMenu);

            // Options, Redefine Keys, Up: F1 is refused, then W is taken
            InMenu(Keys.Left, Keys.Left, Keys.Enter, Keys.Up, Keys.Up, Keys.Enter, Keys.Enter, Keys.F1);
            // Read right after F1, so it shows whether the binding changed.
            var refused = GameHelper.Input.GetKeySetting(InputType.Up);

            // W is typed in a separate run, after the refusal has been read.
            TestGame.Type(Keys.W);
            TestGame.Run((game, module, update) => TestGame.Typed && update > 10);

            Assert.Equal(upBefore, refused);
            Assert.Equal(Keys.W, GameHelper.Input.GetKeySetting(InputType.Up));
            // The new binding is also stored in ConfigHelper as the key's integer value.
            Assert.Equal((int)Keys.W, ConfigHelper.KeyboardUp);

            // Put the key back for the other tests
            GameHelper.Input.SetKey(InputType.Up, upBefore);
        }

        [Fact]
        public void SettingsChangedInTheMenuAreKeptForTheNextStart()
        {
            System.IO.File.Delete(ConfigHelper.SettingsFile);
            ConfigHelper.Initialise();
            TestGame.Start(ModuleBase.Modules.MainMenu);
            // Changes the palette and smoothing in the options menu, as the asserts below check.
            InMenu(Keys.Left, Keys.Left, Keys.Enter, Keys.Down, Keys.Down, Keys.Right, Keys.Right, Keys.Down, Keys.Down, Keys.Enter);
            // The character and the fire key are set directly, not through the menu.
            GameVariation.SetCharacter(GameVariation.PlayerType.Witch);
            ConfigHelper.KeyboardFire = (int)Keys.LeftControl;

            // MonoGame unloads the content as the game exits; the next start reads the settings first
            typeof(Game).GetMethod("UnloadContent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(TestGame.Game, null);
            // Set back to the Knight, so the assert proves that the Witch came from the saved
            // state.
            GameVariation.SetCharacter(GameVariation.PlayerType.Knight);
            ConfigHelper.Initialise();
            // ConfigHelper.State is applied through GameHelper.LoadState, restoring the character
            // saved on unload.
            GameHelper.LoadState(ConfigHelper.State);

            Assert.Equal(ConfigHelper.TilePaletteType.Amber, ConfigHelper.Palette);
            Assert.True(ConfigHelper.DrawSmooth);
            Assert.Equal(GameVariation.PlayerType.Witch, GameVariation.PlayerCharacter);
            // A new InputHelper reads its bindings from the reloaded settings.
            Assert.Equal(Keys.LeftControl, new InputHelper().GetKeySetting(InputType.Fire));
            // The window position is saved as well.
            Assert.Equal(TestGame.Game.Window.Position.X, ConfigHelper.WindowLeft);

            // Cleanup: the settings file is deleted and read again, so later tests start from the
            // defaults.
            ConfigHelper.Initialise();
            System.IO.File.Delete(ConfigHelper.SettingsFile);
            ConfigHelper.Initialise();
        }
    }
}

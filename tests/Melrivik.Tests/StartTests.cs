/*
 * Drives the game from startup to the main menu, and from the menu out through the goodbye screen.
 * The script logs each module's class name as it first appears, so the log reads as the order of
 * screens. The second test deletes the settings file first, so its return proves the exit sequence
 * wrote it.
 */
using System.IO;
using System.Reflection;
using Melrivik.Helper;
using Melrivik.Modules;
using Melrivik.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melrivik.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameStartsWithTheIntroWhichGoesOnToTheMenuWhenFireIsPressed()
        {
            var seen = "";
            // Load has already handed over by the script's first call, so the log starts at Intro.
            TestGame.Start(ModuleBase.Modules.Load);

            TestGame.Run((game, module, update) =>
            {
                // Appends a name only when the module has changed since the last entry.
                if (!seen.EndsWith(module.GetType().Name))
                {
                    seen += "/" + module.GetType().Name;

                    if (module is Intro)
                        TestGame.Press(Keys.Space);
                }

                return module is MainMenu;
            });

            Assert.Equal("/Intro/MainMenu", seen);
        }

        [Fact]
        public void QuitFromTheMenuSaysGoodbyeThenExitsAndSavesTheSettings()
        {
            // Removed first so the later File.Exists check can only pass if the settings were
            // written again.
            File.Delete(ConfigHelper.SettingsFile);
            TestGame.Start(ModuleBase.Modules.MainMenu);
            var seen = "";

            TestGame.Run((game, module, update) =>
            {
                if (!seen.EndsWith(module.GetType().Name))
                    seen += "/" + module.GetType().Name;

                // Update 1 is the first call in the menu, before any other key is held.
                if (module is MainMenu && update == 1)
                {
                    // Left from the first character wraps round to Quit
                    TestGame.Field<MenuOptionList>(module, "_mainOptions").Cursor = 0;
                    TestGame.Press(Keys.Left);
                }
                else if (module is MainMenu && update % 20 == 0)
                {
                    TestGame.Press(Keys.Enter);
                }

                // Runs until ByeBye's countdown reaches zero, the point where the game would exit.
                return module is ByeBye bye && TestGame.Field<int>(bye, "_countdown") <= 0;
            });

            // MonoGame unloads the content as the game exits
            typeof(Game).GetMethod("UnloadContent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(TestGame.Game, null);

            Assert.Equal("/MainMenu/ByeBye", seen);
            Assert.True(File.Exists(ConfigHelper.SettingsFile));
        }
    }
}

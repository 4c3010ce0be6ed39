using System.IO;
using Melrivik.Helper;
using Melrivik.Modules;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melrivik.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheIntroGoesOnToTheMenuWhenFireIsPressed()
        {
            var seen = "";

            TestGame.Run((game, module, update) =>
            {
                if (!seen.EndsWith(module.GetType().Name))
                {
                    seen += "/" + module.GetType().Name;

                    if (module is Intro)
                        TestGame.Press(Keys.Space);
                    else if (module is MainMenu)
                        game.Exit();
                }
            });

            Assert.Equal("/Intro/MainMenu", seen);
        }

        [Fact]
        public void QuitFromTheMenuSaysGoodbyeAndSavesTheSettings()
        {
            File.Delete(ConfigHelper.SettingsFile);
            var seen = "";
            Main.StartModule = ModuleBase.Modules.MainMenu;

            TestGame.Run((game, module, update) =>
            {
                if (!seen.EndsWith(module.GetType().Name))
                {
                    seen += "/" + module.GetType().Name;

                    if (module is MainMenu)
                    {
                        // Left from the first character wraps round to Quit
                        TestGame.Press(Keys.Left);
                    }
                }
                else if (module is MainMenu && update % 20 == 0)
                {
                    TestGame.Press(Keys.Enter);
                }
            });

            Main.StartModule = ModuleBase.Modules.Intro;
            Assert.Equal("/MainMenu/ByeBye", seen);
            Assert.True(File.Exists(ConfigHelper.SettingsFile));
        }
    }
}

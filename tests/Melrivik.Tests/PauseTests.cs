/*
 * Checks pause behaviour through the game loop's private state: frozen movement, the volume
 * sliders, the quit question, boss mode and the message queue. Each test hands a script to
 * MansionTests.Play, which calls it once per update with the loop and the update count. The script
 * types keys through TestGame, which presses one key about every four updates and holds it for
 * three. Fields are read by reflection, so renaming a private field in GameLoop breaks these
 * tests.
 */
using System.Reflection;
using Melrivik.Helper;
using Melrivik.Modules;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melrivik.Tests
{
    public class PauseTests
    {
        /// <summary>
        /// Reads one of GameLoop's private fields by name.
        /// </summary>
        private static T Field<T>(GameLoop loop, string name) => TestGame.Field<T>(loop, name);

        [Fact]
        public void PauseFreezesPlayStepsTheVolumesAndAsksBeforeQuitting()
        {
            var log = "";
            var frozenAt = -1f;

            MansionTests.Play((loop, update) =>
            {
                // Read at the top of every call, so the value logged at update 150 is the popup
                // state at that update.
                var popup = Field<PopupMode>(loop, "_popup");

                switch (update)
                {
                    case 0:
                        SoundManager.SoundVolume = 80;
                        MusicManager.MusicVolume = 20;
                        TestGame.Type(Keys.Escape);
                        break;
                    // By update 40 the Escape typed at update 0 has been pressed and let go, so
                    // the pause popup is open.
                    case 40:
                        // Held direction keys don't move the player while paused
                        frozenAt = MansionTests.Player(loop).Body.X;
                        // Three Rights take the sound from 80 to its cap of 100, three Lefts take
                        // the music from 20 to 0, and the last Enter opens the quit question.
                        TestGame.Type(Keys.Up, Keys.Down, Keys.Down, Keys.Right, Keys.Right, Keys.Right, Keys.Down, Keys.Left, Keys.Left, Keys.Left, Keys.Down, Keys.Enter);
                        break;
                    case 150:
                        log += $"{popup} {MansionTests.Player(loop).Body.X == frozenAt} {SoundManager.SoundVolume} {MusicManager.MusicVolume} {Field<int>(loop, "_quitOption")}/";
                        // The first Enter answers No and the second asks again; Right then moves
                        // the quit cursor from 0 to 1.
                        TestGame.Type(Keys.Enter, Keys.Enter, Keys.Right);
                        break;
                    case 200:
                        log += Field<int>(loop, "_quitOption") + "/";
                        TestGame.Type(Keys.Enter);
                        break;
                }

                // Returning false leaves the end of the run to the untilModule argument.
                return false;
            }, untilModule: ModuleBase.Modules.MainMenu);

            // Quit asked (No first); No went back; asked again and Yes went to the menu
            Assert.Equal("Pause True 100 0 0/1/", log);
        }

        [Fact]
        public void BossModeCoversTheGameAndTheSameKeyGivesItBack()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                // F12 is typed twice, and each check comes about twenty updates after its key,
                // once that key has been pressed and let go.
                if (update == 0 || update == 30)
                    TestGame.Type(Keys.F12);

                if (update == 20 || update == 50)
                    log += $"{Field<PopupMode>(loop, "_popup")} {Field<bool>(loop, "_freeze")}/";

                return update == 50;
            });

            Assert.Equal("Boss True/None False/", log);
        }

        [Fact]
        public void MessagesWaitForTheirDelayAndForTheOneBefore()
        {
            var shown = new System.Collections.Generic.List<(int Update, string Text)>();
            // ShowMessage is private, so it is fetched by reflection and invoked with its three
            // arguments.
            var showMessage = typeof(GameLoop).GetMethod("ShowMessage", BindingFlags.NonPublic | BindingFlags.Instance);

            MansionTests.Play((loop, update) =>
            {
                if (update == 0)
                {
                    // Both messages are queued in the same update; only First has a nonzero third
                    // argument.
                    showMessage.Invoke(loop, new object[] { "First", 30, 10 });
                    showMessage.Invoke(loop, new object[] { "Second", 30, 0 });
                }

                var message = Field<string>(loop, "_message");

                // Records a message only when the visible text changes while its timer is running,
                // so each message is logged once.
                if (Field<int>(loop, "_messageTimer") > 0 && (shown.Count == 0 || shown[^1].Text != message))
                    shown.Add((update, message));

                // Stops after two messages, or after 300 updates if the second never comes.
                return shown.Count == 2 || update > 300;
            });

            Assert.Equal("First", shown[0].Text);
            Assert.InRange(shown[0].Update, 10, 15);
            Assert.Equal("Second", shown[1].Text);
            // Second must wait behind First even though its own third argument is 0.
            Assert.True(shown[1].Update >= shown[0].Update + 25);
        }
    }
}

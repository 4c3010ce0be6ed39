using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Melrivik.Modules;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Melrivik.Tests
{
    /// <summary>
    /// Runs the game (Main, as Program starts it) with a script called on every update, and presses keys for it.
    /// Settings and logs go to a fresh folder of the test run.
    /// </summary>
    public static class TestGame
    {
        private static readonly List<Keys> _keyboard = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) ?? new List<Keys>();

        [ModuleInitializer]
        internal static void UseOwnConfigFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "MelrivikTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }

        /// <summary>
        /// Runs the game until it exits; the script gets the current module and the update count.
        /// </summary>
        public static void Run(Action<Main, ModuleBase, int> script, int maxUpdates = 3000)
        {
            var game = new Main();
            game.Components.Add(new Script(game, script, maxUpdates));
            game.Run();
        }

        public static ModuleBase CurrentModule(Main game)
        {
            return (ModuleBase)typeof(Main).GetField("_currentModule", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        /// <summary>
        /// Holds the key down for a few updates.
        /// </summary>
        public static void Press(Keys key)
        {
            _keyboard.Add(key);
            _releases.Add((key, 3));
        }

        private static readonly List<(Keys Key, int Updates)> _releases = new List<(Keys, int)>();

        private class Script : GameComponent
        {
            private readonly Action<Main, ModuleBase, int> _script;
            private readonly int _maxUpdates;
            private int _updates;

            public Script(Main game, Action<Main, ModuleBase, int> script, int maxUpdates) : base(game)
            {
                _script = script;
                _maxUpdates = maxUpdates;
                typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, new object[] { _keyboard });
            }

            public override void Update(GameTime gameTime)
            {
                for (var i = _releases.Count - 1; i >= 0; i--)
                {
                    _releases[i] = (_releases[i].Key, _releases[i].Updates - 1);

                    if (_releases[i].Updates == 0)
                    {
                        _keyboard.Remove(_releases[i].Key);
                        _releases.RemoveAt(i);
                    }
                }

                _updates++;
                Assert.True(_updates < _maxUpdates, "The script ran out of updates in " + CurrentModule((Main)Game).GetType().Name);
                _script((Main)Game, CurrentModule((Main)Game), _updates);
            }
        }
    }
}

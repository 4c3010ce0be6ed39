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
    /// The one game of the test run (MonoGame 3.8.3 can't make a second game in a process), created as Program
    /// creates it and advanced frame by frame. A script is called on every update of the game; keys are pressed
    /// for it. Settings and logs go to a fresh folder of the test run.
    /// </summary>
    public static class TestGame
    {
        /// <summary>
        /// Handed to Keyboard once; afterwards only its contents change, and the game reads
        /// whatever keys it holds.
        /// </summary>
        private static readonly List<Keys> _keyboard = new List<Keys>();
        /// <summary>
        /// Keys held now, with the updates left before each is let go.
        /// </summary>
        private static readonly List<(Keys Key, int Updates)> _releases = new List<(Keys, int)>();
        /// <summary>
        /// Waits until nothing is held, so each typed key is a separate press.
        /// </summary>
        private static readonly Queue<Keys> _typed = new Queue<Keys>();
        private static Func<Main, ModuleBase, int, bool> _script;
        private static int _updates;
        private static bool _done;
        private static Main _game;

        [ModuleInitializer]
        internal static void UseOwnConfigFolder()
        {
            // A new GUID gives each test run its own empty folder, so no earlier settings are
            // read.
            var folder = Path.Combine(Path.GetTempPath(), "MelrivikTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // Runs as the test assembly loads, before any test creates the game and looks up its
            // settings.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }

        public static Main Game
        {
            get
            {
                if (_game == null)
                {
                    _game = new Main();
                    // Added before the first frame so the script runs on every update of the game.
                    _game.Components.Add(new Script(_game));
                    typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { _keyboard });
                    // The first frame initializes the game and loads its content.
                    _game.RunOneFrame();
                }

                return _game;
            }
        }

        /// <summary>
        /// Switches the game to a module, as Main does when a module says Goto.
        /// </summary>
        public static void Start(ModuleBase.Modules module)
        {
            typeof(Main).GetMethod("SwitchModule", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, new object[] { module, false });
        }

        /// <summary>
        /// Runs the game until the script, given the current module and the update count, returns true.
        /// </summary>
        public static void Run(Func<Main, ModuleBase, int, bool> script, int maxUpdates = 3000)
        {
            var game = Game;
            _script = script;
            // The update count starts again at 1 for every script.
            _updates = 0;
            _done = false;

            // The time since the last test's frames is not the game's to catch up on
            game.ResetElapsedTime();

            try
            {
                while (!_done)
                {
                    game.RunOneFrame();
                    // _updates counts only script calls. When it runs out, the throw goes through
                    // the catch below like any other failure.
                    Assert.True(_updates < maxUpdates, "The script ran out of updates in " + CurrentModule(game).GetType().Name);
                }
            }
            catch
            {
                // A failure half way through a draw leaves the sprite batch begun; end it for the next test
                try
                {
                    Melrivik.Helper.GraphicsManager.MainSpriteBatch.End();
                }
                catch (InvalidOperationException)
                {
                }

                // Rethrows the original failure, not the one from End.
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so no held key leaks into the next test.
                _keyboard.Clear();
                _releases.Clear();
                _typed.Clear();
            }
        }

        public static ModuleBase CurrentModule(Main game)
        {
            return (ModuleBase)typeof(Main).GetField("_currentModule", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        /// <summary>
        /// A private field of the game's own objects.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            // GetField looks only at the runtime type, so a private field declared in a base class
            // is not found, and a missing field ends in a NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Calls a private method of the game's own objects.
        /// </summary>
        public static object Call(object owner, string name, params object[] arguments)
        {
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, arguments);
        }

        /// <summary>
        /// Sets a private field of the game's own objects.
        /// </summary>
        public static void Set(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
        }

        /// <summary>
        /// Holds the key down for a few updates.
        /// </summary>
        public static void Press(Keys key)
        {
            _keyboard.Add(key);
            // Counted down at the start of each Script update, so the key is let go on the third
            // one.
            _releases.Add((key, 3));
        }

        /// <summary>
        /// Presses the keys one after another.
        /// </summary>
        public static void Type(params Keys[] keys)
        {
            foreach (var key in keys)
                _typed.Enqueue(key);
        }

        /// <summary>
        /// True once every typed key has been pressed and let go.
        /// </summary>
        public static bool Typed => _typed.Count == 0 && _releases.Count == 0;

        private class Script : GameComponent
        {
            public Script(Main game) : base(game)
            {
            }

            public override void Update(GameTime gameTime)
            {
                // Walks backwards so RemoveAt doesn't skip the entry after a removed one.
                for (var i = _releases.Count - 1; i >= 0; i--)
                {
                    // List items are tuple copies, so the countdown is written back as a new
                    // tuple.
                    _releases[i] = (_releases[i].Key, _releases[i].Updates - 1);

                    if (_releases[i].Updates == 0)
                    {
                        // Remove takes one occurrence, so a key pressed twice stays down until
                        // both countdowns end.
                        _keyboard.Remove(_releases[i].Key);
                        _releases.RemoveAt(i);
                    }
                }

                // The next typed key waits until every held key is let go and the update count is
                // a multiple of four.
                if (_releases.Count == 0 && _typed.Count > 0 && _updates % 4 == 0)
                    Press(_typed.Dequeue());

                if (_script != null && !_done)
                {
                    _updates++;
                    _done = _script((Main)Game, CurrentModule((Main)Game), _updates);
                }
            }
        }
    }
}

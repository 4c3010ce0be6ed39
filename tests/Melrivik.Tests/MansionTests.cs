/*
 * Drives whole games of the mansion through TestGame, starting from the main menu and reading or
 * setting GameLoop's private fields by name. Play is the entry point the other test classes share:
 * it presses Enter on the menu until a game loop runs and shortens the opening. It then calls the
 * script once per update with a counter, stopping when the script returns true or when a given
 * module appears. Player, ChangeRoom and Calm reach into the loop to move between rooms and to
 * clear out anything that would move the player. The tests cover the start position, door travel,
 * the trap door and gates.
 */
using System.Linq;
using Melrivik.Helper;
using Melrivik.Modules;
using Melrivik.Objects;
using Melrivik.Physics2D;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melrivik.Tests
{
    public class MansionTests
    {
        /// <summary>
        /// Starts a game as the Knight from the menu and runs the script once play has begun.
        /// </summary>
        internal static void Play(System.Func<GameLoop, int, bool> script, string startRoom = "001", ModuleBase.Modules? untilModule = null)
        {
            // StartRoom is static state that the new game reads. The finally block restores "001",
            // so later tests start in the default room even if the script throws.
            Main.StartRoom = startRoom;
            TestGame.Start(ModuleBase.Modules.MainMenu);
            var started = 0;

            try
            {
                TestGame.Run((game, module, update) =>
                {
                    // Enter is repeated on every 20th update while the menu is showing and play
                    // hasn't begun.
                    if (module is MainMenu && started == 0 && update % 20 == 0)
                        TestGame.Press(Keys.Enter);

                    // untilModule lets a test run past the game loop, for example to the Completed
                    // screen, and it only counts once the script has started.
                    if (untilModule != null && started > 0 && module.GetType().Name == untilModule.ToString())
                        return true;

                    // The screen tears open in a moment
                    if (module is GameLoop opening && started == 0 && TestGame.Field<GameLoopState>(opening, "_state") == GameLoopState.Generating)
                        TestGame.Set(opening, "_stateCounter", System.Math.Min(TestGame.Field<int>(opening, "_stateCounter"), 122));

                    // The script runs only in GameLoop once Generating is over. started++ passes 0
                    // on the first call and then counts the calls, and once it is positive the
                    // state is no longer checked.
                    return module is GameLoop loop && (started > 0 || TestGame.Field<GameLoopState>(loop, "_state") != GameLoopState.Generating) && script(loop, started++);
                });
            }
            finally
            {
                Main.StartRoom = "001";
            }
        }

        internal static GameObject Player(GameLoop loop) => TestGame.Field<GameObject>(loop, "_player");

        /// <summary>
        /// Leaves the room as the game does when the player walks through a door, coming in at the destination's door.
        /// </summary>
        internal static void ChangeRoom(GameLoop loop, string room, int doorIndex)
        {
            // The order matters: the old room is left before the map's current room changes, and
            // ProcessDoorHit then places the player at door doorIndex of the new room.
            TestGame.Call(loop, "LeaveRoom");
            MapManager.SetCurrentRoom(room);
            TestGame.Call(loop, "ProcessDoorHit", doorIndex);
        }

        /// <summary>
        /// Clears the room of its enemies and actors, so that nothing hurts or pushes the player.
        /// </summary>
        internal static void Calm(GameLoop loop)
        {
            // Iterates over a copy, since KillEnemy is called for each enemy while the loop's list
            // is in use.
            foreach (var enemy in TestGame.Field<GameObjectList>(loop, "_enemies").ToList())
                TestGame.Call(loop, "KillEnemy", enemy);

            foreach (var name in new[] { "_devil", "_ghost", "_frankenstein", "_quasimodo" })
            {
                var actor = TestGame.Field<Actor>(loop, name);

                if (actor.GameObject != null)
                    TestGame.Call(loop, "RemoveObject", actor.GameObject);

                // GameObject is set to null even when it already was, so every actor ends up with
                // no object in the room.
                actor.GameObject = null;
            }
        }

        [Fact]
        public void ANewGameStartsInRoom001InsideTheMainDoor()
        {
            string room = null;
            (float X, float Y) position = default;

            Play((loop, update) =>
            {
                room = MapManager.CurrentRoom.ID;
                // Read on the first script call, before anything has moved the player.
                position = (Player(loop).Body.X, Player(loop).Body.Y);
                return true;
            });

            Assert.Equal("001", room);
            Assert.Equal((37f, 6f), position);
        }

        [Fact]
        public void WalkingIntoAnOpenDoorTakesThePlayerToTheDestinationsDoor()
        {
            string room = null;
            (float X, float Y) position = default;

            Play((loop, update) =>
            {
                if (update == 0)
                {
                    // Into the open north west doorway of the entrance hall
                    TestGame.Field<GateList>(loop, "_gates")[1].Open(true);
                    Player(loop).Body.X = 80;
                    Player(loop).Body.Y = 37;
                    // Returning false keeps the run going through the room change.
                    return false;
                }

                // The room change passes through other states, so the result is read only once
                // play is Normal again.
                if (TestGame.Field<GameLoopState>(loop, "_state") != GameLoopState.Normal)
                    return false;

                room = MapManager.CurrentRoom.ID;
                position = (Player(loop).Body.X, Player(loop).Body.Y);
                return true;
            });

            // The library's door 0 is in its south east wall at offset 40
            Assert.Equal("002", room);
            Assert.Equal((6f, 37f), position);
            // Entering a room marks it Visited in the map data.
            Assert.True(MapManager.MapData.Rooms.GetByID("002").Visited);
        }

        [Fact]
        public void TheTrapDoorDropsThePlayerALevel()
        {
            var states = "";

            Play((loop, update) =>
            {
                var state = TestGame.Field<GameLoopState>(loop, "_state");

                if (!states.EndsWith(state.ToString()))
                    states += "/" + state;

                if (update == 0)
                {
                    // Placed on the trap door of the start room 401 on the first call.
                    Player(loop).Body.X = 36;
                    Player(loop).Body.Y = 36;
                }

                // The run ends once play is Normal again in room 301.
                return state == GameLoopState.Normal && MapManager.CurrentRoom.ID == "301";
            }, "401");

            // Each state is logged only when it differs from the last, so repeats collapse into
            // the sequence of the fall.
            Assert.Equal("/Normal/Falling/Landed/Normal", states);
            Assert.Equal("The First Floor", MapManager.CurrentLevel);
        }

        [Fact]
        public void GatesStayShutUntilOpenedAndBlockTheWay()
        {
            var blocked = false;
            var open = false;

            Play((loop, update) =>
            {
                var gates = TestGame.Field<GateList>(loop, "_gates");

                // The main door (a main gate) never opens by itself; a white gate opens on its timer
                blocked = gates[0].Status == GateStatus.Closed && P2D.World.EntityList.Exists(gates[0].ID);
                // |= latches: once gate 1 has been seen open, open stays true even if the gate
                // shuts again.
                open |= gates[1].Status == GateStatus.Open;
                // 400 updates bound the run in case the white gate never opens.
                return open || update > 400;
            });

            Assert.True(blocked);
            Assert.True(open);
        }
    }
}

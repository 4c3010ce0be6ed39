/*
 * Exercises combat in the running game loop: firing and bullet life, a bullet killing an enemy,
 * enemies of every movement staying in their rooms, hits, lives and game over, restarting a room,
 * enemies coming back and the grim reaper. Each test gives MansionTests.Play a callback that gets
 * the loop and an update count, acts at chosen updates, reads and sets the loop's private fields
 * by name through TestGame, and returns true once it has seen enough. What it sees is kept in
 * local counters or strings, which the asserts check after the run.
 */
using System.Collections.Generic;
using System.Linq;
using Melrivik.Iso;
using Melrivik.Helper;
using Melrivik.Modules;
using Melrivik.Objects;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melrivik.Tests
{
    public class CombatTests
    {
        /// <summary>
        /// Shortcut to the loop's _enemies list, used by several tests below.
        /// </summary>
        private static GameObjectList Enemies(GameLoop loop) => TestGame.Field<GameObjectList>(loop, "_enemies");

        [Fact]
        public void FiringIsLimitedByTheBulletDelayAndBulletsLiveTheirLife()
        {
            var fired = 0;
            var lastBulletID = 0;
            var alive = 0;

            MansionTests.Play((loop, update) =>
            {
                // Space is pressed only while update < 2·BulletDelay − 4, a window the test
                // expects to hold two shots BulletDelay apart but not a third.
                if (update < GameVariation.BulletDelay * 2 - 4)
                {
                    // Fire held down
                    TestGame.Press(Keys.Space);
                }

                // On the first call lastBulletID is still 0; from then on it holds the _bulletID
                // seen at update 0, so the final value counts only the IDs handed out after update
                // 0.
                fired = TestGame.Field<int>(loop, "_bulletID") - lastBulletID;

                if (update == 0)
                    lastBulletID = TestGame.Field<int>(loop, "_bulletID");

                alive = TestGame.Field<GameObjectList>(loop, "_bullets").Count;
                // The run goes on BulletLife + 5 updates past the end of the firing window, so
                // every bullet should have run out its life and _bullets be empty.
                return update == GameVariation.BulletDelay * 2 + GameVariation.BulletLife + 5;
            });

            Assert.Equal(2, fired);
            Assert.Equal(0, alive);
        }

        [Fact]
        public void ABulletKillsTheEnemyItHits()
        {
            var killed = false;

            MansionTests.Play((loop, update) =>
            {
                if (update == 0)
                {
                    MansionTests.Calm(loop);

                    // An enemy right in front of the player (facing north east, from the main door), held still
                    TestGame.Call(loop, "AddEnemy", "Spider", Movement.MovementType.Standard, 36, 22, EntityDirection.SouthEast, 2, 0);
                    Enemies(loop)[0].MovementHandler = new Movement(Movement.MovementType.Standard, 1000);
                    // With _bulletDelay zeroed, the Space press can fire without first waiting out
                    // a delay.
                    TestGame.Set(loop, "_bulletDelay", 0);
                    TestGame.Press(Keys.Space);
                }

                killed = Enemies(loop).Count == 0;
                // Giving up at update 100 makes a miss fail the assert instead of running on.
                return killed || update == 100;
            });

            Assert.True(killed);
        }

        [Fact]
        public void EnemiesOfEveryMovementTheRoomsNameMoveAndStayInsideTheirRoom()
        {
            // Between them, these rooms' enemies, bugs and bats have every movement
            var rooms = new[] { "001", "003", "203", "104", "101", "301" };
            // First sighting of each enemy: its position and the update at which it was seen.
            var starts = new Dictionary<GameObject, (float X, float Y, int Update)>();
            // Greatest distance, as |dx| + |dy|, each enemy has reached from its start; a move
            // from (10,10) to (13,11) gives 3 + 1 = 4, just enough to count below.
            var moved = new Dictionary<GameObject, float>();
            var movedKinds = new SortedSet<string>();
            // Every breach is collected as text, so the final assert shows all of them at once.
            var faults = "";
            var next = 0;

            MansionTests.Play((loop, update) =>
            {
                // Nothing hurts the player meanwhile
                TestGame.Set(loop, "_invincibilityCounter", 10);

                foreach (var enemy in Enemies(loop).Where(e => e.IsoObject.Visible))
                {
                    var body = enemy.Body;
                    var size = MapManager.CurrentRoom.Size;

                    if (!starts.ContainsKey(enemy))
                        starts[enemy] = (body.X, body.Y, update);

                    moved[enemy] = System.Math.Max(moved.GetValueOrDefault(enemy), System.Math.Abs(body.X - starts[enemy].X) + System.Math.Abs(body.Y - starts[enemy].Y));

                    // Inside the walls, in whole pixels as the physics sees it
                    if ((int)body.X < 0 || (int)body.Y < 0 || (int)body.X + body.SizeX > size.SizeX || (int)body.Y + body.SizeY > size.SizeY)
                        faults += $"{enemy.MovementHandler.Type} left {MapManager.CurrentRoom.ID} at {body.X} {body.Y}/";
                }

                // Update 0 also passes, so the player goes straight to room 001; rooms change at
                // 0, 300, … 1500, and at 1800 the sixth room's tally is taken and the run ends.
                if (update % 300 != 0)
                    return false;

                // When the player leaves, of each movement at least one enemy that has been about for two seconds
                // has moved (another enemy may rightly hold one back)
                foreach (var enemy in Enemies(loop).Where(e => starts.TryGetValue(e, out var start) && update - start.Update > 120 && moved[e] >= 4))
                    movedKinds.Add(enemy.MovementHandler.Type.ToString());

                if (next == rooms.Length)
                    return true;

                // The first room's spiders, not yet appeared, wait at one spot when the player leaves
                if (update == 0)
                    foreach (var enemy in Enemies(loop))
                        (enemy.Body.X, enemy.Body.Y) = (30, 30);

                // next++ moves on to the room for the following 300-update turn.
                MansionTests.ChangeRoom(loop, rooms[next++], 0);

                // Out of the enemies' way, beyond the corner of the walls
                MansionTests.Player(loop).Body.X = -30;
                MansionTests.Player(loop).Body.Y = -30;
                return false;
            });

            Assert.Equal("", faults);
            // Every MovementType name must be among the moved kinds; both sides are sorted by name
            // so the sequences compare in order.
            Assert.Equal(System.Enum.GetNames(typeof(Movement.MovementType)).OrderBy(n => n), movedKinds);
        }

        [Fact]
        public void AHitHurtsOnceWhileInvincibleAndTheLastLifeLostEndsTheGame()
        {
            var log = "";
            var seen = "";

            MansionTests.Play((loop, update) =>
            {
                var state = TestGame.Field<GameLoopState>(loop, "_state");

                // A state is added only when it differs from the last one recorded, so seen lists
                // each change of state once.
                if (!seen.EndsWith(state.ToString()))
                    seen += "/" + state;

                if (update == 0)
                {
                    // Two hits of 30 in the same update must leave 70, not 40: the second falls
                    // within the invincibility the first began.
                    TestGame.Call(loop, "Hurt", 30);
                    TestGame.Call(loop, "Hurt", 30);
                    log += TestGame.Field<int>(loop, "_health") + "/";
                    // With one life left and invincibility cleared, a hit of 80 against the 70
                    // left empties the health and spends the last life.
                    TestGame.Set(loop, "_lives", 1);
                    TestGame.Set(loop, "_invincibilityCounter", 0);
                    TestGame.Call(loop, "Hurt", 80);
                }

                // The callback never ends the run itself; the run lasts until the GameOver module
                // is reached.
                return false;
            }, untilModule: ModuleBase.Modules.GameOver);

            Assert.Equal("70/", log);
            Assert.Equal("/Normal/Dying/LivesGone", seen);
        }

        [Fact]
        public void AHitThatEmptiesTheHealthInADoorwayIsNotUndoneByTheDoor()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                if (update == 0)
                {
                    // Into the open north west doorway, where the devil waits
                    MansionTests.Calm(loop);
                    TestGame.Field<GateList>(loop, "_gates")[1].Open(true);
                    MansionTests.Player(loop).Body.X = 80;
                    MansionTests.Player(loop).Body.Y = 37;
                    var devil = TestGame.Field<Actor>(loop, "_devil");
                    // The devil is put on the player's own spot, 80,37, and set chasing, so its
                    // hit comes on the next update.
                    TestGame.Call(loop, "AddActor", devil, 80, 37);
                    devil.State = ActorState.Chasing;
                    // One health point makes that hit fatal.
                    TestGame.Set(loop, "_health", 1);
                    return false;
                }

                // On the first update after setup the state must already be Dying and the room
                // still 001, so the doorway did not carry the player on.
                log = $"{TestGame.Field<GameLoopState>(loop, "_state")} {MapManager.CurrentRoom.ID}";
                return true;
            });

            Assert.Equal("Dying 001", log);
        }

        [Fact]
        public void LosingALifeWithLivesLeftRestartsTheRoomAtItsDoor()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                if (update == 0)
                {
                    // Moving the player off 37 lets the expected X of 37 show that the restart
                    // placed it back at the door.
                    MansionTests.Player(loop).Body.X = 50;
                    TestGame.Call(loop, "Hurt", 100);
                }

                // The first Normal state after update 0 is the restart: lives down to 2 and health
                // back to 100.
                if (update > 0 && TestGame.Field<GameLoopState>(loop, "_state") == GameLoopState.Normal)
                {
                    log = $"{TestGame.Field<int>(loop, "_lives")} {TestGame.Field<int>(loop, "_health")} {MansionTests.Player(loop).Body.X}";
                    return true;
                }

                return false;
            });

            Assert.Equal("2 100 37", log);
        }

        [Fact]
        public void EnemiesLeftAliveComeBackWhenThePlayerDoes()
        {
            var counts = "";

            MansionTests.Play((loop, update) =>
            {
                // Keeps the player unhurt while waiting for every enemy to appear.
                TestGame.Set(loop, "_invincibilityCounter", 10);

                // Once they have all appeared
                if (Enemies(loop).All(e => e.IsoObject.Visible))
                {
                    counts += Enemies(loop).Count + "/";
                    MansionTests.ChangeRoom(loop, "002", 0);
                    MansionTests.ChangeRoom(loop, "001", 1);
                    // After leaving for 002 and coming back to 001 the same two enemies must be
                    // there, each with SpawnCountdown 0.
                    counts += Enemies(loop).Count + "/" + Enemies(loop).Count(e => e.MovementHandler.SpawnCountdown == 0);
                    return true;
                }

                return false;
            });

            Assert.Equal("2/2/2", counts);
        }

        [Fact]
        public void TheGrimReaperComesForALingererFollowsThroughADoorAndFleesTheCross()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                var reaper = TestGame.Field<Actor>(loop, "_grimReaper");

                // A large _roomTime makes the player a lingerer, which brings the reaper.
                if (update == 0)
                    TestGame.Set(loop, "_roomTime", 50000.0);

                if (update == 2)
                {
                    log += reaper.State + "/";
                    // Changing room to 002 must move the reaper from Chasing to FollowDelay.
                    MansionTests.ChangeRoom(loop, "002", 0);
                    log += reaper.State + "/";
                }

                if (update == 130)
                {
                    // By update 130 it must have followed and be chasing again with a GameObject;
                    // turning the first pocket into a Cross must then send it Escaping by update
                    // 140.
                    log += $"{reaper.State} {reaper.GameObject != null}/";
                    var pockets = TestGame.Field<PocketList>(loop, "_pockets");
                    pockets[0].ID = pockets[0].EntityType = "Cross";
                }

                if (update == 140)
                    log += reaper.State + "/";

                // The run ends once the reaper is Disabled after the Escaping check.
                return reaper.State == ActorState.Disabled && update > 140;
            });

            Assert.Equal("Chasing/FollowDelay/Chasing True/Escaping/", log);
        }
    }
}

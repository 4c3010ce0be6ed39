/*
 * Plays short games through MansionTests.Play and checks how objects behave. It covers collecting
 * and dropping through the pockets, chests, objects left in a room, and the coloured, skeleton and
 * main keys at gates. It also covers pocket flashing and blinking, the player's shadow, a particle
 * animation and the seeded contents of the chests. Carry puts entity types straight into the first
 * pockets and moves their world entities to the POCKET room, as collecting does. PushNorthWest
 * holds the player against the north west gate, so the gate's opening check runs each update. Most
 * scripts act at fixed update numbers and log state into a string that is compared at the end.
 */
using System.Linq;
using Melrivik.Helper;
using Melrivik.Modules;
using Melrivik.Objects;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Melrivik.Tests
{
    public class ObjectTests
    {
        private static PocketList Pockets(GameLoop loop) => TestGame.Field<PocketList>(loop, "_pockets");

        private static void Carry(GameLoop loop, params string[] entityTypes)
        {
            for (var i = 0; i < entityTypes.Length; i++)
            {
                // As if it had been seen in a room
                Iso.IsoEngine.EntityManager.GetEntityFrame(Iso.FrameType.Base, entityTypes[i], 0, true, true);
                // Pocket i gets entityTypes[i], so the argument order is the pocket order. ID and
                // EntityType are both the type name, which is also the ID looked up in
                // WorldEntities below.
                Pockets(loop)[i].ID = entityTypes[i];
                Pockets(loop)[i].EntityType = entityTypes[i];
                // POCKET is the room a collected object has, as the first test's log shows.
                MapManager.WorldEntities.GetByID(entityTypes[i]).Room = "POCKET";
            }
        }

        /// <summary>
        /// Pushes the player against door doorIndex's gate of the room (a north west door at offset 40).
        /// </summary>
        private static void PushNorthWest(GameLoop loop)
        {
            var body = MansionTests.Player(loop).Body;
            // X is raised to at least 72 but never pulled back, and Y 37 lines the player up with
            // the door.
            body.X = System.Math.Max(body.X, 72);
            body.Y = 37;
            // A top speed of 1 with an acceleration of 1 along X moves the player slowly into the
            // gate on each update this is called.
            body.MaxSpeedX = 1;
            body.Accelerate(1, 0);
        }

        [Fact]
        public void CollectedObjectsTurnThroughThePocketsAndFallOutWhereThePlayerStands()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                var player = MansionTests.Player(loop);

                if (update == 0)
                {
                    // Beside the coin of the entrance hall, then collect four times
                    player.Body.X = 30;
                    player.Body.Y = 53;
                    // Z is the collect key in these tests.
                    TestGame.Type(Keys.Z);
                }
                else if (update == 10)
                {
                    // After one collect, the coin sits in the first pocket and its world entity's
                    // room is POCKET.
                    log += $"{Pockets(loop)[0].EntityType}:{MapManager.WorldEntities.GetByID("Coin").Room}/";
                    // Moved to 60, 30 before three more collects, which turn the coin through the
                    // pockets until it drops here.
                    player.Body.X = 60;
                    player.Body.Y = 30;
                    TestGame.Type(Keys.Z, Keys.Z, Keys.Z);
                }
                else if (update == 60)
                {
                    var coin = MapManager.WorldEntities.GetByID("Coin");
                    // Every pocket empty and the coin back in room 001 at 60 30 0 means the fourth
                    // collect dropped it where the player stood.
                    log += $"{Pockets(loop).Count(p => p.ID != string.Empty)}:{coin.Room}:{coin.Position}";
                    return true;
                }

                return false;
            });

            Assert.Equal("Coin:POCKET/0:001:60 30 0", log);
        }

        [Fact]
        public void CollectOpensAChestAndThenTakesItsObjectFromBesideIt()
        {
            var chestObject = "";
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                if (update == 0)
                {
                    // North of the chest, close enough to touch both it and the object it drops to its west
                    MansionTests.Calm(loop);
                    // SpawnObjectID names the object the chest holds, and it is read before the
                    // chest opens.
                    chestObject = MapManager.WorldEntities.GetByID("Chest1").SpawnObjectID;
                    MansionTests.Player(loop).Body.X = 46;
                    MansionTests.Player(loop).Body.Y = 50;
                    TestGame.Type(Keys.Z);
                }
                else if (update == 20)
                {
                    // After the first collect, the chest's object has been placed in room 002.
                    log += MapManager.WorldEntities.GetByID(chestObject).Room + "/";
                    // The second collect picks it up, putting it in the first pocket.
                    TestGame.Type(Keys.Z);
                }
                else if (update == 40)
                {
                    log += Pockets(loop)[0].ID;
                    return true;
                }

                return false;
            }, "002");

            Assert.Equal("002/" + chestObject, log);
        }

        [Fact]
        public void ObjectsStayWhereTheyWereLeftAfterLeavingTheRoom()
        {
            var found = false;

            MansionTests.Play((loop, update) =>
            {
                var player = MansionTests.Player(loop);

                if (update == 0)
                {
                    // Push the coin to the middle, then leave through the north west door and come back
                    var coin = TestGame.Field<GameObjectList>(loop, "_objects").GetByID("Coin");
                    coin.Body.X = 50;
                    coin.Body.Y = 50;
                    // Called after moving the body, so that the coin's iso object follows it.
                    coin.RefreshIso();
                    // Going to room 002 and back to 001 through door 1 makes the loop leave and
                    // enter room 001 again.
                    MansionTests.ChangeRoom(loop, "002", 0);
                    MansionTests.ChangeRoom(loop, "001", 1);

                    // The room's enemies, built anew, would push the coin
                    MansionTests.Calm(loop);
                }
                else if (update == 5)
                {
                    var coin = TestGame.Field<GameObjectList>(loop, "_objects").GetByID("Coin");
                    // The coin must be found again at exactly 50, 50 after coming back.
                    found = coin != null && coin.Body.X == 50 && coin.Body.Y == 50;
                    return true;
                }

                return false;
            });

            Assert.True(found);
        }

        [Fact]
        public void AColouredGateOpensOnlyForItsKeyOrTheSkeletonKeyWhichSpendsALevel()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                var gates = TestGame.Field<GateList>(loop, "_gates");
                // Gate 2 of room 102 is the red gate.
                var redGate = gates[2];

                if (update == 0)
                    MansionTests.Calm(loop);

                // The player keeps pushing only while the gate is shut.
                if (redGate.Status == GateStatus.Closed)
                    PushNorthWest(loop);

                if (update == 40)
                {
                    // No key: shut, and the banner says why
                    log += $"{redGate.Status}:{TestGame.Field<string>(loop, "_message")}/";
                    // The green key doesn't fit the red gate, so only the skeleton key can open
                    // it.
                    Carry(loop, "GreenKey", "SkeletonKey");
                }
                else if (update > 40 && (TestGame.Field<int>(loop, "_skeletonKeyLevel") < 3 || update == 600))
                {
                    // The level is spent as the pocket draws it
                    log += $"{redGate.Status}:{TestGame.Field<int>(loop, "_skeletonKeyLevel")}/";
                    return true;
                }

                return false;
            }, "102");

            // Open:2 shows that the gate opened and that the skeleton key level now stands at 2.
            Assert.Equal("Closed:This gate needs the red key/Open:2/", log);
        }

        [Fact]
        public void TheRedKeyOpensTheRedGateWhileItIsCarried()
        {
            var status = GateStatus.Closed;

            MansionTests.Play((loop, update) =>
            {
                if (update == 0)
                {
                    MansionTests.Calm(loop);
                    Carry(loop, "RedKey");
                }

                // Read on every update, and the value from update 40 is the one asserted.
                status = TestGame.Field<GateList>(loop, "_gates")[2].Status;
                return update == 40;
            }, "102");

            Assert.Equal(GateStatus.Open, status);
        }

        [Fact]
        public void TheMainKeysOpenTheMainDoorOnlyInOrderAndTheWayOutCompletesTheGame()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                var mainGate = TestGame.Field<GateList>(loop, "_gates")[0];

                if (update == 0)
                {
                    MansionTests.Calm(loop);
                    // Carried in order: main keys 1, 2 and 3 in the first three pockets.
                    Carry(loop, "MainKey1", "MainKey2", "MainKey3");
                }

                if (update == 40)
                {
                    log += mainGate.Status + "/";
                    // Reversing the pockets puts the keys in the other order, and the log at
                    // update 80 shows that this order opens the door.
                    Pockets(loop).Reverse();
                }

                if (update == 80)
                {
                    log += mainGate.Status + "/";

                    // Out through the main door
                    MansionTests.Player(loop).Body.X = 37;
                    // Y -6 puts the player out through the main door, and two updates later the
                    // state is logged as AtTheEnd.
                    MansionTests.Player(loop).Body.Y = -6;
                }

                if (update == 82)
                    log += TestGame.Field<GameLoopState>(loop, "_state") + "/";

                // A slow frame as the ending closes: the game catches up and draws nothing that tick
                if (TestGame.Field<GameLoopState>(loop, "_state") == GameLoopState.AtTheEnd && TestGame.Field<int>(loop, "_stateCounter") == 355)
                    System.Threading.Thread.Sleep(400);

                // The script never ends the run itself; Play stops when the Completed module
                // appears.
                return false;
            }, untilModule: ModuleBase.Modules.Completed);

            // One room of the mansion's 18 was visited: the room outside doesn't count
            log += TestGame.Field<int>(TestGame.CurrentModule(TestGame.Game), "_rooms");
            Assert.Equal("Closed/Open/AtTheEnd/5", log);
        }

        [Fact]
        public void PocketsFlashWhileTheRoomHoldsTheirTargetAndBlinkWhileInUse()
        {
            var flashed = false;
            var shown = "";

            MansionTests.Play((loop, update) =>
            {
                // Holy water goes in pocket 0 and the hourglass in pocket 1.
                if (update == 0)
                    Carry(loop, "HolyWater", "Hourglass");

                // The devil haunts this cavern and its enemies are about
                flashed |= Pockets(loop)[0].Flashing;
                // A '-' is added on each update that pocket 1 is hidden, and a '+' on the first
                // update it shows again, so "-+" proves it blinked.
                shown += Pockets(loop)[1].IsVisible() ? "" : "-";
                shown += Pockets(loop)[1].IsVisible() && shown.EndsWith("-") ? "+" : "";
                return update == 60;
            }, "202");

            Assert.True(flashed);
            Assert.Contains("-+", shown);
        }

        [Fact]
        public void APlayerHiddenAndShownAgainIsShadedAgainByTheObjectAboveThem()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                // The player's iso object, whose LiveShadow texture is sampled on each update.
                var player = MansionTests.Player(loop).IsoObject;

                if (update == 0)
                {
                    MansionTests.Calm(loop);
                    // A red key placed right on top of the player, at their Z plus their height,
                    // so that it shades them.
                    Iso.IsoEngine.Scene.AddEntity("Above", "RedKey", (int)player.Position.X, (int)player.Position.Y, (int)player.Position.Z + player.SizeZ);
                }

                // Copies the shadow texture's pixels; any fully opaque pixel that isn't white
                // counts as shade.
                var pixels = new Microsoft.Xna.Framework.Color[player.LiveShadow.Width * player.LiveShadow.Height];
                player.LiveShadow.GetData(pixels);
                var shaded = pixels.Any(p => p.A == 255 && p != Microsoft.Xna.Framework.Color.White) ? "shaded" : "clear";

                // Shaded, then hidden until the shadow is wiped, then shown where they were
                if (!log.EndsWith(shaded))
                    log += "/" + shaded;

                // The player is hidden only while the log reads /clear/shaded, and is shown again
                // once the shadow has cleared.
                player.Visible = log != "/clear/shaded";
                // Stops at the expected four transitions, or at update 200.
                return log == "/clear/shaded/clear/shaded" || update == 200;
            });

            Assert.Equal("/clear/shaded/clear/shaded", log);
        }

        [Fact]
        public void AnAnimationShowsItsFirstFrameBeforeItsFirstChange()
        {
            TestGame.Start(ModuleBase.Modules.MainMenu);
            var glass = Iso.IsoEngine.EntityManager.CreateEntity("Glass", "Particle", 0, 0, 0);

            // The broken glass of a particle is frame 10 of the effects, and holds there
            glass.SetAnimation("GLASS");
            // Destroyed straight after SetAnimation, before any update can advance it, so
            // CurrentFrame is still the first frame.
            glass.Destroy();

            Assert.Equal(10, glass.Anim.CurrentFrame);
        }

        [Fact]
        public void EachChestHoldsADifferentChestObjectDrawnByTheSeed()
        {
            TestGame.Start(ModuleBase.Modules.MainMenu);
            // Resets with either flag must draw the same chest objects from the seed.
            MapManager.Reset(false);
            // The fixed world entities, two of them by the assert below, each name the object they
            // hold.
            var first = MapManager.WorldEntities.Where(e => e.Fixed).Select(e => e.SpawnObjectID).ToList();
            MapManager.Reset(true);
            var again = MapManager.WorldEntities.Where(e => e.Fixed).Select(e => e.SpawnObjectID).ToList();
            var chestObjects = MapManager.WorldEntities.GetChestObjects().Select(e => e.ID).ToList();

            Assert.Equal(2, first.Count);
            Assert.NotEqual(first[0], first[1]);
            Assert.All(first, id => Assert.Contains(id, chestObjects));
            // Equal lists in the same order show that the draw repeats.
            Assert.Equal(first, again);
        }
    }
}

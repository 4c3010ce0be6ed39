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
        private static GameObjectList Enemies(GameLoop loop) => TestGame.Field<GameObjectList>(loop, "_enemies");

        [Fact]
        public void FiringIsLimitedByTheBulletDelayAndBulletsLiveTheirLife()
        {
            var fired = 0;
            var lastBulletID = 0;
            var alive = 0;

            MansionTests.Play((loop, update) =>
            {
                if (update < GameVariation.BulletDelay * 2 - 4)
                {
                    // Fire held down
                    TestGame.Press(Keys.Space);
                }

                fired = TestGame.Field<int>(loop, "_bulletID") - lastBulletID;

                if (update == 0)
                    lastBulletID = TestGame.Field<int>(loop, "_bulletID");

                alive = TestGame.Field<GameObjectList>(loop, "_bullets").Count;
                return update == GameVariation.BulletDelay * 2 + GameVariation.BulletLife + 5;
            });

            Assert.Equal(2, fired);
            Assert.Equal(0, alive);
        }

        [Fact]
        public void ABulletKillsAnEnemyOfEachMovementItHits()
        {
            var movements = (Movement.MovementType[])System.Enum.GetValues(typeof(Movement.MovementType));
            var killed = "";
            var next = 0;
            var waited = 0;

            MansionTests.Play((loop, update) =>
            {
                if (update == 0)
                    MansionTests.Calm(loop);

                if (Enemies(loop).Count == 0 && update > 0 && next > 0)
                    killed += movements[next - 1] + " ";

                if (Enemies(loop).Count == 0 || waited++ > 100)
                {
                    if (next == movements.Length)
                        return true;

                    foreach (var enemy in Enemies(loop).ToList())
                        TestGame.Call(loop, "KillEnemy", enemy);

                    // An enemy right in front of the player (facing north east, from the main door), held still
                    TestGame.Call(loop, "AddEnemy", "Spider", movements[next], 36, 22, EntityDirection.SouthEast, 2, 0);
                    Enemies(loop)[0].MovementHandler = new Movement(movements[next++], 1000);
                    Enemies(loop)[0].Body.X = 36;
                    Enemies(loop)[0].Body.Y = 22;
                    TestGame.Set(loop, "_bulletDelay", 0);
                    TestGame.Press(Keys.Space);
                    waited = 0;
                }

                return false;
            });

            Assert.Equal("Standard Blaze Bug Bat Clagmyre Slug Crabber Cherub ", killed);
        }

        [Fact]
        public void AHitHurtsOnceWhileInvincibleAndTheLastLifeLostEndsTheGame()
        {
            var log = "";
            var seen = "";

            MansionTests.Play((loop, update) =>
            {
                var state = TestGame.Field<GameLoopState>(loop, "_state");

                if (!seen.EndsWith(state.ToString()))
                    seen += "/" + state;

                if (update == 0)
                {
                    TestGame.Call(loop, "Hurt", 30);
                    TestGame.Call(loop, "Hurt", 30);
                    log += TestGame.Field<int>(loop, "_health") + "/";
                    TestGame.Set(loop, "_lives", 1);
                    TestGame.Set(loop, "_invincibilityCounter", 0);
                    TestGame.Call(loop, "Hurt", 80);
                }

                return false;
            }, untilModule: ModuleBase.Modules.GameOver);

            Assert.Equal("70/", log);
            Assert.Equal("/Normal/Dying/LivesGone", seen);
        }

        [Fact]
        public void LosingALifeWithLivesLeftRestartsTheRoomAtItsDoor()
        {
            var log = "";

            MansionTests.Play((loop, update) =>
            {
                if (update == 0)
                {
                    MansionTests.Player(loop).Body.X = 50;
                    TestGame.Call(loop, "Hurt", 100);
                }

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
                if (update == 0)
                {
                    counts += Enemies(loop).Count + "/";
                    MansionTests.ChangeRoom(loop, "002", 0);
                    MansionTests.ChangeRoom(loop, "001", 1);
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

                if (update == 0)
                    TestGame.Set(loop, "_roomTime", 50000.0);

                if (update == 2)
                {
                    log += reaper.State + "/";
                    MansionTests.ChangeRoom(loop, "002", 0);
                    log += reaper.State + "/";
                }

                if (update == 130)
                {
                    log += $"{reaper.State} {reaper.GameObject != null}/";
                    var pockets = TestGame.Field<PocketList>(loop, "_pockets");
                    pockets[0].ID = pockets[0].EntityType = "Cross";
                }

                if (update == 140)
                    log += reaper.State + "/";

                return reaper.State == ActorState.Disabled && update > 140;
            });

            Assert.Equal("Chasing/FollowDelay/Chasing True/Escaping/", log);
        }
    }
}

/*
 * Checks the sound and music managers' static state: the delayed sound queue, clamping of both
 * volumes, and whether a song reports that it has ended. The managers are static, so values set
 * here last into later tests unless a test restores them.
 */
using Melrivik.Helper;
using Melrivik.Modules;
using Xunit;

namespace Melrivik.Tests
{
    public class SoundTests
    {
        [Fact]
        public void AQueuedSoundWaitsItsDelayAndResetForgetsTheQueue()
        {
            // Reading Game creates the test run's one game and runs a frame before any sound call.
            Assert.NotNull(TestGame.Game);
            // Clears anything an earlier test left in the queue.
            SoundManager.ResetSounds();

            // Queued with a delay of 2, it is still waiting after two refreshes and has left the
            // queue after the third.
            SoundManager.PlaySound(SoundManager.SFX.Chirp, 50, 2);
            SoundManager.Refresh();
            SoundManager.Refresh();
            var waiting = SoundManager.QueuedCount;
            SoundManager.Refresh();
            var played = SoundManager.QueuedCount;

            SoundManager.PlaySound(SoundManager.SFX.Chirp, 50, 5);
            // A sound with a delay of 5 is dropped before it can play.
            SoundManager.ResetSounds();

            Assert.Equal((1, 0, 0), (waiting, played, SoundManager.QueuedCount));
        }

        [Fact]
        public void VolumesStayWithinZeroToOneHundred()
        {
            SoundManager.SoundVolume = 130;
            MusicManager.MusicVolume = -20;

            Assert.Equal((100, 0), (SoundManager.SoundVolume, MusicManager.MusicVolume));

            // Restores ordinary volumes for later tests.
            SoundManager.SoundVolume = 80;
            MusicManager.MusicVolume = 80;
        }

        [Fact]
        public void ASongPlayedOnceEndsAndALoopingOneGoesOn()
        {
            TestGame.Start(ModuleBase.Modules.MainMenu);
            var log = "";

            // false plays the song once; SongEnded stays false until it finishes.
            MusicManager.PlaySong(MusicManager.Music.HighScore, false);
            log += MusicManager.SongEnded + "/";

            // The placeholder songs last 2.4 seconds
            TestGame.Run((game, module, update) => MusicManager.SongEnded || update > 600);
            log += MusicManager.SongEnded + "/";

            MusicManager.PlaySong(MusicManager.Music.Menu, true);
            // A looping song never reports an end, however long it runs.
            TestGame.Run((game, module, update) => update > 240);
            log += MusicManager.SongEnded;

            Assert.Equal("False/True/False", log);
        }
    }
}

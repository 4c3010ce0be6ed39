using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Melrivik.Helper
{
    /// <summary>
    /// Plays the sound effects, at once or queued with a delay, at the effects volume.
    /// </summary>
    public static class SoundManager
    {
        /// <summary>
        /// The sound effects; None (the data files' default) plays nothing.
        /// </summary>
        public enum SFX
        {
            None,
            Chirp,
            Step1,
            Reject,
            GateLift,
            GateDrop,
            Slop,
            Tick,
            Pickup,
            Drop,
            ChestOpen,
            Fire,
            Ricochet,
            EnemyAppear,
            EnemyDie,
            Hurt,
            Die,
            Lightning,
            ReaperBreath,
            DevilLaugh,
            GhostWail,
            FrankGroan,
            Bell
        }

        #region Variables

        private static readonly Dictionary<SFX, SoundEffect> _sounds = new Dictionary<SFX, SoundEffect>();
        private static readonly List<SoundQueueItem> _queue = new List<SoundQueueItem>();
        private static int _soundVolume = 80;

        #endregion

        #region Properties

        /// <summary>
        /// The effects volume, 0 to 100.
        /// </summary>
        public static int SoundVolume
        {
            get => _soundVolume;
            set
            {
                _soundVolume = Math.Clamp(value, 0, 100);
                PersistentSound.RefreshVolumes();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads a sound for every effect from Content/Sounds.
        /// </summary>
        public static void Initialise(ContentManager content)
        {
            foreach (SFX sfx in Enum.GetValues(typeof(SFX)))
            {
                if (sfx != SFX.None)
                    _sounds[sfx] = content.Load<SoundEffect>("Sounds/" + sfx);
            }
        }

        public static SoundEffect GetSound(SFX sfx)
        {
            return _sounds[sfx];
        }

        /// <summary>
        /// Plays a sound now at the effects volume.
        /// </summary>
        public static void PlaySound(SFX sfx)
        {
            PlaySound(sfx, 100);
        }

        /// <summary>
        /// Plays a sound now at a share of the effects volume.
        /// </summary>
        public static void PlaySound(SFX sfx, int volumePercent)
        {
            if (sfx != SFX.None && _soundVolume > 0 && _sounds.TryGetValue(sfx, out var sound))
                sound.Play(_soundVolume / 100f * Math.Clamp(volumePercent, 0, 100) / 100f, 0f, 0f);
        }

        /// <summary>
        /// Queues a sound to play after a delay of that many ticks.
        /// </summary>
        public static void PlaySound(SFX sfx, int volumePercent, int delay)
        {
            _queue.Add(new SoundQueueItem(sfx, volumePercent, delay));
        }

        /// <summary>
        /// Called every tick: plays the queued sounds whose delay has run out.
        /// </summary>
        public static void Refresh()
        {
            for (var i = _queue.Count - 1; i >= 0; i--)
            {
                if (_queue[i].Delay > 0)
                {
                    _queue[i].Delay--;
                    continue;
                }

                PlaySound(_queue[i].Sound, _queue[i].VolumePercent);
                _queue.RemoveAt(i);
            }
        }

        /// <summary>
        /// Forgets the queued sounds and stops the looping ones (on every module change).
        /// </summary>
        public static void ResetSounds()
        {
            _queue.Clear();
            PersistentSound.StopAll();
        }

        /// <summary>
        /// The number of sounds waiting in the queue.
        /// </summary>
        public static int QueuedCount => _queue.Count;

        #endregion
    }
}

/*
 * Wraps one looping sound effect that its owner starts and stops, creating a fresh
 * SoundEffectInstance on each Start and disposing it on Stop. A static list of the sounds now
 * playing lets SoundManager reach them all, to follow a volume change or to stop them on reset.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace Melrivik.Helper
{
    /// <summary>
    /// A looping sound that an actor owns while it is present, at the effects volume.
    /// </summary>
    public class PersistentSound
    {
        #region Variables

        /// <summary>
        /// Holds just the sounds with a live instance, so RefreshVolumes never touches a disposed
        /// one.
        /// </summary>
        private static readonly List<PersistentSound> _playing = new List<PersistentSound>();
        private readonly SoundManager.SFX _sound;
        private SoundEffectInstance _instance;

        #endregion

        #region Constructors

        public PersistentSound(SoundManager.SFX sound)
        {
            _sound = sound;
        }

        #endregion

        #region Public Methods

        public void Start()
        {
            if (_instance != null)
                return;

            _instance = SoundManager.GetSound(_sound).CreateInstance();
            _instance.IsLooped = true;
            _instance.Volume = SoundManager.SoundVolume / 100f;
            _instance.Play();
            _playing.Add(this);
        }

        public void Stop()
        {
            if (_instance == null)
                return;

            _instance.Stop();
            _instance.Dispose();
            _instance = null;
            _playing.Remove(this);
        }

        /// <summary>
        /// Follows a change of the effects volume.
        /// </summary>
        public static void RefreshVolumes()
        {
            foreach (var sound in _playing)
                sound._instance.Volume = SoundManager.SoundVolume / 100f;
        }

        public static void StopAll()
        {
            // Copied first because Stop removes each sound from the list being looped over.
            foreach (var sound in _playing.ToArray())
                sound.Stop();
        }

        #endregion
    }
}

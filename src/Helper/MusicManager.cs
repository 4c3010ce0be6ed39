using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Melrivik.Helper
{
    /// <summary>
    /// Plays the music, one song at a time, at the music volume.
    /// </summary>
    public static class MusicManager
    {
        /// <summary>
        /// A song for each place the game plays music.
        /// </summary>
        public enum Music
        {
            Menu,
            Caverns,
            Basement,
            Ground,
            First,
            Attic,
            GameOver,
            Completed,
            HighScore
        }

        #region Variables

        private static readonly Dictionary<Music, Song> _songs = new Dictionary<Music, Song>();
        private static int _musicVolume = 80;

        #endregion

        #region Properties

        /// <summary>
        /// The music volume, 0 to 100.
        /// </summary>
        public static int MusicVolume
        {
            get => _musicVolume;
            set
            {
                _musicVolume = Math.Clamp(value, 0, 100);
                MediaPlayer.Volume = _musicVolume / 100f;
            }
        }

        /// <summary>
        /// True when no song is playing: it has ended, was stopped or none was started.
        /// </summary>
        public static bool SongEnded => MediaPlayer.State == MediaState.Stopped;

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads a song for every Music value from Content/Music.
        /// </summary>
        public static void Initialise(ContentManager content)
        {
            foreach (Music music in Enum.GetValues(typeof(Music)))
                _songs[music] = content.Load<Song>("Music/" + music);
        }

        public static void PlaySong(Music music, bool loop)
        {
            MediaPlayer.IsRepeating = loop;
            MediaPlayer.Volume = _musicVolume / 100f;
            MediaPlayer.Play(_songs[music]);
        }

        public static void StopSong()
        {
            MediaPlayer.Stop();
        }

        #endregion
    }
}

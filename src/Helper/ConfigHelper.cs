/*
 * Keeps the player's settings as public static properties and loads and saves them as XML by
 * reflection. At type initialisation every writable public static property is collected, and its
 * starting value is captured as its default. Initialise restores those defaults and then reads an
 * element named after each property under the Settings root, while SaveSettings writes one such
 * element per property. Values pass through each type's TypeConverter with the invariant culture,
 * so a new property of a convertible type is saved without further code, and renaming a property
 * orphans its saved value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.Xna.Framework.Input;

namespace Melrivik.Helper
{
    /// <summary>
    /// The player's settings, kept in Settings.xml in the user's configuration folder.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// The colour palettes the screen can be recoloured to; Original leaves it as drawn.
        /// </summary>
        public enum TilePaletteType
        {
            Original,
            Greyscale,
            Amber,
            Green,
            Sepia
        }

        #region Settings

        public static bool DrawEffects { get; set; } = true;
        public static bool DrawOptimised { get; set; } = true;
        public static bool DrawScanlines { get; set; } = false;
        public static bool DrawSmooth { get; set; } = false;
        public static int GamepadSensitivity { get; set; } = 3;
        public static int KeyboardUp { get; set; } = (int)Keys.Up;
        public static int KeyboardDown { get; set; } = (int)Keys.Down;
        public static int KeyboardLeft { get; set; } = (int)Keys.Left;
        public static int KeyboardRight { get; set; } = (int)Keys.Right;
        public static int KeyboardFire { get; set; } = (int)Keys.Space;
        public static int KeyboardCollect { get; set; } = (int)Keys.Z;
        public static int SoundVolume { get; set; } = 80;
        public static int MusicVolume { get; set; } = 80;
        public static TilePaletteType Palette { get; set; } = TilePaletteType.Original;
        public static string OnlineName { get; set; } = string.Empty;
        public static string State { get; set; } = string.Empty;
        public static int WindowLeft { get; set; } = -1;
        public static int WindowTop { get; set; } = -1;
        public static string LeaderboardAddress { get; set; } = "http://127.0.0.1:5080/";

        #endregion

        #region Variables

        /// <summary>
        /// SettingsFile has only a getter, so the CanWrite filter leaves it out. Static
        /// initialisers run in textual order, so this line and the next must stay below the
        /// Settings region: above it, the defaults would be captured before the properties'
        /// starting values are set.
        /// </summary>
        private static readonly PropertyInfo[] _settings = typeof(ConfigHelper).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.CanWrite).ToArray();
        /// <summary>
        /// Indexed in step with _settings, and the two are read together by Initialise.
        /// </summary>
        private static readonly object[] _defaults = _settings.Select(p => p.GetValue(null)).ToArray();

        #endregion

        #region Public Methods

        /// <summary>
        /// The settings file's full name.
        /// </summary>
        public static string SettingsFile => Path.Combine(FileHelper.GetConfigFolder(), "Settings.xml");

        /// <summary>
        /// Restores the defaults, then reads every setting the settings file holds; a missing or
        /// damaged file, or a value that can't be read, leaves the default.
        /// </summary>
        public static void Initialise()
        {
            // Resetting first means a later call drops changes made in memory and any value the
            // file no longer holds, rather than keeping them.
            for (var i = 0; i < _settings.Length; i++)
                _settings[i].SetValue(null, _defaults[i]);

            var document = new XmlDocument();

            try
            {
                document.Load(SettingsFile);
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
            {
                // A missing file is an IOException too, so a first run keeps every default.
                return;
            }

            foreach (var setting in _settings)
            {
                var node = document.SelectSingleNode("/Settings/" + setting.Name);

                if (node == null)
                    continue;

                try
                {
                    var converter = TypeDescriptor.GetConverter(setting.PropertyType);
                    // For example a Palette element holding "Amber" sets the palette through the
                    // enum converter, and "80" in SoundVolume parses the same in every locale; a
                    // value that fails to convert leaves only that setting at its default.
                    setting.SetValue(null, converter.ConvertFromString(null, CultureInfo.InvariantCulture, node.InnerText));
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException)
                {
                    // Keep the default
                }
            }
        }

        /// <summary>
        /// Writes every setting to the settings file.
        /// </summary>
        public static void SaveSettings()
        {
            var document = new XmlDocument();
            var root = document.AppendChild(document.CreateElement("Settings"));

            foreach (var setting in _settings)
            {
                var converter = TypeDescriptor.GetConverter(setting.PropertyType);
                var value = converter.ConvertToString(null, CultureInfo.InvariantCulture, setting.GetValue(null));
                var node = root.AppendChild(document.CreateElement(setting.Name));

                // An empty string leaves the element empty; on reading, its InnerText is empty
                // again, so an empty OnlineName or State reads back as empty.
                if (value != string.Empty)
                    node.InnerText = value;
            }

            // Unlike loading, a failure to write the file is not caught here.
            document.Save(SettingsFile);
        }

        #endregion
    }
}

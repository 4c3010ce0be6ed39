/*
 * Checks that ConfigHelper's static settings survive a round trip through its settings file.
 * Values saved with SaveSettings come back after Initialise. A missing file, XML that cannot be
 * read, or a single element that cannot be parsed each fall back to the defaults.
 */
using System.IO;
using Melrivik.Helper;
using Xunit;

namespace Melrivik.Tests
{
    public class ConfigHelperTests
    {
        [Fact]
        public void SavedSettingsAreReadBack()
        {
            ConfigHelper.Initialise();
            ConfigHelper.SoundVolume = 30;
            ConfigHelper.Palette = ConfigHelper.TilePaletteType.Amber;
            ConfigHelper.OnlineName = "ZED";
            ConfigHelper.DrawScanlines = true;
            ConfigHelper.SaveSettings();

            // Changed after saving, so the asserts prove that Initialise reread the file instead
            // of keeping the value held in memory.
            ConfigHelper.SoundVolume = 90;
            ConfigHelper.Initialise();

            Assert.Equal(30, ConfigHelper.SoundVolume);
            Assert.Equal(ConfigHelper.TilePaletteType.Amber, ConfigHelper.Palette);
            Assert.Equal("ZED", ConfigHelper.OnlineName);
            Assert.True(ConfigHelper.DrawScanlines);
        }

        [Fact]
        public void AMissingOrDamagedFileGivesTheDefaults()
        {
            File.Delete(ConfigHelper.SettingsFile);
            ConfigHelper.MusicVolume = 10;
            ConfigHelper.Initialise();
            Assert.Equal(80, ConfigHelper.MusicVolume);

            // The root element is never closed, so the whole document cannot be read and even the
            // valid SoundVolume of 40 gives way to the default of 80.
            File.WriteAllText(ConfigHelper.SettingsFile, "<Settings><MusicVolume>loud</MusicVolume><SoundVolume>40</SoundVolume>");
            ConfigHelper.Initialise();
            Assert.Equal(80, ConfigHelper.SoundVolume);

            // With well-formed XML, only the element that cannot be parsed falls back to its
            // default, and SoundVolume keeps its 40.
            File.WriteAllText(ConfigHelper.SettingsFile, "<Settings><MusicVolume>loud</MusicVolume><SoundVolume>40</SoundVolume></Settings>");
            ConfigHelper.Initialise();
            Assert.Equal(80, ConfigHelper.MusicVolume);
            Assert.Equal(40, ConfigHelper.SoundVolume);
        }
    }
}

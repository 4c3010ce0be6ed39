using static Melrivik.Helper.SoundManager;

namespace Melrivik.Helper {
    /// <summary>
    /// Represents an item in the sound queue of SoundManager
    /// </summary>
    public class SoundQueueItem {
        /// <summary>
        /// Gets or sets the sound effect
        /// </summary>
        public SFX Sound { get; set; }

        /// <summary>
        /// Gets or sets the delay in ticks before sound playing
        /// </summary>
        public int Delay { get; set; }
        
        /// <summary>
        /// Gets or sets the sound volume level
        /// </summary>
        public int VolumePercent { get; set; }

        /// <summary>
        /// Instantiates the item
        /// </summary>
        /// <param name="sound">Sound effect</param>
        /// <param name="volumePercent">The volume level percent</param>
        /// <param name="delay">Time in ticks to play the sound</param>
        public SoundQueueItem(SFX sound, int volumePercent, int delay) {
            // Volume comes before delay in the parameter order. Both are ints, so swapped
            // arguments still compile and silently misbehave.
            Sound = sound;
            VolumePercent = volumePercent;
            Delay = delay;
        }

    }
}

using System;
using Melrivik.Objects;

namespace Melrivik.Helper
{
    /// <summary>
    /// Random numbers, the player's input, the game timer and the saved state.
    /// </summary>
    public static class GameHelper
    {
        #region Variables

        private static readonly Random _random = new Random();
        private static InputHelper _input;

        #endregion

        #region Properties

        /// <summary>
        /// The one input handler, made on first use (after the settings are read).
        /// </summary>
        public static InputHelper Input => _input ??= new InputHelper();

        /// <summary>
        /// The play time of the current game.
        /// </summary>
        public static double GameTimerMilliseconds { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// A whole number from min to max, both included.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            return _random.Next(min, max + 1);
        }

        /// <summary>
        /// A number between min and max.
        /// </summary>
        public static float GetRandomFloat(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }

        public static bool GetRandomBool()
        {
            return _random.Next(2) == 0;
        }

        /// <summary>
        /// The game state kept between runs in ConfigHelper.State: the character last chosen.
        /// </summary>
        public static string SaveState()
        {
            return ((int)GameVariation.PlayerCharacter).ToString();
        }

        /// <summary>
        /// Restores the state that SaveState gave; an empty or unknown state keeps the current one.
        /// </summary>
        public static void LoadState(string state)
        {
            if (int.TryParse(state, out var character) && Enum.IsDefined(typeof(GameVariation.PlayerType), character) && character != 0)
                GameVariation.SetCharacter((GameVariation.PlayerType)character);
        }

        #endregion
    }
}

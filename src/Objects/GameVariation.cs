/*
 * Holds global settings for the chosen player character as static properties. SetCharacter
 * overwrites them all for one of the four characters, and Initialise starts with Knight.
 * GetCharacterSpeed is a separate lookup for a normal or fast speed and does not change state.
 */
using Melrivik.Iso;
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public static class GameVariation
    {
        public enum PlayerType
        {
            NotSet = 0,
            Knight = 1,
            Princess = 2,
            Witch = 3,
            Serf = 4
        }

        #region Constants

        /// <summary>
        /// Each fast speed is 0.25 to 0.3 above the normal one.
        /// </summary>
        private const float KNIGHT_SPEED_NORMAL = 1.0f;
        private const float KNIGHT_SPEED_FAST = 1.3f;
        private const float PRINCESS_SPEED_NORMAL = 0.8f;
        private const float PRINCESS_SPEED_FAST = 1.1f;
        private const float WITCH_SPEED_NORMAL = 0.9f;
        private const float WITCH_SPEED_FAST = 1.2f;
        private const float SERF_SPEED_NORMAL = 1.15f;
        private const float SERF_SPEED_FAST = 1.4f;

        #endregion Constants

        #region Properties

        public static PlayerType PlayerCharacter { get; set; }
        public static string LargeTexture { get; set; }
        public static string BulletType { get; set; }
        public static int BulletDelay { get; set; }
        public static int BulletLife { get; set; }
        public static bool BulletMultiHit { get; set; }
        public static bool BulletsBounce { get; set; }
        public static int MaxRoomEnemies { get; set; }
        /// <summary>
        /// SetCharacter sets only the normal speed; fast values are reached only through
        /// GetCharacterSpeed.
        /// </summary>
        public static float PlayerMaxSpeed { get; set; }

        public static float DecellerationRate { get; set; }

        public static List<int> Seeds { get; set; }

        #endregion Properties

        #region Public Methods

        public static void Initialise()
        {
            SetCharacter(PlayerType.Knight);
        }

        public static void SetCharacter(PlayerType newType)
        {
            // Set the new character and change variables accordingly
            PlayerCharacter = newType;

            switch (PlayerCharacter)
            {
                // NotSet or any unknown value changes PlayerCharacter but keeps every other
                // setting from the previous character.
                default:
                {
                    return;
                }

                case PlayerType.Knight:
                {
                    LargeTexture = "Graphics/HUD/KnightLarge";
                    BulletType = "BulletSword";
                    BulletDelay = 70;
                    BulletLife = 70;
                    BulletMultiHit = false;
                    BulletsBounce = true;
                    // All four characters use 999 here and 0.85 for DecellerationRate.
                    MaxRoomEnemies = 999;
                    PlayerMaxSpeed = KNIGHT_SPEED_NORMAL;
                    DecellerationRate = 0.85f;
                    // A new list is made on each call, so earlier references to Seeds are not
                    // changed.
                    Seeds = new List<int> { 101, 102, 103, 105, 106 };

                    break;
                }
                case PlayerType.Princess:
                {
                    LargeTexture = "Graphics/HUD/PrincessLarge";
                    BulletType = "BulletCrystal";
                    BulletDelay = 40;
                    BulletLife = 80;
                    BulletMultiHit = false;
                    BulletsBounce = true;
                    MaxRoomEnemies = 999;
                    PlayerMaxSpeed = PRINCESS_SPEED_NORMAL;
                    DecellerationRate = 0.85f;
                    Seeds = new List<int> { 201, 202, 203, 204, 205 };

                    break;
                }
                case PlayerType.Witch:
                {
                    LargeTexture = "Graphics/HUD/WitchLarge";
                    BulletType = "BulletOrb";
                    BulletDelay = 60;
                    BulletLife = 100;
                    BulletMultiHit = true;
                    BulletsBounce = true;
                    MaxRoomEnemies = 999;
                    PlayerMaxSpeed = WITCH_SPEED_NORMAL;
                    DecellerationRate = 0.85f;
                    Seeds = new List<int> { 301, 302, 303, 304, 306 };

                    break;
                }
                case PlayerType.Serf:
                {
                    LargeTexture = "Graphics/HUD/SerfLarge";
                    BulletType = "BulletAxe";
                    BulletDelay = 50;
                    BulletLife = 50;
                    BulletMultiHit = false;
                    BulletsBounce = true;
                    MaxRoomEnemies = 999;
                    PlayerMaxSpeed = SERF_SPEED_NORMAL;
                    DecellerationRate = 0.85f;
                    Seeds = new List<int> { 401, 402, 403, 404, 405 };

                    break;
                }
            }
        }

        public static float GetCharacterSpeed(PlayerType type, bool fastSpeed)
        {
            // Stays 0 for NotSet or any value not listed.
            var result = 0.0f;

            switch (type)
            {
                case PlayerType.Knight:
                {
                    result = fastSpeed ? KNIGHT_SPEED_FAST : KNIGHT_SPEED_NORMAL;

                    break;
                }
                case PlayerType.Princess:
                {
                    result = fastSpeed ? PRINCESS_SPEED_FAST : PRINCESS_SPEED_NORMAL;

                    break;
                }
                case PlayerType.Witch:
                {
                    result = fastSpeed ? WITCH_SPEED_FAST : WITCH_SPEED_NORMAL;

                    break;
                }
                case PlayerType.Serf:
                {
                    result = fastSpeed ? SERF_SPEED_FAST : SERF_SPEED_NORMAL;

                    break;
                }
            }

            return result;
        }

        #endregion Public Methods
    }
}

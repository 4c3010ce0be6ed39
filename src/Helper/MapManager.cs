using System;
using Microsoft.Xna.Framework.Graphics;
using Melrivik.Objects;

namespace Melrivik.Helper
{
    /// <summary>
    /// The mansion: its rooms, the current room and level, and the map of the rooms visited.
    /// </summary>
    public static class MapManager
    {
        public static Map MapData { get; private set; }
        public static MapRoom CurrentRoom { get; set; }
        public static string CurrentLevel { get; private set; } = string.Empty;
        public static Texture2D MiniMap { get; private set; }
        public static int Seed { get; private set; }

        public static void Reset(bool keepSeed)
        {
            throw new NotImplementedException("issue 5: the mansion");
        }
    }
}

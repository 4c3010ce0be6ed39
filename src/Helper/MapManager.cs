using System;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Melrivik.Iso;
using Melrivik.Objects;

namespace Melrivik.Helper
{
    /// <summary>
    /// The mansion of the game being played: its rooms, where its objects are now, the current room and level,
    /// and the map of the rooms visited.
    /// </summary>
    public static class MapManager
    {
        #region Constants

        public const int MiniMapWidth = 200;
        public const int MiniMapHeight = 170;

        #endregion

        #region Variables

        private static readonly string[] _levelNames = { "The Caverns", "The Basement", "The Ground Floor", "The First Floor", "The Attic" };
        private static RenderTarget2D _miniMap;

        #endregion

        #region Properties

        public static Map MapData { get; private set; }

        public static MapRoom CurrentRoom { get; private set; }

        /// <summary>
        /// The name of the current room's level.
        /// </summary>
        public static string CurrentLevel => CurrentRoom != null && CurrentRoom.Level >= 0 && CurrentRoom.Level < _levelNames.Length ? _levelNames[CurrentRoom.Level] : "Outside";

        /// <summary>
        /// The visited rooms of the current level.
        /// </summary>
        public static Texture2D MiniMap => _miniMap;

        /// <summary>
        /// The seed of this game's map, one of the character's GameVariation.Seeds.
        /// </summary>
        public static int Seed { get; private set; }

        /// <summary>
        /// Decides, from the seed, whatever the data leaves random.
        /// </summary>
        public static Random Random { get; private set; }

        /// <summary>
        /// The objects of the world and the room each is in now.
        /// </summary>
        public static WorldEntityList WorldEntities { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepares the mansion for a new game in the start room; sameSeed keeps the last game's seed.
        /// </summary>
        public static void Reset(bool sameSeed)
        {
            if (!sameSeed || !GameVariation.Seeds.Contains(Seed))
                Seed = GameVariation.Seeds[GameHelper.GetRandomInt(0, GameVariation.Seeds.Count - 1)];

            Random = new Random(Seed);
            MapData = new Map();
            WorldEntities = new WorldEntityList();

            // The objects of World.xml, and the rooms' own objects that can be carried
            foreach (XmlNode node in XmlHelper.GetXmlResourceContent("World").SelectNodes("//Entity"))
                WorldEntities.Add(new WorldEntity(node));

            foreach (var room in MapData.Rooms)
            {
                foreach (var entity in room.Entities)
                {
                    if (IsWorldEntity(entity))
                    {
                        entity.RoomID = room.ID;
                        WorldEntities.Add(new WorldEntity(entity) { Colour = entity.Colour, Animation = entity.Animation, CanSlideAround = entity.CanSlideAround });
                    }
                }
            }

            // Each chest holds one of the chest objects, drawn by the seed
            var chestObjects = WorldEntities.GetChestObjects();

            foreach (var chest in WorldEntities.GetEmptyChests())
            {
                if (chestObjects.Count == 0)
                    break;

                var chestObject = chestObjects[Random.Next(chestObjects.Count)];
                chest.SpawnObjectID = chestObject.ID;
                chestObjects.Remove(chestObject);
            }

            SetCurrentRoom(Main.StartRoom);
        }

        /// <summary>
        /// The objects of the world are those that can be carried from room to room.
        /// </summary>
        public static bool IsWorldEntity(MapEntity entity)
        {
            return entity.Collectable;
        }

        /// <summary>
        /// Moves to a room, marks it visited (a room outside the five levels never counts) and redraws the map.
        /// </summary>
        public static void SetCurrentRoom(string roomID)
        {
            CurrentRoom = MapData.Rooms.GetByID(roomID) ?? throw new GameException("Room '" + roomID + "' not found");
            CurrentRoom.Visited |= CurrentRoom.Level >= 0 && CurrentRoom.Level <= 4;
            RefreshMiniMap();
        }

        /// <summary>
        /// Where the room is on the map, in MiniMap's pixels.
        /// </summary>
        public static Rectangle GetMiniMapRectangle(MapRoom room)
        {
            return new Rectangle(room.MiniMapPosition.X, room.MiniMapPosition.Y, room.MiniMapSize.X, room.MiniMapSize.Y);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Draws the visited rooms of the current level in their theme colours, the current room brightest.
        /// </summary>
        private static void RefreshMiniMap()
        {
            var graphics = GraphicsManager.Graphics;

            if (_miniMap == null || _miniMap.GraphicsDevice != graphics)
                _miniMap = new RenderTarget2D(graphics, MiniMapWidth, MiniMapHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            graphics.SetRenderTarget(_miniMap);
            graphics.Clear(Color.Transparent);
            GraphicsManager.MainSpriteBatch.Begin();

            foreach (var room in MapData.Rooms)
            {
                if (room.Level == CurrentRoom.Level && room.Visited)
                {
                    var colour = (int)room.Theme + (room == CurrentRoom ? 8 : 0);
                    GraphicsManager.DrawRectangle(GetMiniMapRectangle(room), GraphicsManager.GetColour(colour == 0 ? 7 : colour));
                }
            }

            GraphicsManager.MainSpriteBatch.End();
            graphics.SetRenderTarget(null);
        }

        #endregion
    }
}

/*
 * Records one enemy placement for a room: its type, X-Y position, facing and colour index. Delete
 * starts false and marks the entry for RoomEnemyList.RemoveDeleted; the constructor overwrites the
 * property defaults.
 */
using Melrivik.Iso;

namespace Melrivik.Objects
{
    public class RoomEnemy
    {
        public string RoomID { get; set; } = string.Empty;
        public string EntityType { get; set; } = string.Empty;
        public int PosX { get; set; }
        public int PosY { get; set; }
        public EntityDirection Facing { get; set; } = EntityDirection.NorthEast;
        public int Colour { get; set; }
        public bool Delete { get; set; }

        public RoomEnemy(string roomID, string entityType, int posX, int posY, EntityDirection facing, int colour)
        {
            this.RoomID = roomID;
            this.EntityType = entityType;
            this.PosX = posX;
            this.PosY = posY;
            this.Facing = facing;
            this.Colour = colour;
            this.Delete = false;
        }
    }
}

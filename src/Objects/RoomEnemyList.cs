/*
 * Stores enemy placements across rooms, formats them one per line, and removes them either by room
 * or by their Delete flag.
 */
using System.Collections.Generic;
using Melrivik.Iso;

namespace Melrivik.Objects
{
    public class RoomEnemyList : List<RoomEnemy>
    {
        public string ToString()
        {
            string result = string.Empty;

            foreach(RoomEnemy item in this)
            {
                // Each line reads room, type, X:Y, facing, colour, and the facing enum prints as
                // its name.
                result += string.Format("{0}, {1}, {2}:{3}, {4}, {5}\n", item.RoomID, item.EntityType, item.PosX, item.PosY, item.Facing, item.Colour);
            }

            return result;
        }

        public void RemoveByRoomID(string roomID)
        {
            RemoveAll(item => item.RoomID == roomID);
        }

        public void RemoveDeleted()
        {
            RemoveAll(item => item.Delete == true);
        }
    }
}

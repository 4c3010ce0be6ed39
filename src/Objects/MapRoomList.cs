/*
 * Lookup and counting helpers over the loaded rooms.
 */
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class MapRoomList : List<MapRoom>
    {
        /// <summary>
        /// Scans the whole list without stopping, so with duplicate IDs the last match wins;
        /// returns null when none match.
        /// </summary>
        public MapRoom GetByID(string roomID)
        {
            MapRoom result = null;
            foreach(MapRoom room in this)
            {
                if (room.ID == roomID)
                {
                    result = room;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 0 on an empty list.
        /// </summary>
        public int CountVisited()
        {
            int result = 0;
            foreach(MapRoom room in this)
            {
                if (room.Visited)
                {
                    result++;
                }
            }
            return result;
        }
    }
}

/*
 * A named list type for MapDoor items, with no extra members.
 */
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class MapDoorList : List<MapDoor>
    {
    }
}

/*
 * A named list type for MapEntity items, with no extra members.
 */
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class MapEntityList : List<MapEntity>
    {
    }
}

/*
 * Looks up world entities by ID and builds filtered lists: chests with no spawn object, and
 * entities marked as random chest contents. The filters return new lists holding the same entity
 * objects, and these lists are empty rather than null when nothing matches.
 */
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class WorldEntityList : List<WorldEntity>
    {
        /// <summary>
        /// Returns the first exact match, or null.
        /// </summary>
        public WorldEntity GetByID(string id)
        {
            WorldEntity result = null;

            foreach (WorldEntity item in this)
            {
                if (item.ID == id)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        public WorldEntityList GetEmptyChests()
        {
            WorldEntityList result = new WorldEntityList();

            foreach (WorldEntity item in this)
            {
                // Only the types Chest1 and Chest2 count, and only when SpawnObjectID is exactly
                // empty.
                if (item.EntityType == "Chest1" || item.EntityType == "Chest2")
                {
                    if (item.SpawnObjectID == string.Empty)
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        public WorldEntityList GetChestObjects()
        {
            WorldEntityList result = new WorldEntityList();

            foreach (WorldEntity item in this)
            {
                if (item.RandomChestObject)
                {
                    result.Add(item);
                }
            }

            return result;
        }
    }
}

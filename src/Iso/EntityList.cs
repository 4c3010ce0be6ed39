/*
 * A list of entities with lookups by unique ID (the first match, or null) and by type ID (a new
 * list holding the same entity objects), plus a text dump made of each entity's generated C#
 * statements.
 */
using System;
using System.Collections.Generic;

namespace Melrivik.Iso
{
    public class EntityList : List<Entity>
    {
        public Entity GetByUniqueID(string id)
        {
            Entity result = null;
            foreach (Entity entity in this)
            {
                if (entity.ID == id)
                {
                    result = entity;
                    break;
                }
            }
            return result;
        }

        public EntityList GetByType(string typeID)
        {
            EntityList result = new EntityList();
            foreach (Entity entity in this)
            {
                if (entity.TypeID == typeID)
                {
                    result.Add(entity);
                }
            }
            return result;
        }

        public string DebugDump()
        {
            string result = string.Empty;
            int index = 1;
            foreach (Entity entity in this)
            {
                // Numbering starts at 1, so the dumped variables are e1, e2 and onward, each block
                // followed by a newline.
                result += entity.ToInstanceString(index) + Environment.NewLine;
                index++;
            }
            return result;
        }
    }
}

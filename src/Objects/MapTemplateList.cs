/*
 * Finds templates by type during room construction.
 */
using System;
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class MapTemplateList : List<MapTemplate>
    {
        /// <summary>
        /// Returns the first template whose type matches exactly; unlike the room lookup, a miss
        /// throws with the requested type in the message.
        /// </summary>
        public MapTemplate GetByType(string type)
        {
            MapTemplate result = null;

            foreach(MapTemplate template in this)
            {
                if (template.TemplateType == type)
                {
                    result = template;
                    break;
                }
            }

            if (result == null)
            {
                throw new Exception("Map template not found, " + type);
            }

            return result;
        }
    }
}

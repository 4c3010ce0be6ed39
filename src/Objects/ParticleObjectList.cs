/*
 * Ticks every queued ParticleObject and collects the ones whose Delay has reached 0.
 */
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class ParticleObjectList : List<ParticleObject>
    {
        public void Update()
        {
            foreach(var item in this)
            {
                item.Update();
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing is ready, so callers must check for null.
        /// Ready items are not taken out of this list, so they come back on every later call until
        /// removed.
        /// </summary>
        public List<ParticleObject> GetReadyItems()
        {
            List<ParticleObject> result = null;

            foreach(var item in this)
            {
                if (item.Delay == 0)
                {
                    if (result == null)
                    {
                        result = new List<ParticleObject>();
                    }
                    
                    result.Add(item);
                }
            }

            return result;
        }
    }
}

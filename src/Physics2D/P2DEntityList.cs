using System.Collections.Generic;

namespace Melrivik.Physics2D
{
    /// <summary>
    /// A list of P2Dentity objects
    /// </summary>
    public class P2DEntityList : List<P2DEntity>
    {
        /// <summary>
        /// Gets a list of just the entity ids
        /// </summary>
        /// <returns>List of ids</returns>
        public List<string> GetIDList()
        {
            List<string> idList = new List<string>();
            foreach(var entity in this)
            {
                idList.Add(entity.ID);
            }
            return idList;
        }

        /// <summary>
        /// Gets a reference to the entity with the specified id
        /// </summary>
        /// <param name="id">Unique id of entity</param>
        /// <returns>Reference to entity</returns>
        public P2DEntity GetByID(string id)
        {
            // The first entity with the ID, or null if none has it.
            P2DEntity retVal = null;
            foreach(var entity in this)
            {
                if (entity.ID == id)
                {
                    retVal = entity;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Removes the entity with the specified id
        /// Silenty ignores if entity does not exist
        /// </summary>
        /// <param name="id">Id of entity to remove</param>
        public void RemoveByID(string id)
        {
            // Removing while a foreach over this same list is running makes List throw, so this
            // must not be called from such a loop.
            P2DEntity entity = GetByID(id);
            if (entity != null)
            {
                // An unknown ID does nothing.
                this.Remove(entity);
            }
        }

        /// <summary>
        /// Check if an entity by the id exists
        /// </summary>
        /// <param name="id">Unique id of entity</param>
        /// <returns>True if entity exists</returns>
        public bool Exists(string id)
        {
            bool retVal = false;
            foreach(var entity in this)
            {
                if (entity.ID == id)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }
    }
}

/*
 * A list of GameObjects with linear searches that return the first match in list order. It also
 * has bulk helpers for dead objects, position refresh and scene cleanup.
 */
using Melrivik.Iso;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class GameObjectList : List<GameObject>
    {
        #region Public Methods

        /// <summary>
        /// Null when no object has this ID.
        /// </summary>
        public GameObject GetByID(string id)
        {
            GameObject result = null;

            foreach (var obj in this)
            {
                if (obj.ID == id)
                {
                    result = obj;

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares the scene entity's TypeID; null when none match.
        /// </summary>
        public GameObject GetByType(string type)
        {
            GameObject result = null;

            foreach (var obj in this)
            {
                if (obj.IsoObject.TypeID == type)
                {
                    result = obj;

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The result follows this list's order, not idList's order.
        /// </summary>
        public GameObject GetFirstMatchingID(List<string> idList)
        {
            GameObject result = null;

            foreach (var obj in this)
            {
                if (idList.Contains(obj.ID))
                {
                    result = obj;

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the matching object's ID, or an empty string, rather than a bool.
        /// </summary>
        public string ContainsEntityType(string typeID)
        {
            var result = string.Empty;

            foreach (var entity in this)
            {
                if (entity.IsoObject.TypeID == typeID)
                {
                    result = entity.ID;

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Objects without a body are skipped; the key must exist and its value must match exactly.
        /// </summary>
        public GameObject GetByPhysicsUserDataValue(string userDataKey, string userDataValue)
        {
            GameObject result = null;

            foreach (var obj in this)
            {
                if (obj.Body != null && obj.Body.UserData.ContainsKey(userDataKey) && obj.Body.UserData[userDataKey] == userDataValue)
                {
                    result = obj;

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a new list and leaves this one unchanged. An object counts as dead if it is
        /// flagged or its animation has set KillEntity.
        /// </summary>
        public GameObjectList GetDeadList()
        {
            var list = new GameObjectList();

            foreach (var entity in this)
            {
                if (entity.IsDead || entity.IsoObject.Anim.KillEntity)
                {
                    list.Add(entity);
                }
            }

            return list;
        }

        /// <summary>
        /// Only objects with a body are refreshed.
        /// </summary>
        public void RefreshIso()
        {
            foreach (var obj in this)
            {
                if (obj.Body != null)
                {
                    // Refresh the object's position
                    obj.RefreshIso();
                }
            }
        }

        /// <summary>
        /// Destroys the scene entities but leaves the GameObjects in this list.
        /// </summary>
        public void DestroyAll()
        {
            foreach (var obj in this)
            {
                obj.IsoObject.Destroy();
            }
        }

        #endregion Public Methods
    }
}

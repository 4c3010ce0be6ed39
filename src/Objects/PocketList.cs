/*
 * Keeps exactly three Pocket slots, all created in the constructor; every method indexes 0 to 2
 * directly, so the list must not shrink. Rotate shifts item data one slot up and empties slot 0,
 * and the lookups scan the slots in order and return the first match.
 */
using System;
using System.Collections.Generic;
using Melrivik.Helper;

namespace Melrivik.Objects
{
    public class PocketList : List<Pocket>
    {
        public PocketList()
        {
            this.Add(new Pocket("", "", "", 0));
            this.Add(new Pocket("", "", "", 0));
            this.Add(new Pocket("", "", "", 0));
        }

        public void Rotate()
        {
            // Slot 2 is overwritten from slot 1 before slot 1 is overwritten from slot 0, so only
            // slot 2's old contents are lost. Bounce and flash state are not copied and stay with
            // each slot, and setting Blinking restarts the copied blink cycle.
            this[2].ID = this[1].ID;
            this[2].Description = this[1].Description;
            this[2].EntityType = this[1].EntityType;
            this[2].Frame = this[1].Frame;
            this[2].Blinking = this[1].Blinking;
            
            this[1].ID = this[0].ID;
            this[1].Description = this[0].Description;
            this[1].EntityType = this[0].EntityType;
            this[1].Frame = this[0].Frame;
            this[1].Blinking = this[0].Blinking;

            this[0].ID = string.Empty;
            this[0].Description = string.Empty;
            this[0].EntityType = string.Empty;
            this[0].Frame = 0;
            this[0].Blinking = false;
        }

        public void Update()
        {
            this[0].Update();
            this[1].Update();
            this[2].Update();
        }

        /// <summary>
        /// Compares entity types only; an empty string matches any empty slot.
        /// </summary>
        public bool Contains(string entityType)
        {
            return (this[0].EntityType == entityType || this[1].EntityType == entityType || this[2].EntityType == entityType);
        }

        /// <summary>
        /// Returns the first pocket with exactly that ID, or null; an empty ID finds the first
        /// empty slot.
        /// </summary>
        public Pocket GetByID(string entityID)
        {
            Pocket result = null;

            foreach(Pocket item in this)
            {
                if (item.ID == entityID)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches by prefix, so an empty wildcardID matches every ID and slot 0 is returned.
        /// </summary>
        public Pocket GetByIDWildcard(string wildcardID)
        {
            Pocket result = null;

            foreach (Pocket item in this)
            {
                if (item.ID.StartsWith(wildcardID))
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Clears the ID, description and type of the first matching pocket only; its Frame and
        /// Blinking keep their values.
        /// </summary>
        public void RemoveByID(string entityID)
        {
            foreach (Pocket item in this)
            {
                if (item.ID == entityID)
                {
                    item.ID = String.Empty;
                    item.Description = String.Empty;
                    item.EntityType = String.Empty;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns -999 when no slot holds one of the four potion types; otherwise it returns the
        /// Frame of the first slot that does.
        /// </summary>
        public int GetPotionLevel()
        {
            int result = -999;

            foreach (Pocket item in this)
            {
                if (item.EntityType == "BottlePotion1" || item.EntityType == "BottlePotion2" ||
                    item.EntityType == "BottlePotion3" || item.EntityType == "BottlePotion4")
                {
                    result = item.Frame;
                    break;
                }
            }

            return result;
        }
    }
}

/*
 * A list of Gates with lookup by ID and a per-frame refresh of every gate.
 */
using Melrivik.Helper;
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class GateList : List<Gate>
    {
        #region Public Methods

        /// <summary>
        /// Null when no gate has this ID.
        /// </summary>
        public Gate GetByID(string id)
        {
            Gate result = null;

            foreach (var gate in this)
            {
                if (gate.ID == id)
                {
                    result = gate;

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// A gate's own AlwaysOpen forces neverClose for that gate. An open white gate then stays
        /// open when its timer runs out, though a closed one still opens.
        /// </summary>
        public void Refresh(bool neverClose)
        {
            foreach (var gate in this)
            {
                gate.Refresh(neverClose || gate.AlwaysOpen);
            }
        }

        #endregion Public Methods
    }
}

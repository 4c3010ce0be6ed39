/*
 * A list of BasicObjects that updates each one and drops those whose life has run out.
 */
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class BasicObjectList : List<BasicObject>
    {
        #region Public Methods

        public void Update()
        {
            // Dead items are gathered first because removing from the list inside its own foreach
            // would throw.
            var removeList = new BasicObjectList();

            foreach (var b in this)
            {
                b.Update();

                if (b.Life <= 0)
                {
                    removeList.Add(b);
                }
            }

            foreach (var b in removeList)
            {
                Remove(b);
            }
        }

        #endregion Public Methods
    }
}

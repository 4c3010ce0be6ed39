/*
 * An exception that carries a free-text ExtraInfo string; the base Exception is built without a
 * message.
 */
using System;

namespace Melrivik.Objects
{
    public class GameException : Exception
    {
        #region Properties

        public string ExtraInfo { get; set; }

        #endregion Properties

        #region Constructors

        public GameException(string extraInfo)
        {
            ExtraInfo = extraInfo;
        }

        #endregion Constructors
    }
}

/*
 * Each constructor passes its arguments unchanged to the matching base Exception constructor and
 * adds no state of its own.
 */
using System;

namespace GALRALIX
{
    /// <summary>
    /// Error for lack of storage space.
    /// </summary>
    public class NotEnoughSpaceException : Exception
    {
        public NotEnoughSpaceException() : base()
        {
        }
        public NotEnoughSpaceException(string message) : base(message)
        {
        }
        /// <summary>
        /// The wrapped cause stays reachable through InnerException.
        /// </summary>
        public NotEnoughSpaceException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}

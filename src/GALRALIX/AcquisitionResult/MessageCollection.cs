/*
 * Keeps an ordered list of Message objects on top of CollectionBase, with typed add, remove,
 * insert, search and read-by-index members that forward to the inner List.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using GALRALIX.AcquisitionResult;

namespace GALRALIX.AcquisitionResult
{
    /// <summary>
    /// A collection of messages. See <see cref="Message"/> > for more information.
    /// </summary>
    [Serializable]
    public class MessageCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Hands back the same instance it stored, so a caller can add and use a message in one
        /// expression.
        /// </summary>
        public Message Add( Message value )
        {
            this.List.Add( value );
            return value;
        }

        /// <summary>
        /// Each element goes through Add one at a time, so a null array throws before anything is
        /// stored.
        /// </summary>
        public void AddRange( Message[] values )
        {
            foreach ( Message message in values )
                this.Add( message );
        }

        public void Remove( Message value )
        {
            this.List.Remove( value );
        }

        public void Insert( int index, Message value )
        {
            this.List.Insert( index, value );
        }

        public bool Contains( Message value )
        {
            return this.List.Contains( value );
        }

        /// <summary>
        /// Read-only and hides the base indexer. An index of -1, or one at or past Count, gives
        /// null instead of throwing, so a failed IndexOf result can be passed in directly. Other
        /// negative values still reach the inner list.
        /// </summary>
        public new Message this[ int index ]
        {
            get 
            {
                if ( index == -1 || index >= this.Count )
                    return null;
                else
                    return this.List[index] as Message;
            }
        }

        public int IndexOf( Message value )
        {
            return this.List.IndexOf( value );
        }
    }
}

/*
 * Holds one serializable flag, NotificationConAcq, which the constructor sets and the property can
 * read or change later.
 */
using System;

namespace GALRALIX.AcquisitionResult
{
    [Serializable()]
    public class DeviceProperty
    {
        private bool notificationConAcq;

        public bool NotificationConAcq
        {
            get { return notificationConAcq; }
            set { notificationConAcq = value; }
        }

		public DeviceProperty(bool notificationConAcq)
        {
            this.notificationConAcq = notificationConAcq;                
        }      
    }
}

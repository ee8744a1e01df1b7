/*
 * Carries an event name and a drive name as a plain mutable pair; the constructor sets both and
 * the properties read or replace them without checks.
 */
using System;

namespace VELVEREN.Win32.Utilities.Bitlocker
{
    public class BitlockerToGoPromptEvent
    {
        private string eventName;

        private string driveName;

        /// <summary>
        /// Either argument may be null and is stored as given.
        /// </summary>
        public BitlockerToGoPromptEvent(String eventName, String driveName)
        {
            this.eventName = eventName;
            this.driveName = driveName;
        }

        public string EventName
        {
            get
            {
                return eventName;
            }

            set
            {
                eventName = value;
            }
        }

        public string DriveName
        {
            get
            {
                return driveName;
            }

            set
            {
                driveName = value;
            }
        }
    }
}

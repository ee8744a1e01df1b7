/*
 * Google EV resource record: its resource id and last sync time.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity.GoogleEv
{
    public class GoogleEvJsonResourceEntity
    {
        public string ResourceId { get; set; }
        public DateTime LastSync { get; set; }
    }
}

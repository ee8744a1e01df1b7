/*
 * Holds an approved update's approval time, instance ID and parent ID as plain settable properties
 * with no logic.
 */
using System;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class MdmUpdateApprovedUpdates : IMdmUpdateApprovedUpdates
    {
        public DateTime ApprovedTime { get; set; }

        public string InstanceID { get; set; }

        public string ParentID { get; set; }
    }
}

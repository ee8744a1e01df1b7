/*
 * Holds the device checkout reply in the agent's own shape. AutoMapper fills it from
 * DeviceUserCheckoutV1ResponseModel by matching property names.
 */
using System;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api
{
    public class DeviceCheckoutResponse
    {
        public Guid AwHmacToken { get; set; }

        public Guid UserUuid { get; set; }

        public string EmailAddress { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// A new instance starts as true, so the flag reads as changed until something sets it to
        /// false.
        /// </summary>
        public bool IsDeviceOrganizationGroupChanged { get; set; } = true;
    }
}

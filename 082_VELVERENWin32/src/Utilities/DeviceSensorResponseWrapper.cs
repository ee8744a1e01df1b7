using System;
using System.Net;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// The server's answer to a device sensor post: its status and its date (the date the next post is signed with).
    /// </summary>
    public class DeviceSensorResponseWrapper
    {
        public HttpStatusCode HttpStatusCode { get; set; }

        public DateTime DateTime { get; set; }
    }
}

/*
 * Builds the header and device sections shared by the request classes that derive from
 * BaseRequest. Each derived constructor passes the device UID and session ID up, and this
 * constructor fills both sections from fixed literals and machine values read from
 * WinAgentConstants.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    using EvviNo.Hub.Win32Agent.Common.Const;

    /// <summary>
    /// Base for Enrollment Request
    /// </summary>
    public class BaseRequest
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        public BaseRequest(string deviceUid, string sessionId = null)
        {
            // The session ID may be null, as ValidateGroupRequest passes it, and the header then
            // carries no session. ProtocolRevision, Mode and App are fixed literals on every
            // request.
            Header = new Header
                         {
                             SessionId = sessionId,
                             ProtocolRevision = 9,
                             Language = WinAgentConstants.LanguageCode,
                             Mode = 2,
                             App = 4
                         };

            // Model is left unset here. Factories that need it assign it afterwards on this same
            // Device instance through an object initializer.
            Device = new Device
                         {
                             Identifier = deviceUid,
                             Type = 12,
                             IsCompromised = "false",
                             OsVersion = WinAgentConstants.OsVersion,
                             Serial = WinAgentConstants.SerialNumber,
                             IMEI = WinAgentConstants.IMEI,
                             Sid = WinAgentConstants.DomainComputerSid
                         };
        }

        /// <summary>
        /// Gets or sets Header
        /// </summary>
        public Header Header { get; set; }

        /// <summary>
        /// Gets or sets Device
        /// </summary>
        public Device Device { get; set; }
    }
}

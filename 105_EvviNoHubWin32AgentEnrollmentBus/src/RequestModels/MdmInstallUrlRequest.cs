/*
 * Builds a request that adds one Oem property to the BaseRequest header and device sections.
 * PrepareRequest always sets Oem to a fixed literal string.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    public class MdmInstallUrlRequest : BaseRequest
    {
        public MdmInstallUrlRequest(string deviceUid, string sessionId) : base(deviceUid, sessionId)
        {
        }

        public string Oem { get; set; }

        public static MdmInstallUrlRequest PrepareRequest(string deviceUid, string sessionId)
        {
            return new MdmInstallUrlRequest(deviceUid, sessionId)
            {
                Oem = "Latitude Ex"
            };
        }
    }
}

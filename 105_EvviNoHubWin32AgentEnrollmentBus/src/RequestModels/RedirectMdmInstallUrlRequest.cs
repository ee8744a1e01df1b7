/*
 * Builds a request carrying only the BaseRequest header and device sections. PrepareRequest adds
 * nothing beyond the device UID and session ID.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    public class RedirectMdmInstallUrlRequest : BaseRequest
    {
        public RedirectMdmInstallUrlRequest(string deviceUid, string sessionId) : base(deviceUid, sessionId)
        {
        }

        public static RedirectMdmInstallUrlRequest PrepareRequest(string deviceUid, string sessionId)
        {
            return new RedirectMdmInstallUrlRequest(deviceUid, sessionId);
        }
    }
}

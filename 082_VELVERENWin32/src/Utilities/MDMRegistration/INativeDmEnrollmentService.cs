/*
 * Native client enrollment that returns a DmEnrollmentCode, plus an async wait for the enrollment
 * certificate that returns a bool and accepts an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.MDMRegistration
{
    public interface INativeDmEnrollmentService
    {
        DmEnrollmentCode EnrollNativeClient(string upn, string sessionId,string serverUrl);
        Task<bool> WaitForEnrollmentCertificateAsync(CancellationToken cancellationToken = default);
    }
}

/*
 * Enrollment operations against the device-management client: registering a device, which returns
 * a DmEnrollmentCode, reading and writing enrollment registry data, and taking a certificate
 * subject string apart into UDID, host name and OTA.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.MDMRegistration
{
    public interface IDmEnrollmentHandler
    {
        bool IsDmClientEnrolled();
        DmEnrollmentCode RegisterDeviceWithManagement(string upn, string mdmServiceUri, string accessToken);
        Task ReplaceDmUpnAsync(string userEmailId);
        bool ReplaceDmSid(string sid);
        string GetEnrollmentCertificateSubject();
        string GetUdidFromRegistry();
        /// <summary>
        /// Each of these three takes a subject string, such as one from
        /// GetEnrollmentCertificateSubject, and returns one part of it.
        /// </summary>
        string DecodeUdidKey(string certSubject);
        string GetHostName(string certSubject);
        string GetOTA(string certSubject);
		string GetEnrollmentToken();
        void DeleteEnrollmentRegistryKeys();
        bool CheckDmEnrollment();
        bool IsDeviceThirdPartyManaged(string enrollmentGuid);
        void UpdateServerNameRegistry(string hostname);
        string GetEnrollmentGuid();
        string GetEnrollmentTypeFromRegistry();
        string GetEnrollmentUserSidFromRegistry();
        bool CheckCurrentUpnWithEnrolledUpn();
        string GetEnrolledUserEmailFromRegistry();
    }
}

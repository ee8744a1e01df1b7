
/*
 * Two file signature checks: one against a certificate name, the other against part of a
 * signing-certificate subject.
 */
namespace VELVEREN.Win32.Utilities.FileSignatureValidator
{
    public interface IFileSignatureValidator
    {
        bool VerifyFileTrustAndSignature(string fileName, string certificateName);
        bool VerifyFileTrustAndSigningCertSubject(string fileName, string certSubjectPartial);
    }
}

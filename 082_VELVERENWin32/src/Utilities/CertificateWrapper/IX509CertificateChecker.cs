/*
 * Declares a single Try-style check that reports through a bool whether a file's certificate
 * verifies.
 */
namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
    using FileSignatureValidatorModule = VELVEREN.Win32.Utilities.FileSignatureValidator.FileSignatureValidator;

    /// <summary>
    /// Interface of certificate checkers
    /// </summary>
    public interface IX509CertificateChecker
    {
        bool TryVerify(string filePath);
    }
}

/*
 * Declares one check of a file's embedded signature, taking a revocation-check mode and returning
 * a trust result.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
	public interface IWinTrustVerifier
	{
		FileSignatureValidator.FileSignatureValidator.SignatureTrustResult VerifyEmbeddedSignature(string filePath, FileSignatureValidator.FileSignatureValidator.RevocationCheckMode revocationCheckMode);
	}
}

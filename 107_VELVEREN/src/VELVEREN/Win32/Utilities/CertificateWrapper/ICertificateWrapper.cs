/*
 * Declares two per-file certificate queries: the signer's name and a yes/no verification.
 */
using System.Security.Cryptography.X509Certificates;

namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
	public interface ICertificateWrapper
	{
		string GetSignerName(string filePath);
		bool VerifySignedCertificate(string filePath);
	}
}

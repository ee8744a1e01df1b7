/*
 * Declares a single pass/fail certificate check on a file path.
 */
using System.Security.Cryptography.X509Certificates;

namespace VELVEREN.Win32.Utilities.CertificateWrapper
{
	public interface IX509CertificateChecker
	{
		bool TryVerify(string filePath);
	}
}

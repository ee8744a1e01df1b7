/*
 * Encrypts and decrypts strings with the Windows data protection API and carries the ciphertext as
 * Base64 text. Unprotect reverses Protect's steps, so both calls must use the same entropy and
 * scope.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace VELVEREN.Win32.Utilities.Extensions
{
	public static class DataProtectionExtensions
	{
		public static string Protect(this string clearText, string optionalEntropy = null, bool isCurrentUserScope = true)
		{
			if (clearText == null)
			{
				throw new ArgumentNullException(nameof(clearText));
			}

			DataProtectionScope scope = isCurrentUserScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine;
			// Short values are padded with spaces to 160 characters, so "abc" is encrypted as 160
			// bytes; longer strings are not padded.
			clearText = clearText.PadRight(160);
			byte[] clearTextByteArray = Encoding.UTF8.GetBytes(clearText);
			// Null and empty entropy both become null, so they are interchangeable.
			byte[] optionalEntropyByteArray = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);
			byte[] encryptedValueByteArray = ProtectedData.Protect(clearTextByteArray, optionalEntropyByteArray, scope);
			return Convert.ToBase64String(encryptedValueByteArray);
		}

		public static string Unprotect(this string encryptedText, string optionalEntropy = null, bool isCurrentUserScope = true)
		{
			if (encryptedText == null)
			{
				throw new ArgumentNullException(nameof(encryptedText));
			}

			DataProtectionScope scope = isCurrentUserScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine;
			byte[] encryptedValueByteArray = Convert.FromBase64String(encryptedText);
			byte[] optionalEntropyByteArray = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);
			byte[] clearTextByteArray = ProtectedData.Unprotect(encryptedValueByteArray, optionalEntropyByteArray, scope);
			// Trimming removes the padding, and also any trailing whitespace the original text
			// had.
			return Encoding.UTF8.GetString(clearTextByteArray).TrimEnd();
		}
	}
}

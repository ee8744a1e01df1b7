using Microsoft.Extensions.Logging;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.FileSignatureValidator
{
	/// <summary>
	/// FileSignatureValidator class for verifying x509 certificate signature dll
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class FileSignatureValidator : IFileSignatureValidator
	{
		/// <summary>
		/// Enum for verifying trust result for x509 certificates
		/// </summary>
		public enum SignatureTrustResult
		{
			Trusted,
			RevocationUnavailable,
			Untrusted
		}

		/// <summary>
		/// Enum for revocation checking modes.
		/// </summary>
		public enum RevocationCheckMode
		{
			/// <summary>
			/// Check the signer's certificate against the entire trust chain
			/// to see if any certificates have been revoked. Root certificates
			/// are excluded since they can't be revoked.
			/// </summary>
			Full,

			/// <summary>
			/// Use previously downloaded revocation information, but don't
			/// attempt to download new revocation information.
			/// </summary>
			CacheOnly,

			/// <summary>
			/// Don't check for revocation information at all. This should only
			/// be used if you don't trust the endpoint to give you the correct 
			/// status since it avoids network traffic, giving some protection
			/// against denial-of-service attacks.
			/// </summary>
			None
		}

		/// <summary>
		/// Method for verifying trust and signature of x509 certificate or file name
		/// </summary>
		/// <param name="fileName">file name for verifying certificate</param>
		/// <param name="certificateName">certificate name for verifying signatures</param>
		/// <returns>returns verification result as true/false based on input certificate and name</returns>
		public bool VerifyFileTrustAndSignature(string fileName, string certificateName)
		{
			using var x509 = new X509Certificate2(fileName);
			var common_name = x509.GetNameInfo(X509NameType.SimpleName, false);
			return common_name.Equals(certificateName) && WinTrust.VerifyEmbeddedSignature(fileName) == SignatureTrustResult.Trusted;
		}

		/// <summary>
		/// Verify the trust and signature of the specified file using a specified x509 certificate.
		/// Same as VerifyFileTrustAndSignature, but takes a partial subject string instead of a common name.
		/// </summary>
		/// <param name="fileName">file name for verifying certificate</param>
		/// <param name="certSubjectPartial">partial subject name of certificate to look for</param>
		/// <returns>returns verification result as true/false based on input certificate and name</returns>
		public bool VerifyFileTrustAndSigningCertSubject(string fileName, string certSubjectPartial)
		{
			using var x509 = new X509Certificate2(fileName);
			return x509.Subject.Contains(certSubjectPartial) && WinTrust.VerifyEmbeddedSignature(fileName) == SignatureTrustResult.Trusted;
		}

		/// <summary>
		/// WinTrust class for verifying x509 certificate trust for loaded dll
		/// </summary>
		public sealed class WinTrust
		{
			[DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
			private static extern WinVerifyTrustResult WinVerifyTrust([In] IntPtr hwnd, [In][MarshalAs(UnmanagedType.LPStruct)] Guid actionId, [In] WinTrustData winTrustData);

			/// <summary>
			/// action V2
			/// </summary>
			private const string WintrustActionGenericVerifyV2 = "{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}";

			/// <summary>
			/// invalid handle
			/// </summary>
			private static readonly IntPtr InvalidHandleValue = new(-1);

			/// <summary>
			/// Logger
			/// </summary>
			private static readonly ILogger<WinTrust> Logger = Log.CreateLogger<WinTrust>();




			private WinTrust()
			{
			}


			/// <summary>
			/// VerifyEmbeddedSignature
			/// </summary>
			/// <returns>returns verification result as true/false based on input certificate and name</returns>
			[SecurityCritical]
			public static SignatureTrustResult VerifyEmbeddedSignature(string fileName)
			{
				return VerifyEmbeddedSignature(fileName, RevocationCheckMode.Full);
			}


			/// <summary>
			/// VerifyEmbeddedSignature
			/// </summary>
			/// <param name="fileName">Name of the file.</param>
			/// <param name="revocationCheckMode">The revocation check mode to use.</param>
			/// <returns>returns verification result as true/false based on input certificate and name</returns>
			[SecurityCritical]
			public static SignatureTrustResult VerifyEmbeddedSignature(string fileName, RevocationCheckMode revocationCheckMode)
			{
				try
				{
					using var wtd = new WinTrustData(fileName, revocationCheckMode);
					var guidAction = new Guid(WintrustActionGenericVerifyV2);
					var result = WinVerifyTrust(InvalidHandleValue, guidAction, wtd);
					if (result == WinVerifyTrustResult.Success)
					{
						return SignatureTrustResult.Trusted;
					}

					if (result is WinVerifyTrustResult.RevocationStatusUnknown or WinVerifyTrustResult.RevocationOffline or WinVerifyTrustResult.RevocationFailure)
					{
						Logger.LogWarning("WinVerifyTrust could not determine revocation status for {FileName}: {Result}", fileName, result);
						return SignatureTrustResult.RevocationUnavailable;
					}

					Logger.LogWarning("WinVerifyTrust rejected the signature for {FileName}: {Result}", fileName, result);
					return SignatureTrustResult.Untrusted;
				}
				catch (AccessViolationException ex)
				{
					Logger.LogError(ex, "WinVerifyTrust access violation while validating signature for file {FileName}", fileName);
					return SignatureTrustResult.Untrusted;
				}
				catch (System.Runtime.InteropServices.SEHException ex)
				{
					Logger.LogError(ex, "WinVerifyTrust SEH exception while validating signature for file {FileName}", fileName);
					return SignatureTrustResult.Untrusted;
				}
				catch (Exception ex)
				{
					Logger.LogError(ex, "Unexpected exception while validating signature for file {FileName}", fileName);
					return SignatureTrustResult.Untrusted;
				}
			}
		}

		/// <summary>
		/// WinVerifyTrustResult
		/// </summary>
		private enum WinVerifyTrustResult : uint
		{
			Success = 0,
			ProviderUnknown = 0x800b0001,
			ActionUnknown = 0x800b0002,
			SubjectFormUnknown = 0x800b0003,
			SubjectNotTrusted = 0x800b0004,
			FileNotSigned = 0x800b0100,
			SubjectExplicitlyDistrusted = 0x800b0111,
			SignatureOrFileCorrupt = 0x80096010,
			SubjectCertExpired = 0x800b0101,
			SubjectCertificateRevoked = 0x800b010c,
			UntrustedRoot = 0x800b0109,
			RevocationStatusUnknown = 0x80092012,
			RevocationOffline = 0x80092013,
			RevocationFailure = 0x800b010e
		}




		/// <summary>
		/// WinTrustFileInfo
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public sealed class WinTrustFileInfo : IDisposable
		{
			[ExcludeFromCodeCoverage]
			public WinTrustFileInfo(string filePath)
			{
				try
				{
					this.filePathPtr = Marshal.StringToCoTaskMemAuto(filePath);
				}
				catch
				{
					this.Dispose();
					throw;
				}
			}


			private uint structSize = (uint)Marshal.OffsetOf(typeof(WinTrustFileInfo), nameof(disposed)).ToInt32();
			private IntPtr filePathPtr = IntPtr.Zero;
			private IntPtr fileHandlePtr = IntPtr.Zero;
			private IntPtr knownSubject = IntPtr.Zero;
			private bool disposed;

			public void Dispose()
			{
				if (this.disposed)
				{
					return;
				}

				if (this.filePathPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(this.filePathPtr);
					this.filePathPtr = IntPtr.Zero;
				}

				this.disposed = true;

				GC.SuppressFinalize(this);
			}
		}




		/// <summary>
		/// WinTrustData
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public sealed class WinTrustData : IDisposable
		{
			/// <summary>
			/// WinTrustData
			/// </summary>
			/// <param name="fileName"></param>
			[ExcludeFromCodeCoverage]
			public WinTrustData(string fileName)
				: this(fileName, RevocationCheckMode.Full)
			{
			}

			[ExcludeFromCodeCoverage]
			public WinTrustData(string fileName, RevocationCheckMode revocationCheckMode)
			{
				try
				{
					switch (revocationCheckMode)
					{
						case RevocationCheckMode.Full:
							this.provFlags = WinTrustDataProvFlags.RevocationCheckChainExcludeRoot;
							break; // Trust only if the signer's certificate passes the full chain revocation check.
						case RevocationCheckMode.CacheOnly:
							this.provFlags = WinTrustDataProvFlags.RevocationCheckChainExcludeRoot | WinTrustDataProvFlags.CacheOnlyUrlRetrieval;
							break; // Trust only if all certificates in the chain have been successfully checked for revocation using
												 // data in the local cache.
						case RevocationCheckMode.None:
							this.provFlags = WinTrustDataProvFlags.RevocationCheckNone;
							break; // Trust without performing any revocation check.
						default:
							throw new ArgumentOutOfRangeException(nameof(revocationCheckMode), revocationCheckMode, "Unsupported revocation check mode.");
					}

					if (Environment.OSVersion.Version.Major > 6 ||
							Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor > 1 ||
							Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1 &&
							!string.IsNullOrEmpty(Environment.OSVersion.ServicePack))
					{
						this.provFlags |= WinTrustDataProvFlags.DisableMD2andMD4;
					}

					this.fileInfo = new WinTrustFileInfo(fileName);
					this.fileInfoPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
					Marshal.StructureToPtr(this.fileInfo, this.fileInfoPtr, false);
				}
				catch
				{
					this.Dispose();
					throw;
				}
			}




			private uint structSize = (uint)Marshal.OffsetOf(typeof(WinTrustData), nameof(disposed)).ToInt32();

			private IntPtr policyCallbackData = IntPtr.Zero;

			private IntPtr sipClientData = IntPtr.Zero;

			private WinTrustDataUIChoice uiChoice = WinTrustDataUIChoice.None;

			private WinTrustDataRevocationChecks revocationChecks;

			private WinTrustDataChoice unionChoice = WinTrustDataChoice.File;

			private IntPtr fileInfoPtr;

			private WinTrustDataStateAction stateAction;

			private IntPtr stateDataPtr = IntPtr.Zero;

			private string urlReference;

			private readonly WinTrustDataProvFlags provFlags;

			private WinTrustDataUIContext uiContext;

			private bool disposed;

			private WinTrustFileInfo fileInfo;

			public void Dispose()
			{
				if (this.disposed)
				{
					return;
				}

				if (this.fileInfoPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(this.fileInfoPtr);
					this.fileInfoPtr = IntPtr.Zero;
				}

				if (this.fileInfo != null)
				{
					this.fileInfo.Dispose();
					this.fileInfo = null;
				}

				this.disposed = true;

				GC.SuppressFinalize(this);
			}
		}




		/// <summary>
		/// WinTrustDataUIChoice
		/// </summary>
		private enum WinTrustDataUIChoice : uint
		{
			All = 1,

			None,

			NoBad,

			NoGood
		}




		/// <summary>
		/// WinTrustDataRevocationChecks
		/// </summary>
		private enum WinTrustDataRevocationChecks : uint
		{
			None = 0x00000000,

			WholeChain = 0x00000001
		}




		/// <summary>
		/// WinTrustDataStateAction
		/// </summary>
		private enum WinTrustDataStateAction : uint
		{
			Ignore = 0x00000000,

			Verify = 0x00000001,

			Close = 0x00000002,

			AutoCache = 0x00000003,

			AutoCacheFlush = 0x00000004
		}




		/// <summary>
		/// WinTrustDataChoice
		/// </summary>
		private enum WinTrustDataChoice : uint
		{
			File = 1,

			Catalog,

			Blob,

			Signer,

			Certificate
		}




		/// <summary>
		/// WinTrustDataUIContext
		/// </summary>
		private enum WinTrustDataUIContext : uint
		{
			Execute = 0,
			Install = 1
		}




		/// <summary>
		/// WinTrustDataProvFlags
		/// </summary>
		[Flags]
		private enum WinTrustDataProvFlags : uint
		{
			/// <summary>
			/// Use IE4 trust policy
			/// </summary>
			UseIe4TrustFlag = 0x00000001,

			/// <summary>
			/// Do not use IE4 chaining policy
			/// </summary>
			NoIe4ChainFlag = 0x00000002,

			/// <summary>
			/// Do not verify usage
			/// </summary>
			NoPolicyUsageFlag = 0x00000004,

			/// <summary>
			/// do not perform revocation check
			/// </summary>
			RevocationCheckNone = 0x00000010,

			/// <summary>
			/// revocation check end cert
			/// </summary>
			RevocationCheckEndCert = 0x00000020,

			/// <summary>
			/// revocation check chain
			/// </summary>
			RevocationCheckChain = 0x00000040,

			/// <summary>
			/// Exclude certs from root
			/// </summary>
			RevocationCheckChainExcludeRoot = 0x00000080,

			/// <summary>
			/// use safer for packages
			/// </summary>
			SaferFlag = 0x00000100,

			/// <summary>
			/// hash only flag
			/// </summary>
			HashOnlyFlag = 0x00000200,

			/// <summary>
			/// use default os verification check flag
			/// </summary>
			UseDefaultOsverCheck = 0x00000400,

			/// <summary>
			/// perform cabinet signing
			/// </summary>
			LifetimeSigningFlag = 0x00000800,

			/// <summary>
			/// url retrieval
			/// </summary>
			CacheOnlyUrlRetrieval = 0x00001000,

			/// <summary>
			/// Disable MD2 and MD4 hashing algorithm
			/// </summary>
			DisableMD2andMD4 = 0x00002000
		}
	}
}

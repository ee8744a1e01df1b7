using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.FileSignatureValidator
{
    [ExcludeFromCodeCoverage]
    public class FileSignatureValidator : IFileSignatureValidator
    {
        public bool VerifyFileTrustAndSignature(string fileName, string certificateName)
        {
            using (X509Certificate2 cert = new X509Certificate2(fileName))
            {
                var subject = cert.Subject;
                var items = subject.Split(',')
                    .Select(x => x.Split('='))
                    .ToDictionary(x => x[0], x => x[1]);

                var cn = items["CN"];
                return cn.Equals(certificateName) && WinTrust.VerifyEmbeddedSignature(fileName) == SignatureTrustResult.Trusted;
            }
        }

        public bool VerifyFileTrustAndSigningCertSubject(string fileName, string certSubjectPartial)
        {
            using (X509Certificate2 cert = new X509Certificate2(fileName))
            {
                return cert.Subject.Contains(certSubjectPartial) && WinTrust.VerifyEmbeddedSignature(fileName) == SignatureTrustResult.Trusted;
            }
        }

        public enum RevocationCheckMode
        {
            Full,
            CacheOnly,
            None
        }

        public enum SignatureTrustResult
        {
            Trusted,
            RevocationUnavailable,
            Untrusted
        }

        private enum WinVerifyTrustResult : uint
        {
            Success = 0,

            [SuppressMessage("Microsoft.Naming", "CA1703:ResourceStringsShouldBeSpelledCorrectly")]
            ProviderUnknown = 0x800B0001,
            ActionUnknown = 0x800B0002,
            SubjectFormUnknown = 0x800B0003,
            SubjectNotTrusted = 0x800B0004,

            FileNotSigned = 0x800B0100,
            SubjectExplicitlyDistrusted = 0x800B0111,
            SignatureOrFileCorrupt = 0x80096010,

            SubjectCertExpired = 0x800B0101,
            SubjectCertificateRevoked = 0x800B010C,
            UntrustedRoot = 0x800B0109,

            RevocationStatusUnknown = 0x80092012,
            RevocationOffline = 0x80092013,
            RevocationFailure = 0x800B010E
        }

        //DWORD      WinVerifyTrust(HWND hwnd, GUID *pgActionID, LPVOID pWVTData);
        public sealed class WinTrust
        {
            private static readonly IntPtr InvalidHandleValue = new IntPtr(-1);
            private const string WintrustActionGenericVerifyV2 = "{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}";
            private static readonly ILogger<WinTrust> Logger = Log.CreateLogger<WinTrust>();

            /// <remarks>
            /// The CharSet must match the CharSet of the corresponding PInvoke signature
            /// </remarks>
            /// 
            [DllImport("wintrust.dll", PreserveSig = true, SetLastError = false, ExactSpelling = true, CharSet = CharSet.Unicode)]
            private static extern WinVerifyTrustResult WinVerifyTrust([In] IntPtr hwnd, [In][MarshalAs(UnmanagedType.LPStruct)] Guid actionId, [In] WinTrustData winTrustData);

            private WinTrust()
            {
            }

            /// <summary>
            /// Verify that the given file has a current, valid Authenticode signature.  If there is a signature, but it cannot
            /// be verified or is not trusted, treat the file as invalid.
            /// </summary>
            /// <param name="fileName">The file name for which to verify the signature.</param>
            /// <returns>Whether the file has a valid signature.</returns>
            [System.Security.SecurityCritical]
            public static SignatureTrustResult VerifyEmbeddedSignature(string fileName)
            {
                return VerifyEmbeddedSignature(fileName, RevocationCheckMode.Full);
            }

            [System.Security.SecurityCritical]
            public static SignatureTrustResult VerifyEmbeddedSignature(string fileName, RevocationCheckMode revocationCheckMode)
            {
                try
                {
                    using (var wtData = new WinTrustData(fileName, revocationCheckMode))
                    {
                        var wtinfoActionGenericVerifyV2Guid = new Guid(WintrustActionGenericVerifyV2);
                        var runResult = WinVerifyTrust(InvalidHandleValue, wtinfoActionGenericVerifyV2Guid, wtData);

                        if (runResult == WinVerifyTrustResult.Success)
                        {
                            return SignatureTrustResult.Trusted;
                        }

                        if (runResult == WinVerifyTrustResult.RevocationStatusUnknown ||
                            runResult == WinVerifyTrustResult.RevocationOffline ||
                            runResult == WinVerifyTrustResult.RevocationFailure)
                        {
                            Logger.LogWarning("WinVerifyTrust could not determine revocation status for {FileName}: {Result}", fileName, runResult);
                            return SignatureTrustResult.RevocationUnavailable;
                        }

                        Logger.LogWarning("WinVerifyTrust rejected the signature for {FileName}: {Result}", fileName, runResult);
                        return SignatureTrustResult.Untrusted;
                    }
                }
                catch (AccessViolationException ex)
                {
                    Logger.LogError(ex, "WinVerifyTrust access violation while validating signature for file {FileName}", fileName);
                    return SignatureTrustResult.Untrusted;
                }
                catch (SEHException ex)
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

        private enum WinTrustDataUIChoice : uint
        {
            All = 1,
            None,
            NoBad,
            NoGood
        }

        private enum WinTrustDataRevocationChecks : uint
        {
            None = 0x00000000,
            WholeChain = 0x00000001
        }

        private enum WinTrustDataChoice : uint
        {
            File = 1,
            Catalog,
            Blob,
            Signer,
            Certificate
        }

        private enum WinTrustDataStateAction : uint
        {
            Ignore = 0x00000000,
            Verify = 0x00000001,
            Close = 0x00000002,
            AutoCache = 0x00000003,
            AutoCacheFlush = 0x00000004
        }

        private enum WinTrustDataUIContext : uint
        {
            Execute = 0,
            Install = 1
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public sealed class WinTrustFileInfo : IDisposable
        {
            private UInt32 structSize = (UInt32)Marshal.SizeOf(typeof(WinTrustFileInfo));
            private IntPtr filePathPtr;
            private IntPtr fileHandlePtr = IntPtr.Zero;
            private IntPtr knownSubject = IntPtr.Zero;
            private bool disposed = false;

            [ExcludeFromCodeCoverage]
            public WinTrustFileInfo(string filePath)
            {
                try
                {
                    filePathPtr = Marshal.StringToCoTaskMemAuto(filePath);
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            public void Dispose()
            {
                if (disposed) return;
                if (filePathPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(filePathPtr);
                    filePathPtr = IntPtr.Zero;
                }
                disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public sealed class WinTrustData : IDisposable
        {
            private UInt32 structSize =
                (UInt32)Marshal.SizeOf(typeof(WinTrustData));

            private IntPtr policyCallbackData = IntPtr.Zero;
            private IntPtr sipClientData = IntPtr.Zero;

            private WinTrustDataUIChoice uiChoice = WinTrustDataUIChoice.None;
            private WinTrustDataRevocationChecks revocationChecks;

            private WinTrustDataChoice unionChoice = WinTrustDataChoice.File;
            private IntPtr fileInfoPtr;
            private WinTrustFileInfo fileInfo;

            private WinTrustDataStateAction stateAction = WinTrustDataStateAction.Ignore;
            private IntPtr stateDataPtr = IntPtr.Zero;

            private string urlReference = null;

            private readonly WinTrustDataProvFlags provFlags;

            private WinTrustDataUIContext uiContext = WinTrustDataUIContext.Execute;

            private bool disposed = false;

            /// <summary>
            /// Construct a WinTrustData object for a file with revocation checking defaulting to RevocationCheckMode.Full.
            /// </summary>
            /// <param name="fileName">The file name to verify.</param>
            [ExcludeFromCodeCoverage]
            public WinTrustData(string fileName)
                : this(fileName, RevocationCheckMode.Full)
            {
            }

            /// <summary>
            /// Construct a WinTrustData object for a file verification with an explicit revocation checking mode.
            /// </summary>
            /// <param name="fileName">The file name to verify.</param>
            /// <param name="revocationCheckMode">Controls whether and how strictly revocation checking is performed.</param>
            [ExcludeFromCodeCoverage]
            public WinTrustData(string fileName, RevocationCheckMode revocationCheckMode)
            {
                try
                {
                    switch (revocationCheckMode)
                    {
                        case RevocationCheckMode.Full:
                            provFlags = WinTrustDataProvFlags.RevocationCheckChainExcludeRoot;
                            break;

                        case RevocationCheckMode.CacheOnly:
                            provFlags = WinTrustDataProvFlags.RevocationCheckChainExcludeRoot | WinTrustDataProvFlags.CacheOnlyUrlRetrieval;
                            break;

                        case RevocationCheckMode.None:
                            provFlags = WinTrustDataProvFlags.RevocationCheckNone;
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(revocationCheckMode), revocationCheckMode, "Unsupported revocation check mode.");
                    }

                    if (Environment.OSVersion.Version.Major > 6 ||
                        (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor > 1 ||
                            (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1 && !string.IsNullOrEmpty(Environment.OSVersion.ServicePack))))
                    {
                        provFlags |= WinTrustDataProvFlags.DisableMD2andMD4;
                    }

                    fileInfo = new WinTrustFileInfo(fileName);
                    fileInfoPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                    Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            public void Dispose()
            {
                if (disposed) return;
                if (fileInfoPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(fileInfoPtr);
                    fileInfoPtr = IntPtr.Zero;
                }
                if (fileInfo != null)
                {
                    fileInfo.Dispose();
                    fileInfo = null;
                }
                disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        [Flags]
        private enum WinTrustDataProvFlags : uint
        {
            UseIe4TrustFlag = 0x00000001,
            NoIe4ChainFlag = 0x00000002,
            NoPolicyUsageFlag = 0x00000004,
            RevocationCheckNone = 0x00000010,
            RevocationCheckEndCert = 0x00000020,
            RevocationCheckChain = 0x00000040,
            RevocationCheckChainExcludeRoot = 0x00000080,
            SaferFlag = 0x00000100,
            HashOnlyFlag = 0x00000200,
            UseDefaultOsverCheck = 0x00000400,
            LifetimeSigningFlag = 0x00000800,
            CacheOnlyUrlRetrieval = 0x00001000,
            DisableMD2andMD4 = 0x00002000
        }
    }
}

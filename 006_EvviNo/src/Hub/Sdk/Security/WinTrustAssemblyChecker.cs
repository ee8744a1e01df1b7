using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using EvviNo.Hub.Sdk.Communication.Security;

namespace EvviNo.Hub.Sdk.Security
{
    /// <summary>
    /// Checks assemblies by their Authenticode signature, through Windows' trust check (WinVerifyTrust).
    /// Where that check can't be made (no wintrust.dll) a file counts as not valid.
    /// </summary>
    public class WinTrustAssemblyChecker : IAssemblyChecker
    {
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        public bool IsValidDll(string filePath)
        {
            var fileInfo = new WinTrustFileInfo { Size = Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = filePath };
            var fileInfoPointer = Marshal.AllocHGlobal(fileInfo.Size);
            try
            {
                Marshal.StructureToPtr(fileInfo, fileInfoPointer, false);
                var data = new WinTrustData
                {
                    Size = Marshal.SizeOf(typeof(WinTrustData)),
                    UiChoice = 2, // no UI
                    RevocationChecks = 1, // whole chain
                    UnionChoice = 1, // file
                    File = fileInfoPointer
                };

                // Zero is the only answer for a signature that is present, intact and trusted.
                return WinVerifyTrust(new IntPtr(-1), GenericVerifyV2, ref data) == 0;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Marshal.DestroyStructure(fileInfoPointer, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(fileInfoPointer);
            }
        }

        public byte[] GetPublicKey(string filePath)
        {
            return AssemblyName.GetAssemblyName(filePath).GetPublicKey();
        }

        public bool Compare(byte[] actual, byte[] expected)
        {
            return actual != null && expected != null && actual.SequenceEqual(expected);
        }

        public bool Compare(byte[] actual, List<byte[]> expectedList)
        {
            return expectedList != null && expectedList.Any(expected => Compare(actual, expected));
        }

        [DllImport("wintrust.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, ref WinTrustData data);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int Size;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string FilePath;
            public IntPtr FileHandle;
            public IntPtr KnownSubject;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustData
        {
            public int Size;
            public IntPtr PolicyCallbackData;
            public IntPtr SipClientData;
            public int UiChoice;
            public int RevocationChecks;
            public int UnionChoice;
            public IntPtr File;
            public int StateAction;
            public IntPtr StateData;
            public IntPtr UrlReference;
            public int ProviderFlags;
            public int UiContext;
            public IntPtr SignatureSettings;
        }
    }
}

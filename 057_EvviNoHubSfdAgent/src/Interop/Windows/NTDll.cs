using System;
using System.Runtime.InteropServices;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// UNICODE_STRING: Length and MaximumLength are in bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class UnicodeString
    {
        public ushort Length;
        public ushort MaximumLength;
        public IntPtr Buffer;

        public UnicodeString()
        {
        }

        /// <summary>
        /// An empty string with room for <paramref name="maxChars"/> characters.
        /// </summary>
        public UnicodeString(int maxChars)
        {
            MaximumLength = (ushort)Math.Min(maxChars * 2, ushort.MaxValue - 1);
            Buffer = Marshal.AllocHGlobal(MaximumLength);
        }

        public override string ToString() => Buffer == IntPtr.Zero ? null : Marshal.PtrToStringUni(Buffer, Length / 2);
    }

    /// <summary>
    /// ntdll.dll: environment blocks of other tokens.
    /// </summary>
    public static class NTDll
    {
        private const string Dll = "ntdll.dll";

        [DllImport(Dll)]
        public static extern int RtlExpandEnvironmentStrings_U(IntPtr environment, [In] UnicodeString source, [In, Out] UnicodeString destination, out uint returnedLength);

        [DllImport(Dll)]
        public static extern int RtlQueryEnvironmentVariable_U(IntPtr environment, [In] UnicodeString name, [In, Out] UnicodeString value);

        [DllImport(Dll)]
        public static extern int RtlSetEnvironmentVariable(ref IntPtr environment, [In] UnicodeString name, [In] UnicodeString value);
    }

    public interface INTDll
    {
        bool ExpandEnvironmentStrings(IntPtr environment, string source, out string expanded);

        void RtlInitUnicodeString(string source, ref UnicodeString destination);

        int RtlQueryEnvironmentVariable_U(IntPtr environment, UnicodeString name, UnicodeString value);

        int RtlSetEnvironmentVariable(ref IntPtr environment, UnicodeString name, UnicodeString value);
    }
}

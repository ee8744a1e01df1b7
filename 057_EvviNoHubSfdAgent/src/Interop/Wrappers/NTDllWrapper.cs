using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Interop.Wrappers
{
    [ExcludeFromCodeCoverage]
    public class NTDllWrapper : INTDll
    {
        /// <summary>
        /// Expands %variables% of <paramref name="source"/> from the given environment block.
        /// </summary>
        public bool ExpandEnvironmentStrings(IntPtr environment, string source, out string expanded)
        {
            expanded = null;
            if (source == null)
            {
                return false;
            }

            UnicodeString sourceString = null;
            RtlInitUnicodeString(source, ref sourceString);
            var destination = new UnicodeString(short.MaxValue);
            try
            {
                if (!ErrorCodes.IsNTSuccess(NTDll.RtlExpandEnvironmentStrings_U(environment, sourceString, destination, out _)))
                {
                    return false;
                }

                expanded = destination.ToString();
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(sourceString.Buffer);
                Marshal.FreeHGlobal(destination.Buffer);
            }
        }

        /// <summary>
        /// Points <paramref name="destination"/> at a native copy of <paramref name="source"/>.
        /// </summary>
        public void RtlInitUnicodeString(string source, ref UnicodeString destination)
        {
            destination = destination ?? new UnicodeString();
            destination.Buffer = Marshal.StringToHGlobalUni(source);
            destination.Length = (ushort)(source.Length * 2);
            destination.MaximumLength = (ushort)(destination.Length + 2);
        }

        public int RtlQueryEnvironmentVariable_U(IntPtr environment, UnicodeString name, UnicodeString value) => NTDll.RtlQueryEnvironmentVariable_U(environment, name, value);

        public int RtlSetEnvironmentVariable(ref IntPtr environment, UnicodeString name, UnicodeString value) => NTDll.RtlSetEnvironmentVariable(ref environment, name, value);
    }
}

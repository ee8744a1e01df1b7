/*
 * Interop structs for OMA-DM alert and initiation data, both laid out sequentially (the second by
 * the C# default for structs), so field order must match the native definition. Alert strings
 * marshal as pointers to UTF-16 strings, and the nuint fields change size between 32-bit and
 * 64-bit processes.
 */
using System.Runtime.InteropServices;

namespace EvviNo.Hub.SfdAgent.Mdm
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OmaDmAlertInfo
    {
        public uint Size;
        public uint EventType;
        [MarshalAs(UnmanagedType.LPWStr)] public string AlertType;
        [MarshalAs(UnmanagedType.LPWStr)] public string AlertSource;
        [MarshalAs(UnmanagedType.LPWStr)] public string AlertData;
        public uint AlertDataFormat;
        public uint Mark;
        [MarshalAs(UnmanagedType.LPWStr)] public string Correlator;
        public uint StatusCode;
        public nuint Padding;
    }


    public struct OmaDmInitiationInfo
    {
        public uint Size;
        public nuint Field4;
        public uint UIMode;
        public uint SessionState;
        public nuint Field18;
        public uint AlertCount;
        public uint AccountType;
        public uint MsgOrigin;
    }
}

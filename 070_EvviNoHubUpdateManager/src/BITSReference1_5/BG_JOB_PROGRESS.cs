using System.Runtime.InteropServices;

namespace BITSReference1_5
{
    // The job progress BITS reports; embedded here with the other BITS interop types this part uses.
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5._BG_JOB_PROGRESS")]
    public struct _BG_JOB_PROGRESS
    {
        public ulong BytesTotal;

        public ulong BytesTransferred;

        public uint FilesTotal;

        public uint FilesTransferred;
    }
}

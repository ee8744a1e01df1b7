/*
 * Wraps one unsigned pin type value in a sequential, 4-byte-packed, hidden struct.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace MbnApi
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public struct DummyPinType
    {
        public uint pinType;
    }
}

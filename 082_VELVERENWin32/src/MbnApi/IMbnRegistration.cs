using System.Runtime.InteropServices;

namespace MbnApi
{
    /// <summary>
    /// Registration state of a mobile broadband interface (queried from an IMbnInterface).
    /// The COM slots run in this order, so the two methods before GetProviderName stand here too.
    /// </summary>
    [Guid("DCBBBAB6-2009-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnRegistration
    {
        MBN_REGISTER_STATE GetRegisterState();

        MBN_REGISTER_MODE GetRegisterMode();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetProviderID();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetProviderName();
    }
}

using System.Runtime.InteropServices;

namespace MbnApi
{
    // Co-class interfaces of the mobile broadband COM classes declared in MbnApi.cs ("new MbnInterfaceManager()" creates MbnInterfaceManagerClass).
    [ComImport, Guid("DCBBBAB6-201D-4BBB-AAEE-338E368AF6FA"), CoClass(typeof(MbnConnectionManagerClass))]
    public interface MbnConnectionManager : IMbnConnectionManager
    {
    }

    [ComImport, Guid("20A26258-6811-4478-AC1D-13324E45E41C"), CoClass(typeof(MbnDeviceServicesManagerClass))]
    public interface MbnDeviceServicesManager : IMbnDeviceServicesManager
    {
    }

    [ComImport, Guid("DCBBBAB6-201B-4BBB-AAEE-338E368AF6FA"), CoClass(typeof(MbnInterfaceManagerClass))]
    public interface MbnInterfaceManager : IMbnInterfaceManager
    {
    }

    [ComImport, Guid("DCBBBAB6-200F-4BBB-AAEE-338E368AF6FA"), CoClass(typeof(MbnConnectionProfileManagerClass))]
    public interface MbnConnectionProfileManager : IMbnConnectionProfileManager
    {
    }

    // SMS interface handed to IMbnSmsEvents; the agent calls none of its methods.
    [ComImport, Guid("DCBBBAB6-2015-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnSms
    {
    }
}

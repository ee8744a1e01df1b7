/*
 * Declares managed views of Windows Mobile Broadband COM interfaces, so that C# code can call the
 * native service through runtime-callable wrappers and receive its callbacks. The request methods
 * on the interface, device-service and multi-carrier types return only a request ID through an out
 * parameter. The result arrives later on one of the Events interfaces, which the client implements
 * and which carry a requestID and an HRESULT status. The manager types hand out per-interface
 * objects: IMbnInterfaceManager yields IMbnInterface objects, and IMbnDeviceServicesManager yields
 * a context per network interface ID, from which individual device services are obtained.
 */
using System.Runtime.InteropServices;

namespace MbnApi
{
    /// <summary>
    /// Every interface here is IUnknown-based and ComImport, so the runtime calls members through
    /// the native vtable in declaration order. Members must not be reordered, inserted or removed,
    /// and the DispId attributes play no part in these calls.
    /// </summary>
    [Guid("5D3FF196-89EE-49D8-8B60-33FFDDFFC58D")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnDeviceServiceStateEvents
    {
        /// <summary>
        /// Callback implemented by the client; InterfaceID arrives as a BSTR and is marshaled to a
        /// managed string before the method runs.
        /// </summary>
        void OnSessionsStateChange([In][MarshalAs(UnmanagedType.BStr)] string InterfaceID, [In] MBN_DEVICE_SERVICE_SESSIONS_STATE stateChange);
    }

    [Guid("FC5AC347-1592-4068-80BB-6A57580150D8")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnDeviceServicesContext
    {
        /// <summary>
        /// The SAFEARRAY of VT_RECORD elements is copied into a managed MBN_DEVICE_SERVICE array,
        /// so the layout of MBN_DEVICE_SERVICE must match the native record.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        MBN_DEVICE_SERVICE[] EnumerateDeviceServices();

        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnDeviceService GetDeviceService([In][MarshalAs(UnmanagedType.BStr)] string DeviceServiceID);

        [DispId(8196)]
        uint MaxCommandSize { get; }

        [DispId(8197)]
        uint MaxDataSize { get; }
    }

    [Guid("0A900C19-6824-4E97-B76E-CF239D0CA642")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnDeviceServicesEvents
    {
        /// <summary>
        /// status is an HRESULT passed as int, so a value below zero is a failure code. In these
        /// callbacks status comes before requestID, the reverse of IMbnInterfaceEvents; the order
        /// mirrors the native slot and must not be normalized.
        /// </summary>
        void OnQuerySupportedCommandsComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI4)] uint[] commandIDList, [In][MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        void OnOpenCommandSessionComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In][MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        void OnCloseCommandSessionComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In][MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// responseID and the response bytes precede status and requestID in both the set and the
        /// query completions.
        /// </summary>
        void OnSetCommandComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In] uint responseID, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] deviceServiceData, [In][MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        void OnQueryCommandComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In] uint responseID, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] deviceServiceData, [In][MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// Carries no requestID or status, so it cannot be matched to a pending request; OnReadData
        /// below behaves the same way.
        /// </summary>
        void OnEventNotification([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In] uint eventID, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] deviceServiceData);
        void OnOpenDataSessionComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In][MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        void OnCloseDataSessionComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In][MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        void OnWriteDataComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In][MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        void OnReadData([In][MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] deviceServiceData);
        void OnInterfaceStateChange([In][MarshalAs(UnmanagedType.BStr)] string InterfaceID, [In] MBN_DEVICE_SERVICES_INTERFACE_STATE stateChange);
    }

    [Guid("20A26258-6811-4478-AC1D-13324E45E41C")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnDeviceServicesManager
    {
        /// <summary>
        /// Entry point for device services: the BSTR networkInterfaceID selects the context whose
        /// EnumerateDeviceServices and GetDeviceService then work on that interface.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnDeviceServicesContext GetDeviceServicesContext([In][MarshalAs(UnmanagedType.BStr)] string networkInterfaceID);
    }

    [Guid("B3BB9A71-DC70-4BE9-A4DA-7886AE8B191B")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnDeviceService
    {
        /// <summary>
        /// Each request method returns only a request ID. PreserveSig is off, so a failing HRESULT
        /// at submission throws a managed exception. A failure after the request is accepted
        /// instead reaches the status argument of the matching IMbnDeviceServicesEvents callback.
        /// </summary>
        void QuerySupportedCommands([Out] out uint requestID);

        void OpenCommandSession([Out] out uint requestID);

        void CloseCommandSession([Out] out uint requestID);

        /// <summary>
        /// SetCommand and QueryCommand send commandID with an opaque byte payload as a VT_UI1
        /// SAFEARRAY. The reply comes back through OnSetCommandComplete or OnQueryCommandComplete.
        /// </summary>
        void SetCommand([In] uint commandID, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] deviceServiceData, [Out] out uint requestID);

        void QueryCommand([In] uint commandID, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] deviceServiceData, [Out] out uint requestID);

        void OpenDataSession([Out] out uint requestID);

        void CloseDataSession([Out] out uint requestID);

        void WriteData([In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] deviceServiceData, [Out] out uint requestID);

        [DispId(8224)]
        string InterfaceID { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(8225)]
        string DeviceServiceID { [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// The session flags are raw ints rather than bool, so test them against zero instead of
        /// comparing them to 1.
        /// </summary>
        [DispId(8226)]
        int IsCommandSessionOpen { get; }

        [DispId(8227)]
        int IsDataSessionOpen { get; }
    }

    [Guid("DCBBBAB6-2001-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnInterface
    {
        [DispId(5134)]
        string InterfaceID { [return: MarshalAs(UnmanagedType.BStr)] get; }

        MBN_INTERFACE_CAPS GetInterfaceCapability();

        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnSubscriberInformation GetSubscriberInformation();

        MBN_READY_STATE GetReadyState();

        /// <summary>
        /// The bool return uses default marshaling, which reads a 4-byte Win32 BOOL.
        /// </summary>
        bool InEmergencyMode();

        MBN_PROVIDER GetHomeProvider();

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        MBN_PROVIDER[] GetPreferredProviders();

        /// <summary>
        /// preferredProviders is marshaled as a VT_RECORD SAFEARRAY of MBN_PROVIDER. The request
        /// IDs from this method and from ScanNetwork are answered by
        /// OnSetPreferredProvidersComplete and OnScanNetworkComplete.
        /// </summary>
        void SetPreferredProviders([In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)] MBN_PROVIDER[] preferredProviders, out uint requestID);

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        MBN_PROVIDER[] GetVisibleProviders(out uint age);

        void ScanNetwork(out uint requestID);

        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnConnection GetConnection();
    }

    [Guid("DCBBBAB6-2002-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnInterfaceEvents
    {
        /// <summary>
        /// Each notification passes only the IMbnInterface object, so a handler reads the changed
        /// value through that object's getters.
        /// </summary>
        void OnInterfaceCapabilityAvailable([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);

        void OnSubscriberInformationChange([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);

        void OnReadyStateChange([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);

        void OnEmergencyModeChange([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);

        void OnHomeProviderAvailable([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);

        void OnPreferredProvidersChange([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);

        /// <summary>
        /// Here requestID precedes status, unlike the device-service callbacks; keep that order.
        /// </summary>
        void OnSetPreferredProvidersComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface, [In] uint requestID, [In][MarshalAs(UnmanagedType.Error)] int status);

        void OnScanNetworkComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface, [In] uint requestID, [In][MarshalAs(UnmanagedType.Error)] int status);
    }

    [Guid("DCBBBAB6-201B-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnInterfaceManager
    {
        /// <summary>
        /// InterfaceID is marshaled as LPWStr here, not as BStr like the other IDs, so changing it
        /// would hand the native method a differently shaped string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnInterface GetInterface([In][MarshalAs(UnmanagedType.LPWStr)] string InterfaceID);

        /// <summary>
        /// In the VT_UNKNOWN array, each element becomes a runtime-callable wrapper cast to
        /// IMbnInterface.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN)]
        IMbnInterface[] GetInterfaces();
    }

    [Guid("DCBBBAB6-201C-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnInterfaceManagerEvents
    {
        /// <summary>
        /// oldInterface in the removal callback is declared the same way, so a handler can read
        /// InterfaceID to tell which interface left.
        /// </summary>
        void OnInterfaceArrival([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);
        void OnInterfaceRemoval([In][MarshalAs(UnmanagedType.Interface)] IMbnInterface oldInterface);
    }

    [Guid("DCBBBAB6-2020-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnMultiCarrier
    {
        /// <summary>
        /// homeProvider is passed by ref, so the struct travels as a pointer and MBN_PROVIDER2 must
        /// match the native layout. Completion arrives in OnSetHomeProviderComplete.
        /// </summary>
        void SetHomeProvider([In] ref MBN_PROVIDER2 homeProvider, out uint requestID);

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        MBN_PROVIDER2[] GetPreferredProviders();

        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD)]
        MBN_PROVIDER2[] GetVisibleProviders(out uint age);

        /// <summary>
        /// The enum elements come back as VT_I4, so MBN_CELLULAR_CLASS must keep an int-sized
        /// underlying type.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)]
        MBN_CELLULAR_CLASS[] GetSupportedCellularClasses();

        MBN_CELLULAR_CLASS GetCurrentCellularClass();

        /// <summary>
        /// Completes through IMbnMultiCarrierEvents.OnScanNetworkComplete, not through the
        /// IMbnInterfaceEvents callback of the same name.
        /// </summary>
        void ScanNetwork(out uint requestID);
    }

    [Guid("DCDDDAB6-2021-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport()]
    public interface IMbnMultiCarrierEvents
    {
        /// <summary>
        /// mbnInterface is the IMbnMultiCarrier wrapper the event concerns. requestID comes before
        /// status, as in IMbnInterfaceEvents.
        /// </summary>
        void OnSetHomeProviderComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface, [In] uint requestID, [In][MarshalAs(UnmanagedType.Error)] int status);

        void OnCurrentCellularClassChange([In][MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface);

        void OnPreferredProvidersChange([In][MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface);

        void OnScanNetworkComplete([In][MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface, [In] uint requestID, [In][MarshalAs(UnmanagedType.Error)] int status);

        void OnInterfaceCapabilityChange([In][MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface);
    }
}

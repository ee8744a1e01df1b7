/*
 * Declares COM interfaces for managing mobile broadband connections, connection profiles and
 * provisioned contexts, plus the event interfaces the service calls back into. Connect, Disconnect
 * and SetProvisionedContext return a request ID at once. The outcome arrives later through the
 * matching event method, which carries the same ID and an HRESULT status, so callers pair the two
 * by ID. An event interface is a sink: an object implementing it is registered through the
 * connection-point interfaces in this namespace. Every interface is vtable-bound, so member order,
 * properties included, must match the native layout.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace MbnApi
{
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [Guid("DCBBBAB6-200D-4BBB-AAEE-338E368AF6FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnection
    {
        /// <summary>
        /// Properties take vtable slots in declaration order just as methods do, so these two
        /// read-only getters must stay ahead of Connect.
        /// </summary>
        [DispId(5135)]
        string ConnectionID
        {
            // The BStr returned by the native getter is converted to a managed string and freed by
            // the marshaler.
            [MethodImpl(MethodImplOptions.InternalCall,
            MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(5377)]
        string InterfaceID
        {
            [MethodImpl(MethodImplOptions.InternalCall,
            MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Returns immediately with requestID; success or failure is reported later in
        /// OnConnectComplete under the same ID. strProfile travels as a null-terminated UTF-16
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Connect(
        [In] MBN_CONNECTION_MODE connectionMode,
        [MarshalAs(UnmanagedType.LPWStr), In] string strProfile,
        out uint requestID);

        /// <summary>
        /// requestID is matched later against OnDisconnectComplete.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Disconnect(out uint requestID);

        /// <summary>
        /// Yields two results at once: the activation state and a profile name, the latter a BStr
        /// converted to a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void GetConnectionState(
        out MBN_ACTIVATION_STATE ConnectionState,
        [MarshalAs(UnmanagedType.BStr)] out string ProfileName);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        MBN_VOICE_CALL_STATE GetVoiceCallState();

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        uint GetActivationNetworkError();
    }

    [ComImport]
    [Guid("DCBBBAB6-200E-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionEvents
    {
        /// <summary>
        /// status is the request's HRESULT delivered as a plain int, so a failure arrives as a
        /// value to inspect rather than an exception; requestID ties the callback to the Connect
        /// call that returned it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnConnectComplete(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnection newConnection,
        [In] uint requestID,
        [MarshalAs(UnmanagedType.Error), In] int status);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnDisconnectComplete(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnection newConnection,
        [In] uint requestID,
        [MarshalAs(UnmanagedType.Error), In] int status);

        /// <summary>
        /// Only the connection is passed, so a handler gets the current state by calling
        /// GetConnectionState on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnConnectStateChange(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnection newConnection);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnVoiceCallStateChange(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnection newConnection);
    }

    [ComImport]
    [Guid("DCBBBAB6-200F-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionProfileManager
    {
        /// <summary>
        /// The result arrives as a SAFEARRAY of IUnknown pointers, which the marshaler turns into
        /// an array of profile interfaces for the given interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType =
    VarEnum.VT_UNKNOWN)]
        IMbnConnectionProfile[] GetConnectionProfiles(
        [MarshalAs(UnmanagedType.Interface), In] IMbnInterface mbnInterface);

        /// <summary>
        /// Looks up a single profile on the given interface by its name.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        IMbnConnectionProfile GetConnectionProfile(
        [MarshalAs(UnmanagedType.Interface), In] IMbnInterface mbnInterface,
        [In, MarshalAs(UnmanagedType.LPWStr)] string ProfileName);

        /// <summary>
        /// Takes the profile as XML text in one UTF-16 string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void CreateConnectionProfile(
        [MarshalAs(UnmanagedType.LPWStr), In] string xmlProfile);
    }

    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [ComImport]
    [Guid("DCBBBAB6-2010-4BBB-AAEE-338E368AF6FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionProfile
    {
        /// <summary>
        /// Returns the profile's XML as a BStr converted to a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetProfileXmlData();

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void UpdateProfile(
        [In, MarshalAs(UnmanagedType.LPWStr)] string strProfile);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void Delete();
    }

    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [Guid("DCBBBAB6-200C-4BBB-AAEE-338E368AF6FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionContextEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnProvisionedContextListChange(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnectionContext
    newInterface);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnSetProvisionedContextComplete(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnectionContext
    newInterface,
        [In] uint requestID,
        [MarshalAs(UnmanagedType.Error), In] int status);
    }

    [ComImport]
    [Guid("DCBBBAB6-200B-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionContext
    {
        /// <summary>
        /// VT_RECORD means the SAFEARRAY holds MBN_CONTEXT structs by value, which the marshaler
        /// converts into a managed array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType =
    VarEnum.VT_RECORD)]
        MBN_CONTEXT[] GetProvisionedContexts();

        /// <summary>
        /// Returns a requestID at once; the result comes back through
        /// OnSetProvisionedContextComplete with the same ID and an HRESULT status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void SetProvisionedContext(
        [In] MBN_CONTEXT provisionedContexts,
        [MarshalAs(UnmanagedType.LPWStr), In] string providerID,
        out uint requestID);
    }

    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCBBBAB6-201D-4BBB-AAEE-338E368AF6FA")]
    public interface IMbnConnectionManager
    {
        /// <summary>
        /// Looks up one connection by its ID string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        IMbnConnection GetConnection(
        [In, MarshalAs(UnmanagedType.LPWStr)] string ConnectionID);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType =
    VarEnum.VT_UNKNOWN)]
        IMbnConnection[] GetConnections();
    }

    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [Guid("DCBBBAB6-201E-4BBB-AAEE-338E368AF6FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionManagerEvents
    {
        /// <summary>
        /// Arrival and removal each pass the affected connection, so a handler can add it to or
        /// drop it from any list it keeps.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnConnectionArrival(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnection newConnection);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnConnectionRemoval(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnection oldConnection);
    }

    [ComImport]
    [Guid("DCBBBAB6-2011-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnConnectionProfileEvents
    {
        /// <summary>
        /// Passes the profile that changed, so its XML can be read from it again.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnProfileUpdate(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnectionProfile
    newProfile);
    }

    [TypeLibType(TypeLibTypeFlags.FNonExtensible |
    TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCBBBAB6-201F-4BBB-AAEE-338E368AF6FA")]
    [ComImport]
    public interface IMbnConnectionProfileManagerEvents
    {
        /// <summary>
        /// Arrival and removal pass the profile that was added or removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnConnectionProfileArrival(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnectionProfile
    newConnectionProfile);

        [MethodImpl(MethodImplOptions.InternalCall,
        MethodCodeType = MethodCodeType.Runtime)]
        void OnConnectionProfileRemoval(
        [MarshalAs(UnmanagedType.Interface), In] IMbnConnectionProfile
    oldConnectionProfile);
    }
}

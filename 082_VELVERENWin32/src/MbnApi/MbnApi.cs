/*
 * COM interop declarations for the Windows Mobile Broadband API: four creatable manager classes
 * whose methods the runtime forwards to native COM objects, plus the structs and enums passed
 * across that boundary. Each manager also exposes IConnectionPointContainer, so callers can find
 * the connection point for an event interface and subscribe a sink to it. Struct layouts and enum
 * integer values have to line up with the native definitions, because the marshaler maps them
 * field by field.
 */
namespace MbnApi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds one field of each listed constant type; FHidden keeps it out of type-library browsing,
    /// and Pack=4 caps field alignment at 4 bytes.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct MbnapiReferenceRemainingTypes
    {
        public MBN_PIN_CONSTANTS pinConstants;
        public MBN_SIGNAL_CONSTANTS signalConstants;
        public MBN_REGISTRATION_CONSTANTS registrationConstants;
        public MBN_PROVIDER_STATE providerState;
        public MBN_DATA_CLASS dataClass;
        public MBN_BAND_CLASS bandClass;
        public MBN_PROVIDER_CONSTANTS providerConstants;
        public MBN_INTERFACE_CAPS_CONSTANTS interfaceCapsConstants;
        public MBN_CTRL_CAPS ctrlCaps;
        public MBN_CONTEXT_CONSTANTS contextConstants;
        public MBN_SMS_CAPS smsCaps;
        public MBN_SMS_CONSTANTS smsConstants;
        public MBN_SMS_STATUS_FLAG smsStatusFlag;
        /// <summary>
        /// ComAliasName records the type-library alias for this field's type; it does not change
        /// how the value is marshaled.
        /// </summary>
        [ComAliasName("MbnApi.WWAEXT_SMS_CONSTANTS")]
        public WWAEXT_SMS_CONSTANTS wwaextSmsConstants;
    }

    /// <summary>
    /// new MbnConnectionManagerClass() activates the native object by the CLSID in the Guid
    /// attribute; ClassInterfaceType.None generates no class interface, so callers work through the
    /// implemented interfaces.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("BDFEE05C-4418-11DD-90ED-001C257CCFF1")]
    public class MbnConnectionManagerClass : IConnectionPointContainer, MbnConnectionManager, IMbnConnectionManager
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime leaves these extern bodies empty; the runtime
        /// routes each call to the matching method on the wrapped COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumConnectionPoints([MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);
        /// <summary>
        /// riid is the IID of the event interface wanted; the returned connection point is where a
        /// sink is advised to receive its callbacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FindConnectionPoint([In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);
        /// <summary>
        /// The native SAFEARRAY of IUnknown pointers comes back as a managed array, each element
        /// cast to IMbnConnection.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IMbnConnection[] GetConnections();
        /// <summary>
        /// ConnectionID is marshaled as a null-terminated UTF-16 pointer (LPWStr), not a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IMbnConnection GetConnection([In, MarshalAs(UnmanagedType.LPWStr)] string ConnectionID);
    }

    /// <summary>
    /// Same activation and forwarding pattern as MbnConnectionManagerClass, here handing out
    /// device-service contexts.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("2269DAA3-2A9F-4165-A501-CE00A6F7A75B")]
    public class MbnDeviceServicesManagerClass : IConnectionPointContainer, MbnDeviceServicesManager, IMbnDeviceServicesManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumConnectionPoints([MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FindConnectionPoint([In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);
        /// <summary>
        /// Unlike the ID parameters of the other managers, networkInterfaceID is marshaled as a
        /// BSTR, so the attribute has to agree with the native signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IMbnDeviceServicesContext GetDeviceServicesContext([MarshalAs(UnmanagedType.BStr), In] string networkInterfaceID);
    }

    [ComImport, Guid("BDFEE05B-4418-11DD-90ED-001C257CCFF1"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class MbnInterfaceManagerClass : IConnectionPointContainer, MbnInterfaceManager, IMbnInterfaceManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumConnectionPoints([MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FindConnectionPoint([In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN)]
        public virtual extern IMbnInterface[] GetInterfaces();
        [return: MarshalAs(UnmanagedType.Interface)][MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IMbnInterface GetInterface([In, MarshalAs(UnmanagedType.LPWStr)] string InterfaceID);
    }

    /// <summary>
    /// Profile lookups are scoped to the IMbnInterface passed in, and CreateConnectionProfile
    /// receives the whole profile as an XML string.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("BDFEE05A-4418-11DD-90ED-001C257CCFF1")]
    public class MbnConnectionProfileManagerClass : IConnectionPointContainer, MbnConnectionProfileManager, IMbnConnectionProfileManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumConnectionPoints([MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FindConnectionPoint([In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN)]
        public virtual extern IMbnConnectionProfile[] GetConnectionProfiles([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface mbnInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IMbnConnectionProfile GetConnectionProfile([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface mbnInterface, [MarshalAs(UnmanagedType.LPWStr), In] string ProfileName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CreateConnectionProfile([In, MarshalAs(UnmanagedType.LPWStr)] string xmlProfile);
    }

    /// <summary>
    /// Mirrors the COM CONNECTDATA record: pUnk is the sink marshaled as IUnknown, and dwCookie
    /// identifies that advise connection. Pack=8 lets the pointer field sit on an 8-byte boundary.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct tagCONNECTDATA
    {
        [MarshalAs(UnmanagedType.IUnknown)]
        public object pUnk;
        public uint dwCookie;
    }

    /// <summary>
    /// Selects stored SMS messages: flag picks the group and messageIndex names a single message; a
    /// zeroed filter has flag MBN_SMS_FLAG_ALL (0).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), Guid("406BFD60-BDDC-11DC-A8A8-001321F1405F")]
    public struct MBN_SMS_FILTER
    {
        public MBN_SMS_FLAG flag;
        public uint messageIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4), Guid("1F6E9CA3-BDE6-11DC-A8A8-001321F1405F")]
    public struct MBN_SMS_STATUS_INFO
    {
        /// <summary>
        /// Declared as uint rather than MBN_SMS_STATUS_FLAG, so comparisons need a cast, e.g.
        /// (uint)MBN_SMS_STATUS_FLAG.MBN_SMS_FLAG_NEW_MESSAGE is 2.
        /// </summary>
        public uint flag;
        public uint messageIndex;
    }

    /// <summary>
    /// Members take the implicit values 0, 1 and 2 by position; native code sees only the integer,
    /// so inserting or reordering members changes what is sent.
    /// </summary>
    [Guid("4B0FE227-3709-41E2-8A78-E98C0CD0CB09")]
    public enum MBN_SMS_FORMAT
    {
        MBN_SMS_FORMAT_NONE,
        MBN_SMS_FORMAT_PDU,
        MBN_SMS_FORMAT_TEXT
    }

    [Guid("8098009D-BDDC-11DC-A8A8-001321F1405F")]
    public enum MBN_SMS_STATUS_FLAG
    {
        MBN_SMS_FLAG_NONE,
        MBN_SMS_FLAG_MESSAGE_STORE_FULL,
        MBN_SMS_FLAG_NEW_MESSAGE
    }

    /// <summary>
    /// Implicit values 0 through 5, e.g. MBN_SMS_FLAG_INDEX is 1 and MBN_SMS_FLAG_DRAFT is 5.
    /// </summary>
    [Guid("0D42B514-BDDC-11DC-A8A8-001321F1405F")]
    public enum MBN_SMS_FLAG
    {
        MBN_SMS_FLAG_ALL,
        MBN_SMS_FLAG_INDEX,
        MBN_SMS_FLAG_NEW,
        MBN_SMS_FLAG_OLD,
        MBN_SMS_FLAG_SENT,
        MBN_SMS_FLAG_DRAFT
    }

    /// <summary>
    /// Two members share 0, so ToString on 0 may return either name, and a switch cannot list both
    /// as separate cases.
    /// </summary>
    [Guid("130C65D3-BDD3-11DC-A8A8-001321F1405F")]
    public enum WWAEXT_SMS_CONSTANTS
    {
        MBN_CDMA_SHORT_MSG_SIZE_UNKNOWN = 0,
        MBN_MESSAGE_INDEX_NONE = 0,
        /// <summary>
        /// Same values as MBN_SMS_CONSTANTS but a distinct type, so converting between the two
        /// needs an explicit cast.
        /// </summary>
        MBN_CDMA_SHORT_MSG_SIZE_MAX = 160
    }

    /// <summary>
    /// Bit values without [Flags]: combine with |, e.g. PDU_RECEIVE | PDU_SEND = 1 | 2 = 3, test
    /// with &amp;, and expect ToString on a combination to print the number rather than names.
    /// </summary>
    [Guid("E4096459-BDC8-11DC-A8A8-001321F1405F")]
    public enum MBN_SMS_CAPS
    {
        MBN_SMS_CAPS_NONE = 0,
        MBN_SMS_CAPS_PDU_RECEIVE = 1,
        MBN_SMS_CAPS_PDU_SEND = 2,
        MBN_SMS_CAPS_TEXT_RECEIVE = 4,
        MBN_SMS_CAPS_TEXT_SEND = 8
    }

    /// <summary>
    /// Implicit values 0 through 7; ENGLISH is 1 and HEBREW is 7.
    /// </summary>
    [Guid("29912B29-BDD4-11DC-A8A8-001321F1405F")]
    public enum MBN_SMS_CDMA_LANG
    {
        MBN_SMS_CDMA_LANG_NONE,
        MBN_SMS_CDMA_LANG_ENGLISH,
        MBN_SMS_CDMA_LANG_FRENCH,
        MBN_SMS_CDMA_LANG_SPANISH,
        MBN_SMS_CDMA_LANG_JAPANESE,
        MBN_SMS_CDMA_LANG_KOREAN,
        MBN_SMS_CDMA_LANG_CHINESE,
        MBN_SMS_CDMA_LANG_HEBREW
    }

    /// <summary>
    /// Carries no Guid attribute, unlike its neighbours; the values repeat WWAEXT_SMS_CONSTANTS,
    /// with the same shared-zero caveat.
    /// </summary>
    public enum MBN_SMS_CONSTANTS
    {
        MBN_CDMA_SHORT_MSG_SIZE_UNKNOWN = 0,
        MBN_MESSAGE_INDEX_NONE = 0,
        MBN_CDMA_SHORT_MSG_SIZE_MAX = 160
    }

    /// <summary>
    /// Implicit values 0 through 9, so OCTET is 0 and GSM_7BIT is 9; adding a member anywhere but
    /// the end shifts every later value.
    /// </summary>
    [Guid("7F8E74CB-BDD4-11DC-A8A8-001321F1405F")]
    public enum MBN_SMS_CDMA_ENCODING
    {
        MBN_SMS_CDMA_ENCODING_OCTET,
        MBN_SMS_CDMA_ENCODING_EPM,
        MBN_SMS_CDMA_ENCODING_7BIT_ASCII,
        MBN_SMS_CDMA_ENCODING_IA5,
        MBN_SMS_CDMA_ENCODING_UNICODE,
        MBN_SMS_CDMA_ENCODING_SHIFT_JIS,
        MBN_SMS_CDMA_ENCODING_KOREAN,
        MBN_SMS_CDMA_ENCODING_LATIN_HEBREW,
        MBN_SMS_CDMA_ENCODING_LATIN,
        MBN_SMS_CDMA_ENCODING_GSM_7BIT
    }

    /// <summary>
    /// Implicit values 0, 1 and 2; a zero-initialized field reads as MBN_VOICE_CALL_STATE_NONE.
    /// </summary>
    [Guid("6D8846E5-BDD1-11DC-A8A8-001321F1405F")]
    public enum MBN_VOICE_CALL_STATE
    {
        MBN_VOICE_CALL_STATE_NONE,
        MBN_VOICE_CALL_STATE_IN_PROGRESS,
        MBN_VOICE_CALL_STATE_HANGUP
    }

    /// <summary>
    /// Implicit values 0 through 3; NONE (0) and NO_VOICE (1) are distinct values.
    /// </summary>
    [Guid("DCBBBAB6-6012-4BBB-AAEE-338E368AF6FA")]
    public enum MBN_VOICE_CLASS
    {
        MBN_VOICE_CLASS_NONE,
        MBN_VOICE_CLASS_NO_VOICE,
        MBN_VOICE_CLASS_SEPARATE_VOICE_DATA,
        MBN_VOICE_CLASS_SIMULTANEOUS_VOICE_DATA
    }
}

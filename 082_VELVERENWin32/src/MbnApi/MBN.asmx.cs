/*
 * Declares the managed side of a mobile broadband COM API: enums whose numbers must match the
 * native constants, sequential structs whose field order and packing fix their marshaled layout,
 * and IUnknown-based interfaces whose member order fixes their vtable slots. Some enums are
 * single-bit flags that arrive ORed together in plain uint struct fields, while others are plain
 * sequential codes. Outgoing calls go through the operation interface, and results come back as
 * arguments to the event interfaces or as struct and property values. Every member is a
 * runtime-provided stub with no managed body, so there is no shared state and no call order
 * enforced here.
 */
using System;

namespace MbnApi
{
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("E24B42EF-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_AUTH_PROTOCOL
    {
        /// <summary>
        /// These are plain sequential codes, not bit flags, and MBN_CONTEXT.authType carries one of
        /// them. An unannotated enum marshals as its underlying int, so renumbering a member
        /// changes what the native side receives.
        /// </summary>
        MBN_AUTH_PROTOCOL_NONE = 0,
        MBN_AUTH_PROTOCOL_PAP = 1,
        MBN_AUTH_PROTOCOL_CHAP = 2,
        MBN_AUTH_PROTOCOL_MSCHAPV2 = 3
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("0E62803F-BDD0-11DC-A8A8-001321F1405F")]
    public enum MBN_CONTEXT_CONSTANTS
    {
        /// <summary>
        /// MBN_CONTEXT.contextID is a uint, so this -1 has to be converted unchecked to fit it. It
        /// then becomes 4294967295 (0xFFFFFFFF), and comparisons against a contextID must use that
        /// converted form.
        /// </summary>
        MBN_CONTEXT_ID_APPEND = -1,
        /// <summary>
        /// This enum is used as a set of named integers, not as a set of states. MBN_PASSWORD_LEN
        /// and MBN_USERNAME_LEN share the value 255, so ToString on a value of 255 may return
        /// either name. The string fields in MBN_CONTEXT are BStr and carry their own length, so
        /// nothing in this layout enforces these limits.
        /// </summary>
        MBN_ACCESSSTRING_LEN = 100,
        MBN_PASSWORD_LEN = 255,
        MBN_USERNAME_LEN = 255
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("EB4731EB-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_CONTEXT_TYPE
    {
        /// <summary>
        /// These are sequential codes stored in MBN_CONTEXT.contextType, which marshals as a 4-byte
        /// int.
        /// </summary>
        MBN_CONTEXT_TYPE_NONE = 0,
        MBN_CONTEXT_TYPE_INTERNET = 1,
        MBN_CONTEXT_TYPE_VPN = 2,
        MBN_CONTEXT_TYPE_VOICE = 3,
        MBN_CONTEXT_TYPE_VIDEO_SHARE = 4,
        MBN_CONTEXT_TYPE_CUSTOM = 5,
        MBN_CONTEXT_TYPE_PURCHASE = 6
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("2308C1F7-BDC8-11DC-A8A8-001321F1405F")]
    public enum MBN_CTRL_CAPS
    {
        /// <summary>
        /// Each member is a single bit, so several can be combined: REG_MANUAL | USSD gives 1 | 64
        /// = 65. The enum has no [Flags] attribute, so ToString on 65 prints "65" instead of the
        /// names. Test a bit with (caps &amp; (uint)MBN_CTRL_CAPS.MBN_CTRL_CAPS_USSD) != 0.
        /// HasFlag(MBN_CTRL_CAPS_NONE) is true for every value, because the mask is 0.
        /// </summary>
        MBN_CTRL_CAPS_NONE = 0,
        MBN_CTRL_CAPS_REG_MANUAL = 1,
        MBN_CTRL_CAPS_HW_RADIO_SWITCH = 2,
        MBN_CTRL_CAPS_CDMA_MOBILE_IP = 4,
        MBN_CTRL_CAPS_CDMA_SIMPLE_IP = 8,
        MBN_CTRL_CAPS_PROTECT_UNIQUEID = 16,
        MBN_CTRL_CAPS_MODEL_MULTI_CARRIER = 32,
        MBN_CTRL_CAPS_USSD = 64,
        MBN_CTRL_CAPS_MULTI_MODE = 128
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("59C235E7-BDC9-11DC-A8A8-001321F1405F")]
    public enum MBN_INTERFACE_CAPS_CONSTANTS
    {
        /// <summary>
        /// These are length constants grouped as an enum, and reading one needs a cast, for example
        /// (int)MBN_MODEL_LEN gives 32. The matching MBN_INTERFACE_CAPS fields are BStr strings, so
        /// this layout does not limit their size.
        /// </summary>
        MBN_DEVICEID_LEN = 18,
        MBN_FIRMWARE_LEN = 32,
        MBN_MANUFACTURER_LEN = 32,
        MBN_MODEL_LEN = 32
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("FC208FC1-BDE5-11DC-A8A8-001321F1405F")]
    public enum MBN_MSG_STATUS
    {
        /// <summary>
        /// These are sequential codes returned by the status getters of both SMS read-message
        /// interfaces.
        /// </summary>
        MBN_MSG_STATUS_NEW = 0,
        MBN_MSG_STATUS_OLD = 1,
        MBN_MSG_STATUS_DRAFT = 2,
        MBN_MSG_STATUS_SENT = 3
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("C75E76F5-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_PIN_CONSTANTS
    {
        /// <summary>
        /// Both names share -1, so ToString cannot tell them apart. MBN_PIN_INFO.attemptsRemaining
        /// is a uint, so the matching test is attemptsRemaining ==
        /// unchecked((uint)MBN_PIN_CONSTANTS.MBN_ATTEMPTS_REMAINING_UNKNOWN), which is 4294967295.
        /// </summary>
        MBN_ATTEMPTS_REMAINING_UNKNOWN = -1,
        MBN_PIN_LENGTH_UNKNOWN = -1
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("C2A93665-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_PIN_FORMAT
    {
        /// <summary>
        /// These are plain codes from 0 to 2, not flags.
        /// </summary>
        MBN_PIN_FORMAT_NONE = 0,
        MBN_PIN_FORMAT_NUMERIC = 1,
        MBN_PIN_FORMAT_ALPHANUMERIC = 2
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("934092FD-BDCB-11DC-A8A8-001321F1405F")]
    public enum MBN_PROVIDER_CONSTANTS
    {
        /// <summary>
        /// These are length constants in the same pattern as the other *_CONSTANTS enums, and they
        /// need a cast to int before use.
        /// </summary>
        MBN_PROVIDERID_LEN = 6,
        MBN_PROVIDERNAME_LEN = 20
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("6E1348BB-BDCB-11DC-A8A8-001321F1405F")]
    public enum MBN_PROVIDER_STATE
    {
        /// <summary>
        /// These are single bits, apart from NONE, so one provider can hold several at once.
        /// MBN_PROVIDER.providerState is a raw uint: for example, HOME | REGISTERED is stored as 1
        /// | 16 = 17, and a bit is tested with (providerState &amp; 16) != 0. Without [Flags],
        /// ToString on 17 returns "17".
        /// </summary>
        MBN_PROVIDER_STATE_NONE = 0,
        MBN_PROVIDER_STATE_HOME = 1,
        MBN_PROVIDER_STATE_FORBIDDEN = 2,
        MBN_PROVIDER_STATE_PREFERRED = 4,
        MBN_PROVIDER_STATE_VISIBLE = 8,
        MBN_PROVIDER_STATE_REGISTERED = 16,
        MBN_PROVIDER_STATE_PREFERRED_MULTICARRIER = 32
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("D5F1726B-BDCE-11DC-A8A8-001321F1405F")]
    public enum MBN_REGISTRATION_CONSTANTS
    {
        /// <summary>
        /// These are two unrelated constants that share an enum: the provider id value 0 and the
        /// roam text length 64.
        /// </summary>
        MBN_CDMA_DEFAULT_PROVIDER_ID = 0,
        MBN_ROAMTEXT_LEN = 64
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("42FAAC0B-BDCC-11DC-A8A8-001321F1405F")]
    public enum MBN_SIGNAL_CONSTANTS
	{
		/// <summary>
		/// The signal fields in MBN_PROVIDER2 are uint, so this -1 arrives as 4294967295 and has to
		/// be compared unchecked against that value, not against -1.
		/// </summary>
		MBN_RSSI_DEFAULT = -1, //FF         
		MBN_RSSI_DISABLE = 0, //00
		/// <summary>
		/// MBN_ERROR_RATE_UNKNOWN and MBN_RSSI_UNKNOWN both equal 99. Numeric comparisons work
		/// either way, but Enum.ToString or GetName on 99 may return either name.
		/// </summary>
		MBN_ERROR_RATE_UNKNOWN = 99, //99
		MBN_RSSI_UNKNOWN = 99
	}
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("E6A360B9-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_COMPRESSION
    {
        /// <summary>
        /// This is a two-value code stored in MBN_CONTEXT.compression, which marshals as a 4-byte
        /// int.
        /// </summary>
        MBN_COMPRESSION_NONE = 0,
        MBN_COMPRESSION_ENABLE = 1
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("F601E1EB-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_CONNECTION_MODE
    {
        /// <summary>
        /// This is a two-value code, 0 or 1, with no flag meaning.
        /// </summary>
        MBN_CONNECTION_MODE_PROFILE = 0,
        MBN_CONNECTION_MODE_TMP_PROFILE = 1
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("5DB6A98B-BDC5-11DC-A8A8-001321F1405F")]
    public enum MBN_BAND_CLASS
    {
        /// <summary>
        /// CUSTOM sets only the sign bit (int.MinValue). The standard classes occupy bits 0 to 17
        /// (values 1 to 131072), so CUSTOM never overlaps them. Viewed as uint, CUSTOM is
        /// 2147483648 (0x80000000). Casting this constant to uint in code needs unchecked(...),
        /// because a constant conversion that overflows is a compile error.
        /// </summary>
        MBN_BAND_CLASS_CUSTOM = -2147483648,
        MBN_BAND_CLASS_NONE = 0,
        MBN_BAND_CLASS_0 = 1,
        MBN_BAND_CLASS_I = 2,
        MBN_BAND_CLASS_II = 4,
        MBN_BAND_CLASS_III = 8,
        MBN_BAND_CLASS_IV = 16,
        MBN_BAND_CLASS_V = 32,
        MBN_BAND_CLASS_VI = 64,
        MBN_BAND_CLASS_VII = 128,
        MBN_BAND_CLASS_VIII = 256,
        MBN_BAND_CLASS_IX = 512,
        MBN_BAND_CLASS_X = 1024,
        MBN_BAND_CLASS_XI = 2048,
        MBN_BAND_CLASS_XII = 4096,
        MBN_BAND_CLASS_XIII = 8192,
        MBN_BAND_CLASS_XIV = 16384,
        MBN_BAND_CLASS_XV = 32768,
        MBN_BAND_CLASS_XVI = 65536,
        MBN_BAND_CLASS_XVII = 131072
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("83A34F4C-BDC4-11DC-A8A8-001321F1405F")]
    public enum MBN_DATA_CLASS
    {
        /// <summary>
        /// CUSTOM is again the sign bit alone. The other classes fall into two groups: values 1 to
        /// 128 fill the low byte (bits 0 to 7), and values 65536 to 4194304 fill bits 16 to 22,
        /// leaving bits 8 to 15 unused. A mask of 0xFF selects the first group and 0x7F0000 the
        /// second. For example, LTE | 5G_NSA = 32 | 64 = 96, which lies entirely in the low byte.
        /// </summary>
        MBN_DATA_CLASS_CUSTOM = -2147483648,
        MBN_DATA_CLASS_NONE = 0,
        MBN_DATA_CLASS_GPRS = 1,
        MBN_DATA_CLASS_EDGE = 2,
        MBN_DATA_CLASS_UMTS = 4,
        MBN_DATA_CLASS_HSDPA = 8,
        MBN_DATA_CLASS_HSUPA = 16,
        MBN_DATA_CLASS_LTE = 32,
	    /// <summary>
	    /// The 5G members continue the low-byte sequence at 64 and 128, the last two bits free
	    /// before the gap at bit 8.
	    /// </summary>
	    MBN_DATA_CLASS_5G_NSA = 64,
	    MBN_DATA_CLASS_5G_SA = 128,
        MBN_DATA_CLASS_1XRTT = 65536,
        MBN_DATA_CLASS_1XEVDO = 131072,
        MBN_DATA_CLASS_1XEVDO_REVA = 262144,
        MBN_DATA_CLASS_1XEVDV = 524288,
        MBN_DATA_CLASS_3XRTT = 1048576,
        MBN_DATA_CLASS_1XEVDO_REVB = 2097152,
        MBN_DATA_CLASS_UMB = 4194304
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-6002-4BBB-AAEE-338E368AF6FA")]
    public enum MBN_CELLULAR_CLASS
    {
        /// <summary>
        /// These are plain codes 0 to 2. MBN_PROVIDER2 and MBN_INTERFACE_CAPS store them as a
        /// 4-byte int.
        /// </summary>
        MBN_CELLULAR_CLASS_NONE = 0,
        MBN_CELLULAR_CLASS_GSM = 1,
        MBN_CELLULAR_CLASS_CDMA = 2
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("BD8A2871-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_PIN_MODE
    {
        /// <summary>
        /// The numbering starts at 1, so default(MBN_PIN_MODE), which is 0, matches no member. A
        /// zero-initialized field of this type therefore holds an unnamed value.
        /// </summary>
        MBN_PIN_MODE_ENABLED = 1,
        MBN_PIN_MODE_DISABLED = 2
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("D11BD29D-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_PIN_STATE
    {
        /// <summary>
        /// These are sequential codes held in MBN_PIN_INFO.pinState, which is marshaled as I4.
        /// </summary>
        MBN_PIN_STATE_NONE = 0, //0x00
        MBN_PIN_STATE_ENTER = 1, //0x01
        MBN_PIN_STATE_UNBLOCK = 2 //0x02
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-6005-4BBB-AAEE-338E368AF6FA")]
    public enum MBN_PIN_TYPE
    {
        /// <summary>
        /// These are sequential codes held in MBN_PIN_INFO.pinType. Values 0 to 10 are contiguous,
        /// so a range check of 0 through 10 covers every named member.
        /// </summary>
        MBN_PIN_TYPE_NONE = 0,
        MBN_PIN_TYPE_CUSTOM = 1,
        MBN_PIN_TYPE_PIN1 = 2,
        MBN_PIN_TYPE_PIN2 = 3,
        MBN_PIN_TYPE_DEVICE_SIM_PIN = 4,
        MBN_PIN_TYPE_DEVICE_FIRST_SIM_PIN = 5,
        MBN_PIN_TYPE_NETWORK_PIN = 6,
        MBN_PIN_TYPE_NETWORK_SUBSET_PIN = 7,
        MBN_PIN_TYPE_SVC_PROVIDER_PIN = 8,
        MBN_PIN_TYPE_CORPORATE_PIN = 9,
        MBN_PIN_TYPE_SUBSIDY_LOCK = 10
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("D7F73F35-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_REGISTER_MODE
    {
        /// <summary>
        /// These are plain codes 0 to 2, not flags.
        /// </summary>
        MBN_REGISTER_MODE_NONE = 0,
        MBN_REGISTER_MODE_AUTOMATIC = 1,
        MBN_REGISTER_MODE_MANUAL = 2
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-6009-4BBB-AAEE-338E368AF6FA")]
    public enum MBN_REGISTER_STATE
    {
        /// <summary>
        /// These are plain sequential codes 0 to 6. HOME, ROAMING and PARTNER are separate values,
        /// not combinable bits.
        /// </summary>
        MBN_REGISTER_STATE_NONE = 0,
        MBN_REGISTER_STATE_DEREGISTERED = 1,
        MBN_REGISTER_STATE_SEARCHING = 2,
        MBN_REGISTER_STATE_HOME = 3,
        MBN_REGISTER_STATE_ROAMING = 4,
        MBN_REGISTER_STATE_PARTNER = 5,
        MBN_REGISTER_STATE_DENIED = 6
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("532A3FE4-BDE6-11DC-A8A8-001321F1405F")]
    public enum MBN_RADIO
    {
        /// <summary>
        /// These are two codes, and 0 is the default value of the type.
        /// </summary>
        MBN_RADIO_OFF = 0,
        MBN_RADIO_ON = 1
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-6003-4BBB-AAEE-338E368AF6FA")]
    public enum MBN_READY_STATE
    {
        /// <summary>
        /// These are sequential codes from 0 to 8. OFF is 0, so a zero-initialized value reads as
        /// OFF.
        /// </summary>
        MBN_READY_STATE_OFF = 0,
        MBN_READY_STATE_INITIALIZED = 1,
        MBN_READY_STATE_SIM_NOT_INSERTED = 2,
        MBN_READY_STATE_BAD_SIM = 3,
        MBN_READY_STATE_FAILURE = 4,
        MBN_READY_STATE_NOT_ACTIVATED = 5,
        MBN_READY_STATE_DEVICE_LOCKED = 6,
        MBN_READY_STATE_DEVICE_BLOCKED = 7,
        MBN_READY_STATE_NO_ESIM_PROFILE = 8
    }
    /// <summary>
    /// MBN may be used to communicate with a modem through an abstract interface rather than a driver interface
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("EFB7C00D-BDCD-11DC-A8A8-001321F1405F")]
    public enum MBN_ACTIVATION_STATE
    {
        /// <summary>
        /// These are sequential codes 0 to 4, where NONE is the default value.
        /// </summary>
        MBN_ACTIVATION_STATE_NONE = 0,
        MBN_ACTIVATION_STATE_ACTIVATED = 1,
        MBN_ACTIVATION_STATE_ACTIVATING = 2,
        MBN_ACTIVATION_STATE_DEACTIVATED = 3,
        MBN_ACTIVATION_STATE_DEACTIVATING = 4
    }

    /// <summary>
    /// This enum has no explicit underlying type, so it is int, like the others.
    /// </summary>
    [global::System.Runtime.InteropServices.Guid("386077A0-275B-45B6-9B32-C343A6749E86")]
	public enum MBN_DEVICE_SERVICES_INTERFACE_STATE
    {
        /// <summary>
        /// REMOVAL has no initializer and takes the next value, 1. Inserting a member between the
        /// two would shift REMOVAL and break the match with native values.
        /// </summary>
        MBN_DEVICE_SERVICES_CAPABLE_INTERFACE_ARRIVAL = 0,
        MBN_DEVICE_SERVICES_CAPABLE_INTERFACE_REMOVAL
    }

    [global::System.Runtime.InteropServices.Guid("0D17D0A2-B2AA-4B34-8655-C2F7F9217473")]
	public enum MBN_DEVICE_SERVICE_SESSIONS_STATE
    {
        /// <summary>
        /// The only member is 0, so default(MBN_DEVICE_SERVICE_SESSIONS_STATE) equals it.
        /// </summary>
        MBN_DEVICE_SERVICE_SESSIONS_RESTORED = 0
    }

    /// <summary>
    /// With Pack = 4 and three 4-byte fields, the layout is the same on 32-bit and 64-bit: offsets
    /// 0, 4 and 8, for a total of 12 bytes. Reordering the fields changes which native value lands
    /// in which field.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-9006-4BBB-AAEE-338E368AF6FA")]
    public struct MBN_PIN_INFO
    {
        /// <summary>
        /// The enum field is marshaled explicitly as a 32-bit signed integer, which matches the
        /// enum's int underlying type.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I4)]
        public MBN_PIN_STATE pinState;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I4)]
        public MBN_PIN_TYPE pinType;

        /// <summary>
        /// This field is unsigned, while the unknown-attempts constant is -1, so that sentinel
        /// shows up here as 4294967295.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)]
        public uint attemptsRemaining;
    }

    /// <summary>
    /// A ComImport interface that derives from IUnknown is called through its vtable, in
    /// declaration order, after the three IUnknown slots. Its two methods take slots 3 and 4.
    /// Reordering them sends calls to the wrong native method.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | global::System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-201A-4BBB-AAEE-338E368AF6FA")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnVendorSpecificEvents
    {
        /// <summary>
        /// Both parameters are input only and the method returns void. The byte array is marshaled
        /// from a SAFEARRAY of unsigned bytes, so its length comes from the array itself, not from
        /// a separate count.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnEventNotification([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnVendorSpecificOperation vendorOperation, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] vendorSpecificData);
        /// <summary>
        /// This method receives the same operation and byte-array shape as the previous one, plus a
        /// uint requestID passed in.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnSetVendorSpecificComplete([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnVendorSpecificOperation vendorOperation, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] vendorSpecificData, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] uint requestID);
    }

    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | global::System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-2019-4BBB-AAEE-338E368AF6FA")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnVendorSpecificOperation
    {
        /// <summary>
        /// SetVendorSpecific returns its result only through the out requestID. A caller that wants
        /// to relate this request to the requestID later passed to OnSetVendorSpecificComplete must
        /// keep that value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SetVendorSpecific([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = global::System.Runtime.InteropServices.VarEnum.VT_UI1)] byte[] vendorSpecificData, [global::System.Runtime.InteropServices.Out()][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] out uint requestID);
    }

    /// <summary>
    /// For an IUnknown interface, the four getters fill vtable slots 3 to 6 in declaration order:
    /// index, status, PduData, Message. The DispId numbers do not decide those slots.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | global::System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-2013-4BBB-AAEE-338E368AF6FA")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnSmsReadMsgPdu
    {
        [global::System.Runtime.InteropServices.DispId(2056)]
        uint index
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }

        [global::System.Runtime.InteropServices.DispId(2057)]
        MBN_MSG_STATUS status
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// The getter returns a BStr that is marshaled to a managed string.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(2307)]
        string PduData
        {
            [return:global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// Each read of Message is a separate native call that builds a new managed array from the
        /// SAFEARRAY. Inside a loop, read it once into a local.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(2311)]
        byte[] Message
        {
            [return:global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
    }
    /// <summary>
    /// This interface reuses the DispIds 2056, 2057 and 2311 from IMbnSmsReadMsgPdu, but it has its
    /// own IID, so an object must be cast to the specific interface it supports. Its vtable order
    /// is index, status, Address, Timestamp, EncodingID, LanguageID, SizeInCharacters, Message.
    /// Message comes last even though its DispId is lower than 4097.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | global::System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-2014-4BBB-AAEE-338E368AF6FA")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnSmsReadMsgTextCdma
    {
        [global::System.Runtime.InteropServices.DispId(2056)]
        uint index
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }

        [global::System.Runtime.InteropServices.DispId(2057)]
        MBN_MSG_STATUS status
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
        [global::System.Runtime.InteropServices.DispId(2309)]
        string Address
        {
            [return:global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
        [global::System.Runtime.InteropServices.DispId(2310)]
        string Timestamp
        {
            [return:global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// This getter returns an enum with no MarshalAs attribute, so it is read as that enum's
        /// underlying integer.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(2312)]
        MBN_SMS_CDMA_ENCODING EncodingID
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
        [global::System.Runtime.InteropServices.DispId(2313)]
        MBN_SMS_CDMA_LANG LanguageID
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// This value is a uint from its own getter, separate from the Message byte array and its
        /// Length.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(4097)]
        uint SizeInCharacters
        {
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// This is the last vtable slot of the interface. Moving it to match its DispId order would
        /// shift every call after SizeInCharacters.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(2311)]
        byte[] Message
        {
            [return:global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = global::System.Runtime.InteropServices.VarEnum.VT_UI1)]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
    }
    /// <summary>
    /// The six callback methods fill vtable slots 3 to 8 in declaration order. Several of them
    /// report an HRESULT marshaled as int, plus a uint requestID.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | global::System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-2016-4BBB-AAEE-338E368AF6FA")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnSmsEvents
    {
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnSmsConfigurationChange([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnSms sms);
        /// <summary>
        /// Because status is marshaled as UnmanagedType.Error, it is a raw HRESULT: 0 or a positive
        /// value means success, and a negative value means failure because the high bit is set.
        /// Marshal.ThrowExceptionForHR(status) throws only for failure values.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnSetSmsConfigurationComplete([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnSms sms, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] uint requestID, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Error)] int status);
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnSmsSendComplete([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnSms sms, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] uint requestID, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Error)] int status);
        /// <summary>
        /// Each element of readMsgs is a COM object marshaled from VT_UNKNOWN. Casting an element
        /// to IMbnSmsReadMsgPdu or IMbnSmsReadMsgTextCdma performs a QueryInterface and throws
        /// InvalidCastException if the object does not support that interface. Using "as" returns
        /// null instead. The enum passed as SmsFormat comes in alongside the messages.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnSmsReadComplete([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnSms sms, [global::System.Runtime.InteropServices.In] MBN_SMS_FORMAT SmsFormat, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = global::System.Runtime.InteropServices.VarEnum.VT_UNKNOWN)] object[] readMsgs, [global::System.Runtime.InteropServices.In] bool moreMsgs, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] uint requestID, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Error)] int status);
        /// <summary>
        /// This callback has no requestID or status parameter, so it cannot be matched to a pending
        /// request. Its readMsgs array is cast the same way as in OnSmsReadComplete.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnSmsNewClass0Message([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnSms sms, [global::System.Runtime.InteropServices.In] MBN_SMS_FORMAT SmsFormat, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = global::System.Runtime.InteropServices.VarEnum.VT_UNKNOWN)] object[] readMsgs);
        /// <summary>
        /// This has the same shape as OnSmsSendComplete: the sms object, a requestID and an HRESULT
        /// status.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnSmsDeleteComplete([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnSms sms, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] uint requestID, [global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Error)] int status);
        /// <summary>
        /// This callback receives only the sms object, with no request id or status.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void OnSmsStatusChange([global::System.Runtime.InteropServices.In][global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] IMbnSms sms);
    }

    /// <summary>
    /// The three getters take vtable slots 3 to 5 in order: SubscriberID, SimIccID,
    /// TelephoneNumbers.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | global::System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
    [global::System.Runtime.InteropServices.Guid("459ECC43-BCF5-11DC-A8A8-001321F1405F")]
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMbnSubscriberInformation
    {
        [global::System.Runtime.InteropServices.DispId(1294)]
        string SubscriberID
        {
            [return:global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }

        [global::System.Runtime.InteropServices.DispId(1295)]
        string SimIccID
        {
            [return:global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// The getter returns a SAFEARRAY of BSTRs, which is marshaled to a string array whose
        /// length comes from the native array.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1537)]
        string[] TelephoneNumbers
        {
            [return:global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType = global::System.Runtime.InteropServices.VarEnum.VT_BSTR)]
            [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = global::System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }
    }
    /// <summary>
    /// With Pack = 8, the layout on 64-bit is providerID at 0, providerState at 8 (followed by 4
    /// bytes of padding), providerName at 16 and dataClass at 24, for 32 bytes in all. On 32-bit
    /// the offsets are 0, 4, 8 and 12, for 16 bytes. Both uint fields carry raw bits: providerState
    /// uses values such as 17 (HOME | REGISTERED), and dataClass may include the sign bit
    /// 2147483648.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    [global::System.Runtime.InteropServices.Guid("DCBBBAB6-9005-4BBB-AAEE-338E368AF6FA")]
    public struct MBN_PROVIDER
    {
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string providerID;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)]
        public uint providerState;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string providerName;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)]
        public uint dataClass;
    }
    /// <summary>
    /// The embedded MBN_PROVIDER is stored inline at offset 0, not as a pointer. On 64-bit,
    /// cellularClass follows at 32, signalStrength at 36 and signalError at 40, with the total
    /// padded to 48. On 32-bit these offsets are 16, 20 and 24, for a size of 28.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    [global::System.Runtime.InteropServices.Guid("9AA005AE-540B-46F1-9244-8826D188F821")]
    public struct MBN_PROVIDER2
    {
        public MBN_PROVIDER provider;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I4)]
        public MBN_CELLULAR_CLASS cellularClass;

        /// <summary>
        /// This is a raw uint, so the signal sentinels appear as 99 or, for -1, as 4294967295.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)]
        public uint signalStrength;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)]
        public uint signalError;
    }

    /// <summary>
    /// On 64-bit, the BStr pointer fills offsets 0 to 7, the two shorts sit at 8 and 10, and the
    /// size is padded to 16. The flags are declared as 16-bit signed values rather than bool, so
    /// their exact native values reach managed code unchanged.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    [global::System.Runtime.InteropServices.Guid("60436154-3466-48A4-82E2-9A461527A8C5")]
    public struct MBN_DEVICE_SERVICE
    {
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string DeviceServiceID;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I2)]
        public short dataWriteSupported;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I2)]
        public short dataReadSupported;
    }

    /// <summary>
    /// Enum fields without MarshalAs marshal as 4-byte ints. On 64-bit the offsets are contextID 0,
    /// contextType 4, the three BStr fields at 8, 16 and 24, compression 32 and authType 36, for 40
    /// bytes. On 32-bit every field is 4 bytes, for a total of 28.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    [global::System.Runtime.InteropServices.Guid("FE1F7B6F-BDCD-11DC-A8A8-001321F1405F")]
    public struct MBN_CONTEXT
    {
        /// <summary>
        /// This field is unsigned, so the append sentinel, -1, must be stored here as
        /// unchecked((uint)-1), which is 4294967295.
        /// </summary>
        public uint contextID;

        public MBN_CONTEXT_TYPE contextType;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string accessString;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string userName;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string password;

        public MBN_COMPRESSION compression;

        public MBN_AUTH_PROTOCOL authType;
    }

    /// <summary>
    /// The class and capability fields here are raw uints rather than enum types, so every test
    /// needs a cast. For example, (caps.dataClass &amp; (uint)MBN_DATA_CLASS.MBN_DATA_CLASS_LTE) !=
    /// 0 tests for the bit with value 32.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 8)]
    [global::System.Runtime.InteropServices.Guid("CD1A4B17-BDC9-11DC-A8A8-001321F1405F")]
    public struct MBN_INTERFACE_CAPS
    {
        public MBN_CELLULAR_CLASS cellularClass;

        public MBN_VOICE_CLASS voiceClass;

        /// <summary>
        /// Testing dataClass for the CUSTOM bit needs
        /// unchecked((uint)MBN_DATA_CLASS.MBN_DATA_CLASS_CUSTOM), which is 2147483648. A plain cast
        /// of that constant does not compile.
        /// </summary>
        public uint dataClass;

        /// <summary>
        /// This string field sits apart from the numeric dataClass and is marshaled as a BStr.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string customDataClass;

        /// <summary>
        /// Like dataClass, this field stores MBN_BAND_CLASS-style bits as a uint, so the CUSTOM bit
        /// reads as 2147483648 here.
        /// </summary>
        public uint gsmBandClass;

        public uint cdmaBandClass;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string customBandClass;

        public uint smsCaps;

        /// <summary>
        /// This is a raw uint, so it can hold an ORed set of MBN_CTRL_CAPS bits such as 65. Test
        /// each bit with a mask rather than with equality.
        /// </summary>
        public uint controlCaps;

        /// <summary>
        /// These four strings are BStr pointers, not fixed buffers, so MBN_INTERFACE_CAPS_CONSTANTS
        /// does not bound their lengths in this layout.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string deviceID;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string manufacturer;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string model;

        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string firmwareInfo;
    }
}

/*
 * Declares the enums, the union-style value struct and the COM interfaces used to set a job's
 * priority and per-job properties through IBackgroundCopyJob5. A caller picks a
 * BITS_JOB_PROPERTY_ID, fills the matching field of BITS_JOB_PROPERTY_VALUE and passes both to
 * SetProperty. The enum numbers cross to native code unchanged, so they must not be renumbered,
 * including the skipped 6 and 8.
 */
#pragma warning disable 1591

namespace BITSReference5_0 {
    
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using BITSReference1_5;

    
    [TypeIdentifier("D548BC1B-6C12-432E-B176-A96E10681A31", "BITSReference5_0.BG_AUTH_TARGET")]
    public enum BG_AUTH_TARGET : int
    {
        
        BG_AUTH_TARGET_SERVER = 1,
        
        BG_AUTH_TARGET_PROXY = 2,
    }
    
    [TypeIdentifier("D548BC1B-6C12-432E-B176-A96E10681A31", "BITSReference5_0.BG_JOB_PRIORITY")]
    public enum BG_JOB_PRIORITY : int
    {
        
        BG_JOB_PRIORITY_FOREGROUND = 0,
        
        BG_JOB_PRIORITY_HIGH = 1,
        
        BG_JOB_PRIORITY_NORMAL = 2,
        
        BG_JOB_PRIORITY_LOW = 3,
    }
    [TypeIdentifier("D548BC1B-6C12-432E-B176-A96E10681A31", "BITSReference5_0.BITS_JOB_PROPERTY_ID")]
    public enum BITS_JOB_PROPERTY_ID : int
    {
        
        BITS_JOB_PROPERTY_ID_COST_FLAGS = 1,
        
        BITS_JOB_PROPERTY_NOTIFICATION_CLSID = 2,
        
        BITS_JOB_PROPERTY_DYNAMIC_CONTENT = 3,
        
        BITS_JOB_PROPERTY_HIGH_PERFORMANCE = 4,
        
        BITS_JOB_PROPERTY_MAX_DOWNLOAD_SIZE = 5,
        
        BITS_JOB_PROPERTY_USE_STORED_CREDENTIALS = 7,
        
        BITS_JOB_PROPERTY_MINIMUM_NOTIFICATION_INTERVAL_MS = 9,
        
        BITS_JOB_PROPERTY_ON_DEMAND_MODE = 10,
    }
    
    /// <summary>
    /// All four fields share offset 0, so the struct holds one value at a time, and Size keeps it
    /// at 16 bytes. Writing Dword or Enable sets only the low 4 bytes: on a fresh struct, Dword = 5
    /// reads back as Uint64 = 5. After Uint64 = 0x100000000, setting Dword = 5 leaves Uint64 at
    /// 0x100000005.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size=16, Pack=8)]
    [TypeIdentifier("D548BC1B-6C12-432E-B176-A96E10681A31", "BITSReference5_0.BITS_JOB_PROPERTY_VALUE")]
    public struct BITS_JOB_PROPERTY_VALUE
    {
        
        [FieldOffset(0)]
        public uint Dword;
        
        [FieldOffset(0)]
        public int Enable;
        
        [FieldOffset(0)]
        public ulong Uint64;
        
        [FieldOffset(0)]
        public BG_AUTH_TARGET Target;
    }

#pragma warning restore 1591

    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("83E81B93-0873-474D-8A8C-F2018B1A939C")]
    [TypeIdentifier()]
    public interface IBackgroundCopyFile2 : BITSReference1_5.IBackgroundCopyFile
    {
        
        void _VtblGap1_4();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetRemoteName([MarshalAs(UnmanagedType.LPWStr)] string Val);
    }
    
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("659CDEAE-489E-11D9-A9CD-000D56965251")]
    [TypeIdentifier()]
    public interface IBackgroundCopyJob4 : BITSReference1_5.IBackgroundCopyJob
    {
    }

    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("E847030C-BBBA-4657-AF6D-484AA42BF1FE")]
    [TypeIdentifier()]
    public interface IBackgroundCopyJob5 : IBackgroundCopyJob4
    {
        
        /// <summary>
        /// Eighteen reserved slots put SetPriority 19th, the slot SetPriority has in
        /// BITSReference1_5.IBackgroundCopyJob. The parameter is qualified so that the 5_0 enum is
        /// used despite the BITSReference1_5 import.
        /// </summary>
        void _VtblGap1_18();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetPriority([In()] BITSReference5_0.BG_JOB_PRIORITY Val);
        
        /// <summary>
        /// Slots 20 to 50 are reserved, so SetProperty sits 51st.
        /// </summary>
        void _VtblGap2_31();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetProperty([In()] BITSReference5_0.BITS_JOB_PROPERTY_ID PropertyId, [In()] BITSReference5_0.BITS_JOB_PROPERTY_VALUE PropertyValue);
    }
}

/*
 * Declares managed views of COM interfaces for creating or reopening background copy jobs, adding
 * and enumerating their files, controlling and tuning them, and reading their progress. A job
 * comes from IBackgroundCopyManager.CreateJob or GetJob. AddFile, the setters and Resume, Suspend,
 * Cancel or Complete act on that job, and GetState, GetProgress and EnumFiles read it back. Calls
 * bind by vtable slot, so declaration order decides which native method runs.
 */
#pragma warning disable 1591

namespace BITSReference1_5
{

    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


    /// <summary>
    /// The interface is IUnknown-based, so its slots count from after the three IUnknown methods.
    /// TypeIdentifier lets definitions with the same Guid be treated as one type.
    /// </summary>
    [ComImport()]
    [Guid("37668D37-507E-4160-9316-26306D150B12")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier()]
    public interface IBackgroundCopyJob
    {

        /// <summary>
        /// A _VtblGap method reserves as many slots as its trailing number, here one, so that later
        /// methods match the native layout. Removing or moving a gap shifts every later call onto
        /// another native method.
        /// </summary>
        void _VtblGap1_1();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AddFile([In()][MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [In()][MarshalAs(UnmanagedType.LPWStr)] string LocalName);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void EnumFiles([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles pEnum);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Suspend();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Resume();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Cancel();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Complete();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetId(out GUID pVal);

        void _VtblGap2_1();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetProgress(out _BG_JOB_PROGRESS pVal);

        void _VtblGap3_1();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetState(out BG_JOB_STATE pVal);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);

        void _VtblGap4_1();

        void _VtblGap5_1();

        void _VtblGap6_1();

        void _VtblGap7_1();

        void _VtblGap8_1();

        /// <summary>
        /// One gap, seven methods, one gap, GetProgress, one gap, GetState, GetError and five gaps
        /// make 18 slots, so SetPriority is 19th, the same slot as
        /// BITSReference5_0.IBackgroundCopyJob5.SetPriority.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetPriority([In()] BG_JOB_PRIORITY Val);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetPriority(out BG_JOB_PRIORITY pVal);

        void _VtblGap9_1();

        void _VtblGap10_1();

        void _VtblGap11_1();

        void _VtblGap12_1();

        /// <summary>
        /// Seconds is an unsigned 32-bit value, so the delay cannot be negative and tops out at
        /// 4294967295.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetMinimumRetryDelay([In()] uint Seconds);

        void _VtblGap13_1();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetNoProgressTimeout([In()] uint Seconds);

        void _VtblGap14_1();

        void _VtblGap15_1();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetProxySettings([In()] BG_JOB_PROXY_USAGE ProxyUsage, [In()][MarshalAs(UnmanagedType.LPWStr)] string ProxyList, [In()][MarshalAs(UnmanagedType.LPWStr)] string ProxyBypassList);
    }

    [ComImport()]
    [Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier()]
    public interface IBackgroundCopyManager
    {

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void CreateJob([In()][MarshalAs(UnmanagedType.LPWStr)] string DisplayName, [In()] BG_JOB_TYPE Type, out GUID pJobId, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetJob([In()] ref GUID jobID, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);
    }

    [ComImport()]
    [Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier()]
    public interface IEnumBackgroundCopyFiles
    {

        /// <summary>
        /// rgelt receives a single interface, so only a celt of 1 fits it. pceltFetched is passed
        /// in and out and reports how many files were returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Next([In()] uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile rgelt, [In()][Out()] ref uint pceltFetched);

        /// <summary>
        /// With three single-slot gaps, GetCount is the fifth slot after the IUnknown methods.
        /// </summary>
        void _VtblGap1_1();

        void _VtblGap2_1();

        void _VtblGap3_1();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetCount(out uint puCount);
    }

#pragma warning disable CS0169
#pragma warning disable CS1591
#pragma warning disable CS0169
#pragma warning disable CS0649
#pragma warning disable CS1591

    /// <summary>
    /// The layout is sequential with 8-byte packing: the two 8-byte counters sit at offsets 0 and 8
    /// and the two 4-byte counters at 16 and 20, 24 bytes in all, which is what GetProgress fills.
    /// The TypeIdentifier scope and name strings define the type equivalence, so changing either
    /// breaks the match.
    /// </summary>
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

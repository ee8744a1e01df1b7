/*
 * Declares COM interface views for reading and renaming a job file's remote and local names and,
 * through IBackgroundCopyFile4, its peer download figures. Each interface extends the one before
 * it, and each method is reached by its vtable slot, so declaration order is what binds calls.
 */
#pragma warning disable 1591

namespace BITSReference4_0 {
    
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using BITSReference1_5;

    
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("83E81B93-0873-474D-8A8C-F2018B1A939C")]
    [TypeIdentifier()]
    public interface IBackgroundCopyFile2 : BITSReference1_5.IBackgroundCopyFile
    {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetRemoteName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetLocalName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
        
        /// <summary>
        /// Two reserved slots put SetRemoteName fifth. BITSReference5_0.IBackgroundCopyFile2 has
        /// the same Guid and reaches that same position with four gaps.
        /// </summary>
        void _VtblGap1_2();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetRemoteName([MarshalAs(UnmanagedType.LPWStr)] string Val);
    }
    
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("659CDEAA-489E-11D9-A9CD-000D56965251")]
    [TypeIdentifier()]
    public interface IBackgroundCopyFile3 : IBackgroundCopyFile2
    {
    }

    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("EF7E0655-7888-4960-B0E5-730846E03492")]
    [TypeIdentifier()]
    public interface IBackgroundCopyFile4 : IBackgroundCopyFile3
    {
        
        /// <summary>
        /// Eight reserved slots place IsDownloadedFromPeer ninth and GetPeerDownloadStats tenth.
        /// pVal comes back as an int rather than a bool, so callers test it against zero.
        /// </summary>
        void _VtblGap1_8();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void IsDownloadedFromPeer(out int pVal);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetPeerDownloadStats(out ulong pFromOrigin, out ulong pFromPeers);
    }
}

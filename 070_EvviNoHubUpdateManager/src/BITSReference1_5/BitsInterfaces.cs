/*
 * Declares the managed view of the BITS COM API that the downloader calls: status enums, a 16-byte
 * GUID struct, and interfaces for jobs, errors, file enumeration, files and the manager. The
 * manager creates or reopens jobs by GUID, a job hands out its error and a file enumerator, and
 * the enumerator yields file objects. Each interface is IUnknown-based, so its methods bind to
 * native vtable slots purely by declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace BITSReference1_5
{
    // BITS Enums
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_ERROR_CONTEXT")]
    public enum BG_ERROR_CONTEXT
    {
        /// <summary>
        /// These values cross COM as plain integers, so each must equal the native constant;
        /// renumbering breaks every context the downloader logs.
        /// </summary>
        BG_ERROR_CONTEXT_NONE = 0,
        BG_ERROR_CONTEXT_UNKNOWN = 1,
        BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
        BG_ERROR_CONTEXT_QUEUE_MANAGER_NOTIFICATION = 3,
        BG_ERROR_CONTEXT_LOCAL_FILE = 4,
        BG_ERROR_CONTEXT_REMOTE_FILE = 5,
        BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6,
        BG_ERROR_CONTEXT_REMOTE_APPLICATION = 7,
        BG_ERROR_CONTEXT_SERVER_CERTIFICATE_CALLBACK = 8
    }

    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_PRIORITY")]
    public enum BG_JOB_PRIORITY
    {
        /// <summary>
        /// Runs from FOREGROUND at 0 to LOW at 3; the downloader only ever sets FOREGROUND.
        /// </summary>
        BG_JOB_PRIORITY_FOREGROUND = 0,
        BG_JOB_PRIORITY_HIGH = 1,
        BG_JOB_PRIORITY_NORMAL = 2,
        BG_JOB_PRIORITY_LOW = 3
    }

    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_STATE")]
    public enum BG_JOB_STATE
    {
        /// <summary>
        /// The downloader completes TRANSFERRED jobs, treats ERROR and CANCELLED as failure while
        /// polling, and keeps polling through TRANSIENT_ERROR and the remaining states.
        /// </summary>
        BG_JOB_STATE_QUEUED = 0,
        BG_JOB_STATE_CONNECTING = 1,
        BG_JOB_STATE_TRANSFERRING = 2,
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSIENT_ERROR = 5,
        BG_JOB_STATE_TRANSFERRED = 6,
        BG_JOB_STATE_ACKNOWLEDGED = 7,
        BG_JOB_STATE_CANCELLED = 8
    }

    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_TYPE")]
    public enum BG_JOB_TYPE
    {
        BG_JOB_TYPE_DOWNLOAD = 0,
        BG_JOB_TYPE_UPLOAD = 1,
        BG_JOB_TYPE_UPLOAD_REPLY = 2
    }

    /// <summary>
    /// Pack = 4 with a uint, two ushorts and an inline eight-byte array gives the 4 + 2 + 2 + 8 =
    /// 16 byte native GUID layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.GUID")]
    public struct GUID
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        /// <summary>
        /// ByValArray with SizeConst 8 copies Data4 inline rather than as a pointer; the
        /// downloader's converter always builds it with exactly eight bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
    }

    // BITS COM Interfaces
    // Unused vtable slots are declared as one placeholder method per slot.
    [ComImport]
    [Guid("37668D37-507E-4160-9316-26306D150B12")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IBackgroundCopyJob
    {
        /// <summary>
        /// Removing or reordering any placeholder shifts every later method onto the wrong native
        /// function.
        /// </summary>
        void _VtblGap1_1();

        void AddFile([In, MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [In, MarshalAs(UnmanagedType.LPWStr)] string LocalName);

        void EnumFiles([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles pEnum);

        void Gap2Slot2();

        void Resume();

        void Cancel();

        void Complete();

        void Gap3Slot1();

        void Gap3Slot2();

        /// <summary>
        /// The downloader reads only BytesTransferred and BytesTotal from the returned progress
        /// struct.
        /// </summary>
        void GetProgress(out _BG_JOB_PROGRESS pVal);

        void _VtblGap4_1();

        void GetState(out BG_JOB_STATE pVal);

        void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);

        void Gap5Slot1();

        void Gap5Slot2();

        void Gap5Slot3();

        void Gap5Slot4();

        void Gap5Slot5();

        void SetPriority([In] BG_JOB_PRIORITY Val);

        void Gap6Slot1();

        void Gap6Slot2();

        void Gap6Slot3();

        void Gap6Slot4();

        void Gap6Slot5();

        void Gap6Slot6();

        void Gap6Slot7();

        void SetNoProgressTimeout([In] uint Seconds);
    }

    [ComImport]
    [Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IBackgroundCopyError
    {
        void GetError(out BG_ERROR_CONTEXT pContext, [MarshalAs(UnmanagedType.Error)] out int pCode);

        void _VtblGap1_1();

        void GetErrorDescription([In] uint LanguageId, [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);
    }

    [ComImport]
    [Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IEnumBackgroundCopyFiles
    {
        /// <summary>
        /// rgelt is a single out interface, so this declaration fits calls with celt = 1, which is
        /// how the downloader uses it; pceltFetched tells whether a file came back.
        /// </summary>
        void Next([In] uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile rgelt, out uint pceltFetched);
    }

    [ComImport]
    [Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IBackgroundCopyFile
    {
        void GetRemoteName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void GetLocalName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
    }

    [ComImport]
    [Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IBackgroundCopyManager
    {
        /// <summary>
        /// The returned GUID is converted to System.Guid and stored, so GetJob can reopen the same
        /// job on a later run.
        /// </summary>
        void CreateJob([In, MarshalAs(UnmanagedType.LPWStr)] string DisplayName, [In] BG_JOB_TYPE Type, out GUID pJobId, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);

        void GetJob([In] ref GUID jobID, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);
    }
}

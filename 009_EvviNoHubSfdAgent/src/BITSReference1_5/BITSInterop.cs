/*
 * Declares the managed view of the Windows Background Intelligent Transfer Service (BITS) 1.5 COM
 * types that the program uses: enums whose numbers must match the native constants, a GUID struct
 * with native layout, and two COM interfaces for reading a failed transfer's error and its file
 * names. Each type carries TypeIdentifier, so the CLR treats it as equivalent to a same-named type
 * with the same scope GUID in another assembly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BITSReference1_5
{
    /// <summary>
    /// Values cross to and from BITS as plain integers, so each number must stay equal to its
    /// native constant; renumbering silently changes meaning.
    /// </summary>
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_ERROR_CONTEXT")]
    public enum BG_ERROR_CONTEXT
    {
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
        BG_JOB_PRIORITY_FOREGROUND = 0,
        BG_JOB_PRIORITY_HIGH = 1,
        BG_JOB_PRIORITY_NORMAL = 2,
        BG_JOB_PRIORITY_LOW = 3
    }
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_PROXY_USAGE")]
    public enum BG_JOB_PROXY_USAGE
    {
        BG_JOB_PROXY_USAGE_PRECONFIG = 0,
        BG_JOB_PROXY_USAGE_NO_PROXY = 1,
        BG_JOB_PROXY_USAGE_OVERRIDE = 2,
        BG_JOB_PROXY_USAGE_AUTODETECT = 3
    }
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_STATE")]
    public enum BG_JOB_STATE
    {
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
    /// Sequential layout with 4-byte packing gives the native 16-byte GUID shape of 4 + 2 + 2 + 8
    /// bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.GUID")]
    public struct GUID
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;

        /// <summary>
        /// ByValArray with SizeConst 8 marshals Data4 inline as exactly 8 bytes rather than as a
        /// pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
    }
    /// <summary>
    /// For an IUnknown-based ComImport interface, declaration order sets the vtable slots after
    /// IUnknown's three, so members here must not be reordered or have others inserted between
    /// them.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81")]
    [TypeIdentifier]
    public interface IBackgroundCopyError
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetError(out BG_ERROR_CONTEXT pContext, [MarshalAs(UnmanagedType.Error)] out int pCode);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFile([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile pVal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetErrorDescription([In] uint LanguageId, [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);
    }
    [ComImport]
    [Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IBackgroundCopyFile
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetRemoteName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLocalName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
    }
}

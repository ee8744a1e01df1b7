/*
 * Declares a COM interface with an IUnknown-based layout, through which native code delivers an
 * activation: an app id, the invoked argument string, and an array of key/value input pairs.
 */
using System;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities.NotificationHelpers
{
    [Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface INotificationActivationCallback
    {
        /// <summary>
        /// The marshaller sizes the data array from count (zero-based parameter index 3), so count
        /// must equal the number of entries passed.
        /// </summary>
        void Activate([MarshalAs(UnmanagedType.LPWStr)] string appUserModelId, [MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
                        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NOTIFICATION_USER_INPUT_DATA[] data, uint count);
    }

    [Serializable]
    public struct NOTIFICATION_USER_INPUT_DATA
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Key;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }
}

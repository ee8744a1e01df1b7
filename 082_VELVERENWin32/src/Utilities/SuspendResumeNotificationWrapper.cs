/*
 * Subscribes to Windows suspend and resume notifications through Powrprof when the object is
 * constructed, and unsubscribes once, on Dispose or finalisation. The native callback reaches
 * DeviceNotifyCallback, which passes the context, event type and setting to the handlers attached
 * to SuspendResumeNotificationUpdated and returns their result. Because registration happens in
 * the constructor, a notification that arrives before any handler is attached is only logged and
 * answered with 0.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities
{
    public class SuspendResumeNotificationWrapper : ISuspendResumeNotificationWrapper, IDisposable
    {
        /// <summary>
        /// Windows power-broadcast event codes that arrive as the callback's type argument; 0x12 is
        /// 18.
        /// </summary>
        public const int PBT_APMRESUMEAUTOMATIC = 0x12;
        public const int PBT_APMSUSPEND = 0x4;
        public const int PBT_APMRESUMESUSPEND = 0x0007;
        /// <summary>
        /// Tells the API that the recipient is a DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS structure
        /// holding a callback, not a window handle.
        /// </summary>
        private const int DEVICE_NOTIFY_CALLBACK = 2;

        public delegate int DeviceNotifyCallbackRoutine(IntPtr context, int type, IntPtr setting);

        [DllImport("Powrprof.dll", SetLastError = true)]
        private static extern uint PowerRegisterSuspendResumeNotification(
            uint flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient, ref HPOWERNOTIFY registrationHandle);

        [DllImport("Powrprof.dll", SetLastError = true)]
        private static extern uint PowerUnregisterSuspendResumeNotification(
            HPOWERNOTIFY registrationHandle);

        /// <summary>
        /// Held in a field for the object's lifetime so the delegate marshalled to native code
        /// stays reachable; if it were collected, the native registration would call into a freed
        /// thunk.
        /// </summary>
        private readonly DeviceNotifyCallbackRoutine callBack;
        private readonly ILogger<SuspendResumeNotificationWrapper> logger;
        private bool disposedValue;
        /// <summary>
        /// Written by the native registration call and read back when unregistering.
        /// </summary>
        private HPOWERNOTIFY registrationHandle;

        public SuspendResumeNotificationWrapper(ILogger<SuspendResumeNotificationWrapper> logger)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            callBack = new DeviceNotifyCallbackRoutine(DeviceNotifyCallback);
            var result = RegisterCallback(callBack);
            // A nonzero result means registration failed; the error is logged and thrown, so
            // construction fails.
            if (result != 0)
            {
                logger.LogCritical("Error registering for power notifications: {GetLastWin32Error}", Marshal.GetLastWin32Error());
                throw new Win32ApiException("Error registering for power notifications: " + Marshal.GetLastWin32Error());
            }
        }

        ~SuspendResumeNotificationWrapper()
        {
            Dispose(disposing: false);
        }


        public event DeviceNotifyCallbackRoutine SuspendResumeNotificationUpdated;

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public uint RegisterCallback(DeviceNotifyCallbackRoutine callBack)
        {
            try
            {
                registrationHandle = new HPOWERNOTIFY();
                var dnsp = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS { Callback = callBack, Context = IntPtr.Zero }; // Our callback will of the form int fn(void*,EVENT_TYPE,EVENT_SETTING)

                var recipient = Marshal.AllocHGlobal(Marshal.SizeOf(dnsp));
                Marshal.StructureToPtr(dnsp, recipient, false);
                Marshal.FreeHGlobal(recipient);

                // registrationHandle is passed by ref so the native call writes the handle into
                // the field that Dispose later uses.
                var result = PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref dnsp, ref registrationHandle);
                return result;

            }
            catch (Exception e)
            {
                logger.LogCritical(e, "Unable to register the callback.");
                throw;
            }
        }

        /// <summary>
        /// Unregisters whether called from Dispose or from the finaliser, because the only resource
        /// is the native registration; disposedValue makes sure the unregister call happens once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                var result = PowerUnregisterSuspendResumeNotification(registrationHandle);
                disposedValue = true;
            }
        }

        private int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
        {
            if (SuspendResumeNotificationUpdated != null)
            {
                // Invoke runs every attached handler in turn, and a multicast delegate returns the
                // value of the last one.
                return SuspendResumeNotificationUpdated.Invoke(context, type, setting);
            }
            else
            {
                logger.LogDebug("There wasn't a delegate wired to the event.");
                return 0;
            }
        }

        /// <summary>
        /// Sequential layout keeps the callback pointer and then the context in the order the
        /// native structure expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            public DeviceNotifyCallbackRoutine Callback;
            public IntPtr Context;
        }

        // *** A typesafe struct to represents the handle *** 
        // You must follow this paradigm as IntPtr can be 32-bit or 64-bit and thus may overflow.
        [DebuggerDisplay("{" + nameof(Value) + "}")]
        internal struct HPOWERNOTIFY : IEquatable<HPOWERNOTIFY>
        {
            /// <summary>
            /// A default instance holds IntPtr.Zero. The explicit conversion in and implicit
            /// conversion out let the handle pass wherever an IntPtr is expected, and equality
            /// compares the pointer values.
            /// </summary>
            internal readonly IntPtr Value;
            internal HPOWERNOTIFY(IntPtr value) { Value = value; }
            public static explicit operator HPOWERNOTIFY(IntPtr value) => new HPOWERNOTIFY(value);
            public static implicit operator IntPtr(HPOWERNOTIFY value) => value.Value;
            public bool Equals(HPOWERNOTIFY other) => Value == other.Value;
            public override bool Equals(object obj) => obj is HPOWERNOTIFY && Equals((HPOWERNOTIFY)obj);
            public override int GetHashCode() => Value.GetHashCode();
        }
    }
}

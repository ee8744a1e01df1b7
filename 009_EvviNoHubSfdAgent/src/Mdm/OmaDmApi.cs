/*
 * Binds four functions of omadmapi.dll at run time and exposes them as static wrappers that return
 * the native int result. Each Is*Available method gets the library through GetLibraryHandle and
 * looks up its function with Libraries.IsApiAvailable and a fixed numeric identifier. It turns the
 * address into a delegate and caches it in a static field, so later calls skip the lookup. Each
 * wrapper runs its availability check first and returns 1 without calling native code when the
 * function cannot be bound. The session handle produced by OmaDmInitiateSessionEx is the handle
 * that OmaDmGetInitiationInfo and OmaDmCloseSession take.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Mdm
{
    public static class OmaDmApi
    {
        /// <summary>
        /// Delegate shapes for the native functions; each returns an int status that the wrappers
        /// pass through unchanged.
        /// </summary>
        private delegate int OmaDmCloseSessionHandler(IntPtr pSession);

        private delegate int OmaDmFreeInitiationInfoHandler(IntPtr info);

        private delegate int OmaDmGetInitiationInfoHandler(IntPtr pSession, ref OmaDmInitiationInfo info);

        /// <summary>
        /// The account id is marshaled as a UTF-16 string pointer; the unnamed uint arguments
        /// receive fixed values from OmaDmInitiateSessionEx, and cchSessionBufLen is passed as 0.
        /// </summary>
        private delegate int OmaDmInitiateSessionExHandler(
            [MarshalAs(UnmanagedType.LPWStr)] string lpAccountId,
            uint unknown1,
            uint unknown2,
            ref OmaDmAlertInfo pAlertData,
            uint unknown4,
            ref IntPtr session,
            uint cchSessionBufLen);

        /// <summary>
        /// Cached delegates stay null until the matching Is*Available method binds them; no code
        /// here resets them afterwards.
        /// </summary>
        private static OmaDmInitiateSessionExHandler omaDmInitiateSessionExHandler;
        private static OmaDmGetInitiationInfoHandler omaDmGetInitiationInfoHandler;
        private static OmaDmFreeInitiationInfoHandler omaDmFreeInitiationInfoHandler;
        private static OmaDmCloseSessionHandler omaDmCloseSessionHandler;

        /// <summary>
        /// One library handle shared by all four lookups, filled through ref by
        /// Libraries.IsAvailable inside GetLibraryHandle.
        /// </summary>
        private static SafeLibraryHandle omaDmApiLibHandle;

        /// <summary>
        /// Returns 1 with session left as IntPtr.Zero when the function cannot be bound; otherwise
        /// it returns the native result along with the session value written back through ref.
        /// </summary>
        public static int OmaDmInitiateSessionEx(string accountId, OmaDmAlertInfo alertInfo, out IntPtr session)
        {
            session = IntPtr.Zero;
            // Size is filled from the marshaled size before the availability check, so it is set
            // on every path.
            alertInfo.Size = (uint)Marshal.SizeOf(alertInfo);
            if (!IsOmaDmInitiateSessionExAvailable()) return 1;

            // The ?? 1 fallback returns the same failure code as the availability check if the
            // handler is somehow null.
            return omaDmInitiateSessionExHandler?.Invoke(
                       accountId, 
                       1u, 
                       2u, 
                       ref alertInfo, 
                       1u, 
                       ref session, 
                       0u) ?? 1;
        }

        public static int OmaDmGetInitiationInfo(IntPtr session, out OmaDmInitiationInfo initiationInfo)
        {
            // The out value is reset and sized even when the function is unavailable, so the
            // caller gets a default value with Size set.
            initiationInfo = new OmaDmInitiationInfo();
            initiationInfo.Size = (uint)Marshal.SizeOf(initiationInfo);
            if (!OmaDmApi.IsOmaDmGetInitiationInfoAvailable()) return 1;

            return omaDmGetInitiationInfoHandler?.Invoke(session, ref initiationInfo) ?? 1;
        }

        /// <summary>
        /// Takes the pointer to release, not the session; returns 1 when the free function cannot
        /// be bound.
        /// </summary>
        public static int OmaDmFreeInitiationInfo(IntPtr initiationInfo)
        {
            if (!OmaDmApi.IsOmaDmFreeInitiationInfoAvailable()) return 1;
            return omaDmFreeInitiationInfoHandler?.Invoke(initiationInfo) ?? 1;
        }

        public static int OmaDmCloseSession(IntPtr session)
        {
            if (!OmaDmApi.IsOmaDmCloseSessionAvailable()) return 1;
            return omaDmCloseSessionHandler?.Invoke(session) ?? 1;
        }

        /// <summary>
        /// Returns true at once when the delegate is already cached. On failure the field stays
        /// null, so every later call repeats the lookup and logs again.
        /// </summary>
        public static bool IsOmaDmInitiateSessionExAvailable()
        {
            if (omaDmInitiateSessionExHandler != null)
            {
                return true;
            }

            try
            {
                if (GetLibraryHandle(out var libraryHandle))
                {
                    if (Libraries.IsApiAvailable(libraryHandle, (ushort)34, out var address))
                    {
                        omaDmInitiateSessionExHandler = Marshal.GetDelegateForFunctionPointer<OmaDmInitiateSessionExHandler>(address);

                        if (omaDmInitiateSessionExHandler != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }

            // Reached on every failure path, including after a caught exception, and reports
            // whatever the last Win32 error code is at that moment.
            Logger.TraceSource.Error($"OmaDmInitiateSessionEx EntryPoint not resolved.  {Marshal.GetLastWin32Error()}");

            return false;
        }

        /// <summary>
        /// Same lazy binding as IsOmaDmInitiateSessionExAvailable, with its own identifier and its
        /// own cache field.
        /// </summary>
        public static bool IsOmaDmGetInitiationInfoAvailable()
        {
            if (omaDmGetInitiationInfoHandler != null)
            {
                return true;
            }

            try
            {
                if (GetLibraryHandle(out var libraryHandle))
                {
                    if (Libraries.IsApiAvailable(libraryHandle, (ushort)38, out var address))
                    {
                        omaDmGetInitiationInfoHandler = Marshal.GetDelegateForFunctionPointer<OmaDmGetInitiationInfoHandler>(address);

                        if (omaDmGetInitiationInfoHandler != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }

            Logger.TraceSource.Error($"OmaDmGetInitiationInfo EntryPoint not resolved.  {Marshal.GetLastWin32Error()}");

            return false;
        }

        public static bool IsOmaDmFreeInitiationInfoAvailable()
        {
            if (omaDmFreeInitiationInfoHandler != null)
            {
                return true;
            }

            try
            {
                if (GetLibraryHandle(out var libraryHandle))
                {
                    if (Libraries.IsApiAvailable(libraryHandle, (ushort)39, out var address))
                    {
                        omaDmFreeInitiationInfoHandler = Marshal.GetDelegateForFunctionPointer<OmaDmFreeInitiationInfoHandler>(address);

                        if (omaDmFreeInitiationInfoHandler != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }

            Logger.TraceSource.Error($"OmaDmFreeInitiationInfo EntryPoint not resolved.  {Marshal.GetLastWin32Error()}");

            return false;
        }

        public static bool IsOmaDmCloseSessionAvailable()
        {
            if (omaDmCloseSessionHandler != null)
            {
                return true;
            }

            try
            {
                if (GetLibraryHandle(out var libraryHandle))
                {
                    if (Libraries.IsApiAvailable(libraryHandle, (ushort)40, out var address))
                    {
                        omaDmCloseSessionHandler = Marshal.GetDelegateForFunctionPointer<OmaDmCloseSessionHandler>(address);

                        if (omaDmCloseSessionHandler != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }

            Logger.TraceSource.Error($"OmaDmCloseSession EntryPoint not resolved. {Marshal.GetLastWin32Error()}");

            return false;
        }

        /// <summary>
        /// Loads the library only while no handle object is stored; once one is stored, even an
        /// invalid one, it is reused and not loaded again. Returns true only for a stored handle
        /// that is valid, and always hands out the stored value, which may be null.
        /// </summary>
        private static bool GetLibraryHandle(out SafeLibraryHandle libraryHandle)
        {
            if (omaDmApiLibHandle is null)
            {
                // On failure the field may remain null, so the next call tries to load the library
                // again.
                if (!Libraries.IsAvailable("omadmapi.dll", ref omaDmApiLibHandle))
                {
                    Logger.TraceSource.Error($"LoadLibrary OmaDmApi failed.");
                }
            }

            libraryHandle = omaDmApiLibHandle;

            return omaDmApiLibHandle != null && (!omaDmApiLibHandle.IsInvalid);
        }
    }
}

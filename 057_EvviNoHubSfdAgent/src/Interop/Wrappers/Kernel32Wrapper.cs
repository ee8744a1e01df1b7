/*
 * Implements IKernel32 by forwarding to the static Kernel32 interop class, with
 * SafeIsWow64Process2 adding fallbacks. That method first asks IsWow64Process2 for the process and
 * native machine types. When that export is missing, it derives both values from IsWow64Process
 * and the OS bitness. A false result or other exception sets both values to Unknown, logs it and
 * returns false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32.SafeHandles;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Interop.Wrappers
{
    [ExcludeFromCodeCoverage]
    public class Kernel32Wrapper : IKernel32
    {
        /// <inheritdoc cref="Kernel32.CreateSymbolicLink(string, string, SymbolicLinkFlags)"/>
        public bool CreateSymbolicLink(string symlinkFileName, string targetFileName, SymbolicLinkFlags flags) => Kernel32.CreateSymbolicLink(symlinkFileName, targetFileName, flags);

        /// <inheritdoc cref="IKernel32.GetCurrentProcess"/>
        public IntPtr GetCurrentProcess() => Kernel32.GetCurrentProcess();

        /// <inheritdoc cref="IKernel32.SafeIsWow64Process2"/>
        public bool SafeIsWow64Process2(IntPtr process, out MachineTypes processMachine, out MachineTypes nativeMachine)
        {
            try
            {
                if (Kernel32.IsWow64Process2(process, out var proc, out var native))
                {
                    processMachine = (MachineTypes)proc;
                    nativeMachine = (MachineTypes)native;
                    return true;
                }
                else
                {
                    processMachine = MachineTypes.Unknown;
                    nativeMachine = MachineTypes.Unknown;
                    Logger.TraceSource.Warning("IsWow64Process2 call executed but returned false. Machine types set to Unknown.");
                    return false;
                }
            }
            catch (System.EntryPointNotFoundException ex)
            {
                // EntryPointNotFoundException means IsWow64Process2 is not exported by the loaded
                // library, as on systems older than that API, so the older IsWow64Process is tried
                // instead.
                Logger.TraceSource.Warning($"IsWow64Process2 API is not available: {ex.Message}. Fall back to IsWow64Process.");
                if (Kernel32.IsWow64Process(process, out var isWow64))
                {
                    // This path can only produce AMD64 or I386. Example: a 32-bit process on
                    // 64-bit Windows has isWow64 true, so native is AMD64 and the next line sets
                    // the process to I386.
                    nativeMachine = (MachineTypes)(isWow64 || Environment.Is64BitOperatingSystem ? 34404 /* IMAGE_FILE_MACHINE_AMD64 */ : 332 /* IMAGE_FILE_MACHINE_I386*/);
                    // A process that is not under WOW64 runs as the native machine, so a 64-bit
                    // process on 64-bit Windows reports AMD64 for both values.
                    processMachine = isWow64 ? (MachineTypes)332 /* IMAGE_FILE_MACHINE_I386*/ : nativeMachine;

                    return true;
                }
                else
                {
                    processMachine = MachineTypes.Unknown;
                    nativeMachine = MachineTypes.Unknown;
                    Logger.TraceSource.Error("IsWow64Process fall back failed. Machine types set to Unknown.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // This catches exceptions from the IsWow64Process2 attempt other than a missing
                // entry point. An exception thrown inside the fallback block above is not caught
                // by this sibling clause.
                processMachine = MachineTypes.Unknown;
                nativeMachine = MachineTypes.Unknown;
                Logger.TraceSource.Error($"Unexpected error calling SafeIsWow64Process2: {ex.Message}. Machine types set to Unknown.");

                return false;
            }
        }
    }
}

/*
 * Reads a named value from a registry key and converts it to T through TryCast, logging each
 * failure and returning false with value left at default.
 */
using Microsoft.Win32;
using System;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Common
{
    public static class RegistryKeyExtensions
    {
        public static bool GetValue<T>(this RegistryKey key, string name, out T value)
        {
            value = default;

            if (key == null)
            {
                Logger.TraceSource.Error("null key.  " + name);
                return false;
            }

            try
            {
                object regValue = key.GetValue(name);
                if (regValue == null)
                {
                    Logger.TraceSource.Information("GetValue( " + name + " ) - no value found.");
                    return false;
                }

                // RegistryKey.GetValue returns a DWORD as int, so GetValue<int> takes the
                // same-type path while GetValue<uint> relies on the signed-to-unsigned
                // reinterpretation in CastTo.
                if (!regValue.TryCast(out value))
                {
                    Logger.TraceSource.Error($"cast to type {typeof(T).Name} failed. {name}: {regValue}");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception for '{name}' - {ex}");
                return false;
            }
        }
    }
}

using System;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.Flags
{
    /// <summary>
    /// Keeps named flags as registry values (HKLM\SOFTWARE\LanvaRen\Flags), each holding the time it was set.
    /// </summary>
    public class FlagHelper : IFlagHelper
    {
        private const string FlagsKey = @"SOFTWARE\LanvaRen\Flags";

        public bool ClearFlag(string name)
        {
            using var key = Registry.LocalMachine.OpenSubKey(FlagsKey, true);
            if (key?.GetValue(name) == null)
            {
                return false;
            }

            key.DeleteValue(name, false);
            return true;
        }

        public bool GetFlag(string name, out DateTimeOffset createdTime)
        {
            createdTime = default;
            using var key = Registry.LocalMachine.OpenSubKey(FlagsKey);
            var value = key?.GetValue(name)?.ToString();
            if (value == null)
            {
                return false;
            }

            DateTimeOffset.TryParse(value, out createdTime);
            return true;
        }

        public bool HasFlag(string name) => GetFlag(name, out _);

        public bool SetFlag(string name, bool updateTime = true)
        {
            using var key = Registry.LocalMachine.CreateSubKey(FlagsKey);
            if (key == null)
            {
                return false;
            }

            if (updateTime || key.GetValue(name) == null)
            {
                key.SetValue(name, DateTimeOffset.UtcNow.ToString("o"));
            }

            return true;
        }
    }
}

using System;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    /// <summary>
    /// Defines a flag-like object that represents a singular boolean value.
    /// </summary>
    public interface ISfdFlags
    {
        /// <summary>
        /// Flags are presence-based: a flag is set when its name exists, whatever its stored value.
        /// </summary>
        bool HasFlag(string name);

        /// <summary>
        /// Also returns the time stored with the flag, which CheckFlag compares against its
        /// timeout.
        /// </summary>
        bool GetFlag(string name, out DateTime createdTime);

        /// <summary>
        /// With updateTime true the stored time is refreshed on an already set flag.
        /// </summary>
        bool SetFlag(string name, bool updateTime = false);

        bool ClearFlag(string name);

        /// <summary>
        /// A timeout of -1 means no expiry; with deleteOnTimeout, an expired flag is removed when
        /// checked.
        /// </summary>
        bool CheckFlag(string name, int timeoutSeconds = -1, bool deleteOnTimeout = true);
    }
}

using System;

namespace EvviNo.Hub.SfdAgent.Downloader
{
    /// <summary>
    /// Extensions methods for DownloadSourceTypes enum.
    /// </summary>
    public static class DownloadSourceTypesExtensions
    {
        /// <summary>
        /// Gets the string representing the DownloadSourceTypes enum value.
        /// </summary>
        /// <param name="type">The enum instance.</param>
        /// <returns>The string representation of the enum value.</returns>
        public static string GetName(this DownloadSourceTypes type)
        {
            if (type == DownloadSourceTypes.None)
            {
                return string.Empty;
            }

            return Enum.GetName(typeof(DownloadSourceTypes), type);
        }

        /// <summary>
        /// Returns a value indicating whether this enum instance is equal to a specified string.
        /// </summary>
        /// <param name="type">The enum instance.</param>
        /// <param name="value">The string value to compare to.</param>
        /// <returns>True if the string value representation of the enum instance is equal to specified string value</returns>
        public static bool NameEquals(this DownloadSourceTypes type, string value)
        {
            string enumValueStr = Enum.GetName(typeof(DownloadSourceTypes), type);
            return string.Equals(enumValueStr, value, StringComparison.OrdinalIgnoreCase);
        }
    }
}

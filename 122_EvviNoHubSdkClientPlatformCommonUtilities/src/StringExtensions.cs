namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static partial class StringExtensions
    {
        /// <summary>
        /// True for a null or empty string.
        /// </summary>
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        /// <summary>
        /// True for null or no bytes.
        /// </summary>
        public static bool IsNullOrEmpty(this byte[] value) => value == null || value.Length == 0;
    }
}

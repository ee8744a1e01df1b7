namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Windows error codes, as the HResult of the exceptions that carry them.
    /// </summary>
    public static class Win32Errors
    {
        /// <summary>
        /// The object asked for does not exist, e.g. an application data container opened as existing
        /// (HRESULT of the Win32 "element not found" error, 1168).
        /// </summary>
        public const int ERROR_OBJECT_NOT_FOUND = unchecked((int)0x80070490);
    }
}

using System;

namespace VELVEREN.Win32.Utilities
{
    public class Win32ApiException : Exception
    {
        public Win32ApiException(string message)
            : base(message)
        {
        }
    }
}

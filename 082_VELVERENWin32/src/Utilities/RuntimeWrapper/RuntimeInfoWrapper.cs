using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities.RuntimeWrapper
{
    /// <summary>
    /// Wrapper class which wraps RuntimeInformation for unit testing.
    /// </summary>
    public class RuntimeInfoWrapper : IRuntimeInfoWrapper
    {
        /// <summary>
        /// Gets current process architecture.
        /// </summary>
        public Architecture ProcessArchitecture => RuntimeInformation.ProcessArchitecture;
    }
}

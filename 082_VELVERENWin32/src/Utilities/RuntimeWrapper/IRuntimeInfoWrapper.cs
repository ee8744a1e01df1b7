/*
 * Exposes the running process's CPU architecture through an interface.
 */
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities.RuntimeWrapper
{
    public interface IRuntimeInfoWrapper
    {
        /// <inheritdoc cref="RuntimeInformation.ProcessArchitecture"/>
        Architecture ProcessArchitecture { get; }
    }
}

using System.Diagnostics;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// A wrapper interface for the .NET <see cref="Process"/> functions
    /// </summary>
    internal interface IProcessWrapper
    {
        /// <summary>
        /// Starts a new process with the given <see cref="ProcessStartInfo"/>
        /// </summary>
        /// <param name="process">The parameters needed to start the process</param>
        /// <returns>An object containing the results of the process</returns>
        Process StartProcess(ProcessStartInfo process);
    }
}

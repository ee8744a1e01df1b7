using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Starts and stops enrollment through IEnrollmentLibraryWrapper. Start returns that library's
    /// error code, where zero means success.
    /// </summary>
    internal interface IEnrollment
    {
        /// <summary>
        /// Creates the configuration and calls <see cref="IEnrollmentLibraryWrapper"/> <see cref="IEnrollmentLibraryWrapper.Start(string)"/>
        /// </summary>
        /// <param name="moduleArgs">A wide variety of module arguments</param>
        /// <param name="bearerToken">password needed by enrollment library to start
        ///     the enrollment process</param>
        /// <param name="amtUuid">The Amt device's uuid, which will be placed in the enrollment config.</param>
        /// <returns>Base zero error code</returns>
        int Start(IModuleArgs moduleArgs, string bearerToken, string amtUuid);

        /// <summary>
        /// Stops the enrollment process
        /// <see cref="IEnrollmentLibraryWrapper"/>.<see cref="IEnrollmentLibraryWrapper.Stop"/>
        /// </summary>
        void Stop();
    }
}

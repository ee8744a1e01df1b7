namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    /// <summary>
    /// Defines the BITS copy manager interface.
    /// </summary>
    public interface IBitsManager
    {
        /// <summary>
        /// Creates a BITS download job for the given display name.
        /// </summary>
        /// <param name="displayName">Shortened display name of the application to download.</param>
        /// <param name="bitsJob">Returns the created BITS job on success or <c>null</c> otherwise.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool CreateJob(string displayName, out IBitsJob bitsJob);

        /// <summary>
        /// Gets an existing bits job by id.
        /// </summary>
        /// <param name="bitsJobId">Id of the bits job to get.</param>
        /// <param name="bitsJob">Returns the BITS job or <c>null</c> if no such job exists.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool GetJob(string bitsJobId, out IBitsJob bitsJob);
    }
}

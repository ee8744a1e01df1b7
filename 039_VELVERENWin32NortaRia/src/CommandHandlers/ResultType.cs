namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Result types of a provision job; State is the job status stored with the job and sent in the policy list sample, File the status of a files-and-actions entry.
    /// </summary>
    public static class ResultType
    {
        public enum State
        {
            Started = 1,
            Executed = 2,
            Successful = 3,
            Failed = 4,
            Deferred = 5,
            CondNotPresent = 6
        }

        public enum File
        {
            UnInstalled = 1,
            InstalledFailed = 2
        }
    }
}

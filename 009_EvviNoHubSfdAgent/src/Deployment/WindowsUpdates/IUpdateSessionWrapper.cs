namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    public interface IUpdateSessionWrapper
    {
        /// <summary>
        /// Wrapper to execute Update Search application
        /// </summary>
        object Search();
    }
}

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    public interface IDismQueryWrapper
    {
        /// <summary>
        /// Wrapper to execute DISM query
        /// </summary>
        (int, string) ExecuteDismQuery();
    }
}

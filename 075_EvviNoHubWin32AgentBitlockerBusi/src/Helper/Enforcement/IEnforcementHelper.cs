namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.Enforcement
{
    /// <summary>
    /// Contract for handling real-time bitlocker enforcement
    /// </summary>
    public interface IEnforcementHelper
    {
        /// <summary>
        /// Adds or removes the triggers for real-time enforcement
        /// </summary>
        /// <param name="realTimeEnforcement"> true to add the triggers; false to remove them </param>
        void HandleEnforcement(bool realTimeEnforcement);
    }
}

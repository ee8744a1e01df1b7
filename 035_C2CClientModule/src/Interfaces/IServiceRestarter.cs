namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// This Interface is used to start the CSME service with the help of the ServiceWrapper API
    /// </summary>
    internal interface IServiceRestarter
    {
        /// <summary>
        /// Calls the ServiceWrapper API to start CSME
        /// </summary>
        void RestartService();
    }
}

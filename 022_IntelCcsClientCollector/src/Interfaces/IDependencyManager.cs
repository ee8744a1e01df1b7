namespace Intel.Ccs.ClientCollector.Interfaces
{
    /// <summary>
    /// Responsible for validating any dependency required by the collector
    /// </summary>
    internal interface IDependencyManager
    {
        /// <summary>
        /// Is Cpp Redistributable needed by collector installed
        /// </summary>
        bool IsCppDependencyInstalled();
    }
}

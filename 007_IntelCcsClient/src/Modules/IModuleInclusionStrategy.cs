using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Modules
{
    /// <summary>
    /// An interface for a module inclusion strategy.
    /// </summary>
    internal interface IModuleInclusionStrategy
    {
        /// <summary>
        /// Gets a value indicating whether the procedure should include the module with the specified information.
        /// </summary>
        /// <param name="moduleInfo">The module information.</param>
        /// <returns>A flag indicating whether the module with the specified information should be included.</returns>
        bool ShouldInclude(IModuleInfo moduleInfo);
    }
}

using System.Collections.Generic;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Info;

namespace Intel.Ccs.Client.Modules
{
    /// <summary>
    /// An interface for module validation.
    /// </summary>
    internal interface IModuleResolver
    {
        /// <summary>
        /// Gets the modules info.
        /// </summary>
        /// <value>The modules info.</value>
        List<InfoModule> ModulesInfo { get; }

        /// <summary>
        /// Validates the modules with the specified criteria.
        /// </summary>
        /// <param name="service">The WS service.</param>
        /// <param name="moduleInclusionStrategy">The module inclusion strategy.</param>
        /// <param name="dependencyHolder">The client library dependencies.</param>
        /// <returns>A task which is finished when modules are validated.</returns>
        IEnumerable<IModule> GetModules(IService service, IModuleInclusionStrategy moduleInclusionStrategy, DependencyHolder dependencyHolder);
    }
}

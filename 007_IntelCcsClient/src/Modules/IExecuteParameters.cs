using System;

namespace Intel.Ccs.Client.Modules
{
    /// <summary>
    /// Defines execute parameters for modules.
    /// </summary>
    public interface IExecuteParameters
    {
        /// <summary>
        /// Gets the module properties.
        /// </summary>
        /// <param name="moduleId">The module ID.</param>
        /// <returns>The module properties or null if not found.</returns>
        ModuleExecutionProperties GetProperties(Guid moduleId);

        /// <summary>
        /// gets the module properties.
        /// </summary>
        /// <param name="moduleName">The name of the module.</param>
        /// <returns>The module properties or null if not found.</returns>
        ModuleExecutionProperties GetProperties(string moduleName);

        /// <summary>
        /// Determines whether a module with the specified id exists.
        /// </summary>
        /// <param name="moduleId">The module ID.</param>
        /// <returns>
        ///   <c>true</c> if contains the module with the specified id; otherwise, <c>false</c>.
        /// </returns>
        bool ContainsKey(Guid moduleId);

        /// <summary>
        /// Determines whether a module with the specified name exists.
        /// </summary>
        /// <param name="moduleName">The name of the module.</param>
        /// <returns>
        ///   <c>true</c> if contains the module with the specified name; otherwise, <c>false</c>.
        /// </returns>
        bool ContainsKey(string moduleName);

        /// <summary>
        /// Tries to get the value associated with the specified module ID.
        /// </summary>
        /// <param name="moduleId">The module id.</param>
        /// <param name="properties">The module properties.</param>
        /// <returns>
        /// <c>true</c> if module was found; otherwise, <c>false</c>
        /// </returns>
        bool TryGetValue(Guid moduleId, out ModuleExecutionProperties properties);

        /// <summary>
        /// Tries to get the value associated with the specified module name.
        /// </summary>
        /// <param name="moduleName">The name of the module.</param>
        /// <param name="properties">The module properties.</param>
        /// <returns>
        /// <c>true</c> if module was found; otherwise, <c>false</c>
        /// </returns>
        bool TryGetValue(string moduleName, out ModuleExecutionProperties properties);
    }
}

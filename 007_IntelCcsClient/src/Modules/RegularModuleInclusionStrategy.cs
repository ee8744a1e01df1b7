/*
 * Inclusion strategy that accepts every module. The only check is that the module info is not
 * null; a null throws ArgumentNullException.
 */
using System;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Modules
{
    internal class RegularModuleInclusionStrategy : IModuleInclusionStrategy
    {
        /// <inheritdoc />
        public bool ShouldInclude(IModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
            {
                throw new ArgumentNullException(nameof(moduleInfo));
            }

            return true;
        }
    }
}

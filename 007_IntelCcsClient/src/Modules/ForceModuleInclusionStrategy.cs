/*
 * Includes a module only when its Id string or its Name appears in a fixed set built once from the
 * constructor's sequence.
 */
using Intel.Ccs.Client.Abstractions;
using System;
using System.Collections.Generic;

namespace Intel.Ccs.Client.Modules
{
    internal class ForceModuleInclusionStrategy : IModuleInclusionStrategy
    {
        private readonly HashSet<string> _includeOnly;
        
        public ForceModuleInclusionStrategy(IEnumerable<string> modules)
        {
            if (modules == null)
                throw new ArgumentNullException(nameof(modules));
            _includeOnly = new HashSet<string>(modules);
        }
        
        public bool ShouldInclude(IModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
                throw new ArgumentNullException(nameof(moduleInfo));
            // Id is matched through ToString(), so set entries must use that exact text. The match
            // is case-sensitive: a module named Foo is not included by foo.
            return _includeOnly.Contains(moduleInfo.Id.ToString()) || _includeOnly.Contains(moduleInfo.Name);
        }
    }
}

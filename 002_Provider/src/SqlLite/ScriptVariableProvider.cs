/*
 * Keeps the variables of each script as rows tied to that script's UUID. Saving replaces a
 * script's whole variable set. One read returns a single script's variables as name/value
 * ScriptVariableInfo items, and the other returns every stored variable as ScriptVariableModel.
 * All three methods serialize on the shared Helper.AgentDatabaseSemaphore, release it in finally
 * and let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;

namespace Provider.SqlLite
{
    public class ScriptVariableProvider
    {
        private readonly IHelper helper;

        public ScriptVariableProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Replaces rather than merges: existing rows for scriptUuid are removed and the script's
        /// current variables are added, and one SaveChanges writes both steps. The result counts
        /// removed plus added rows, so replacing 2 old variables with 3 new ones returns 5, and a
        /// script with no variables just clears the old ones.
        /// </summary>
        public int SaveScriptVariables(Script script, Guid scriptUuid)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The Guid is compared in its standard hyphenated string form, ignoring case,
                    // so stored UUIDs written in either case match.
                    var scriptVariables = context.ScriptVariables
                        .Where(sv => sv.ScriptUuid.Equals(scriptUuid.ToString(), StringComparison.InvariantCultureIgnoreCase));
                    if (scriptVariables.Any())
                    {
                        context.ScriptVariables.RemoveRange(scriptVariables);
                    }

                    // A null ScriptVariables collection is treated like an empty one. A null
                    // script throws here, before SaveChanges, so the removal staged above is not
                    // written.
                    if(script.ScriptVariables != null && script.ScriptVariables.Any())
                    {
                        var scriptVariableEntities = script.ToScriptVariableEntity(scriptUuid);
                        context.ScriptVariables.AddRange(scriptVariableEntities);
                    }
                    return context.SaveChanges();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns an empty list when the script has no variables. The rows are streamed and copied
        /// while the context is still open, and the list is returned after the semaphore is
        /// released.
        /// </summary>
        public List<ScriptVariableInfo> GetScriptVariableInfo(string scriptUuid)
        {
            var results = new List<ScriptVariableInfo>();
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (var scriptVariable in context.ScriptVariables.Where(scriptVar =>
                        scriptVar.ScriptUuid.Equals(scriptUuid, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        var result = new ScriptVariableInfo
                        {
                            Name = scriptVariable.Name,
                            Value = scriptVariable.Value
                        };
                        results.Add(result);
                    }
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            return results;
        }

        /// <summary>
        /// Reads every stored variable across all scripts, each mapped with ToScriptVariableModel.
        /// </summary>
        public List<ScriptVariableModel> GetScriptVariableInfo()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    var results = new List<ScriptVariableModel>();
                    foreach (var scriptVariable in context.ScriptVariables.Select(scriptVar => scriptVar))
                    {
                        results.Add(scriptVariable.ToScriptVariableModel());
                    }
                    return results;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}

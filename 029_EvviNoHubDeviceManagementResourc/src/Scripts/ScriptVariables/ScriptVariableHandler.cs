/*
 * Builds a PowerShell script that first assigns each supplied variable to an environment variable
 * and then runs the given command. Names and values arrive Base64-encoded. Values flagged as
 * lookups have their {placeholder} tokens replaced through the lookup-value handler before being
 * added. If lookups exist but the handler returns none, the whole operation returns null instead
 * of a script.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.Powershell;
using System.Linq;
using System.Text.RegularExpressions;
using EvviNo.Hub.DeviceManagementResources.LookUpValue;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptVariables
{
    /// <summary>
    /// Class that is responsible for managing the script variables.
    /// </summary>
    public class ScriptVariableHandler : IScriptVariableHandler
    {
        private readonly ILookUpValueHandler lookUpValueHandler;
        private readonly ILogger<ScriptVariableHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptVariableHandler"/> class.
        /// </summary>
        /// <param name="lookUpValueHandler">LookUpValue handler.</param> 
        /// <param name="logger">The logger.</param>
        public ScriptVariableHandler(
            ILookUpValueHandler lookUpValueHandler,
            ILogger<ScriptVariableHandler> logger)
        {
            Enforce.NotNull(lookUpValueHandler, nameof(lookUpValueHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.lookUpValueHandler = lookUpValueHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Adds the environment variables to the script.
        /// </summary>
        /// <param name="scriptCommand">The script command.</param>
        /// <param name="scriptVariables">The payload variable.</param>
        public async Task<StringBuilder> AddScriptVariablesAsync(StringBuilder scriptCommand, ICollection<VELVEREN.Win32.Agent.Entity.Script.ScriptVariables> scriptVariables)
        {
            var lookups = new Dictionary<string, string>();
            var environmentVariable = new Dictionary<string, string>(); 
            var lookupsList = new List<string>();

            foreach (var scriptVariable in scriptVariables)
            {
                var name = scriptVariable.Name.ConvertFromBase64String();
                var value = scriptVariable.Value.ConvertFromBase64String();

                if (scriptVariable.IsLookUpValue)
                {
                    // The match is non-greedy, so a value of {A}-{B} yields {A} and {B} rather
                    // than one token. Groups[0] is the whole match, braces included, and that form
                    // is both the lookup key and the text replaced later.
                    var matches = Regex.Matches(value, "\\{(.*?)\\}");
                    foreach (Match match in matches)
                    {
                        if (match.Success && match.Groups.Count > 0)
                        {
                            lookupsList.Add(match.Groups[0].Value);
                        }
                    }

                    // A repeated name overwrites the earlier entry, here and in the plain-variable
                    // assignment below, so the last occurrence wins.
                    lookups[name] = value;
                    continue;
                }

                environmentVariable[name] = value;
            }

            // True signals failed lookup resolution, and the caller then gets null rather than a
            // script that lacks those variables.
            if (await ResolveLookupVariables(lookups, lookupsList, "\\{(.*?)\\}", environmentVariable).ConfigureAwait(false))
            {
                return null;
            }

            return AddEnvironmentVariables(scriptCommand, environmentVariable);
        }

        private static StringBuilder AddEnvironmentVariables(StringBuilder scriptCommand, Dictionary<string, string> environmentVariable)
        {
            var builder = new StringBuilder();
            foreach (var keyValue in environmentVariable)
            {
                // Each variable becomes one line placed before the command. For example, name A}B
                // with value it's yields ${env:A`}B} = 'it''s'; so quotes and braces cannot end
                // the literal or the braced name early.
                builder.AppendLine("${env:" + EscapePowerShellBracedVariableName(keyValue.Key) + "} = '" + EscapePowerShellSingleQuotedLiteral(keyValue.Value) + "';");
            }

            builder.Append(scriptCommand);

            return builder;
        }

        private static string EscapePowerShellSingleQuotedLiteral(string value)
        {
            return PowershellExecutionHelper.EscapeSingleQuotes(value);
        }

        private static string EscapePowerShellBracedVariableName(string name)
        {
            // Backticks are doubled first; doing that after the braces would also double the
            // backticks just added before { and }.
            return name.Replace("`", "``").Replace("{", "`{").Replace("}", "`}");
        }

        private async Task<bool> ResolveLookupVariables(Dictionary<string, string> lookupsVariables, IEnumerable<string> lookup, string pattern, IDictionary<string, string> environmentVariable)
        {
            // With no lookup variables the handler is never called, and resolution counts as
            // success.
            if (!lookupsVariables.Any())
            {
                return false;
            }

            // Each placeholder is sent once; for example, {A} used in two variables gives a single
            // entry in the request.
            var lookups = lookup.Distinct().ToList();
            var lookUpValues =
                await this.lookUpValueHandler.GetLookUpValueAsync(lookups)
                    .ConfigureAwait(false);

            if (lookUpValues.Any())
            {
                foreach (var variable in lookupsVariables)
                {
                    var lookUpValue = variable.Value;
                    var matches = Regex.Matches(variable.Value, pattern);
                    foreach (Match match in matches)
                    {
                        if (!match.Success || match.Groups.Count <= 0)
                        {
                            continue;
                        }

                        var value = match.Groups[0].Value;
                        // Replace swaps every occurrence, so a placeholder repeated within one
                        // value is fully replaced on its first match.
                        lookUpValue = lookUpValue.Replace(value, lookUpValues[value]);
                    }

                    // Add, unlike the indexer used for plain variables, throws if a plain variable
                    // already has this name.
                    environmentVariable.Add(variable.Key, lookUpValue);
                }
            }
            else
            {
                // An empty result from the handler fails all lookup variables together, not only
                // the unresolved ones.
                this.logger.LogError("Unable to get the lookup for script variable.");
                return true;
            }

            return false;
        }
    }
}

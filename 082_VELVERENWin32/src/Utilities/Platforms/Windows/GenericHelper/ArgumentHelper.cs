using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity.SilentEnrollment;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper
{
    /// <summary>
    /// Reads the agent's start-up and silent enrollment arguments and stores them as agent settings.
    /// </summary>
    public class ArgumentHelper : IArgumentHelper
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<ArgumentHelper> logger;

        public ArgumentHelper(IAgentSettingBusiness agentSettingBusiness, ILogger<ArgumentHelper> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// The service argument is base64 of the machine-protected argument line; returns its arguments.
        /// </summary>
        public string[] DecryptServiceArguments(string serviceArgument)
        {
            try
            {
                var decrypted = ProtectedData.Unprotect(Convert.FromBase64String(serviceArgument), null, DataProtectionScope.LocalMachine);
                return SplitArguments(Encoding.UTF8.GetString(decrypted));
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to decrypt service arguments.");
                return new string[0];
            }
        }

        /// <summary>
        /// Arguments of the form KEY=VALUE (or /KEY=VALUE); keys are lower-cased.
        /// </summary>
        public Dictionary<string, string> ProcessCommandLineArguments(string[] serviceArgument)
        {
            var arguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var argument in serviceArgument ?? new string[0])
            {
                var index = argument.IndexOf('=');
                if (index <= 0)
                {
                    continue;
                }

                var key = argument.Substring(0, index).Trim().TrimStart('/', '-').ToLowerInvariant();
                arguments[key] = argument.Substring(index + 1).Trim().Trim('"');
            }

            return arguments;
        }

        /// <summary>
        /// Arguments as a JSON list of KEY=VALUE or a JSON object; a server command hands its whole &lt;cmd&gt; element, whose parms carry that JSON.
        /// </summary>
        public Dictionary<string, string> ProcessCommandLineArguments(string jsonArguments)
        {
            var token = JToken.Parse(jsonArguments.TrimStart().StartsWith("<") ? XElement.Parse(jsonArguments).Element("parms")?.Value : jsonArguments);
            if (token is JArray)
            {
                return ProcessCommandLineArguments(token.ToObject<string[]>());
            }

            var parsed = token.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>();
            return parsed.ToDictionary(x => x.Key.ToLowerInvariant(), x => x.Value);
        }

        public Task<bool> SaveArgumentToDatabaseAsync(IDictionary<string, string> arguments)
        {
            var settings = arguments
                .Where(x => x.Value != null)
                .Select(x => new AgentSettingModel { Key = SilentEnrollmentConstants.Initial + x.Key.ToLowerInvariant(), Value = x.Value })
                .ToList();
            settings.Add(new AgentSettingModel { Key = SilentEnrollmentConstants.Initial + SilentEnrollmentConstants.IsSilentEnrollment, Value = bool.TrueString });
            this.logger.LogInformation("Saving {count} arguments to database.", settings.Count);
            return this.agentSettingBusiness.SaveAgentSettingAsync(settings);
        }

        private static string[] SplitArguments(string commandLine)
        {
            // Splits on spaces outside double quotes.
            var result = new List<string>();
            var current = new StringBuilder();
            var inQuotes = false;
            foreach (var c in commandLine)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (c == ' ' && !inQuotes)
                {
                    if (current.Length > 0)
                    {
                        result.Add(current.ToString());
                        current.Clear();
                    }
                }
                else
                {
                    current.Append(c);
                }
            }

            if (current.Length > 0)
            {
                result.Add(current.ToString());
            }

            return result.ToArray();
        }
    }
}

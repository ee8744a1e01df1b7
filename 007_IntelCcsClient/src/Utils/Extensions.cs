using System;
using System.Collections.Generic;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Settings;

namespace Intel.Ccs.Client.Utils
{
    internal static class Extensions
    {
        /// <summary>
        /// Returns the minimum amount of time from two <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="timeSpan1">The first <see cref="TimeSpan"/>.</param>
        /// <param name="timeSpan2">The second <see cref="TimeSpan"/>.</param>
        /// <returns>The smallest <see cref="TimeSpan"/> object amongst the parameters.</returns>
        public static TimeSpan MinTimeSpan(this TimeSpan timeSpan1, TimeSpan timeSpan2)
        {
            // If the first time span is less than the second then return the first.
            // Guaranteeing that the first is returned when the two timespans are equal.
            if (timeSpan1 < timeSpan2)
            {
                return timeSpan1;
            }

            // If the second time span is less than the first return the second.
            if (timeSpan2 < timeSpan1)
            {
                return timeSpan2;
            }

            // If we've reached this far then both timespans are equal, return the first.
            return timeSpan1;
        }

        /// <summary>
        /// Only the <see cref="IModule"/> that have been enabled on the server will remain. Any disabled <see cref="IModule"/> will be removed.
        /// </summary>
        /// <param name="modules">Contains the IModule objects that have not been validated against the server.</param>
        /// <param name="enabledModules">A list of modules enabled on the server.</param>
        /// <returns>The modules whose Id is among the enabled modules.</returns>
        public static IEnumerable<IModule> RemoveAllDisabledModules(
            this IEnumerable<IModule> modules, List<ModulesDto> enabledModules)
        {
            var enabled = new HashSet<string>();
            foreach (var enabledModule in enabledModules)
            {
                 enabled.Add(enabledModule.Id.ToUpper());
            }
            foreach (var plugin in modules)
            {
                if (enabled.Contains(plugin.Id.ToString().ToUpper()))
                {
                    yield return plugin;
                }
            }
        }
    }
}

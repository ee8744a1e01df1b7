/*
 * Maps sub-type strings to handlers registered by key in the service provider. The names of the
 * ProfileSubType enum are the list of known sub-types.
 */
using System;
using System.Collections.Generic;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class ProfileSubTypeHandlerFactory : IProfileSubTypeHandlerFactory
    {
        /// <summary>
        /// The match is ordinal, so it is case-sensitive: IsAvailable accepts a string only if it
        /// is spelled exactly like an enum name.
        /// </summary>
        private static readonly HashSet<string> ProfileSubTypeNames =
            new HashSet<string>(Enum.GetNames(typeof(ProfileSubType)), StringComparer.Ordinal);
        private readonly IServiceProvider serviceProvider;

        public ProfileSubTypeHandlerFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public bool IsAvailable(string subType)
        {
            return !string.IsNullOrWhiteSpace(subType) && ProfileSubTypeNames.Contains(subType);
        }

        public IProfileSubTypeHandler CreateObject(string subType)
        {
            if (string.IsNullOrWhiteSpace(subType))
            {
                return null;
            }

            try
            {
                // A key with no registration is turned into null, so callers only need to check
                // for null.
                return serviceProvider.GetService<IProfileSubTypeHandler>(subType);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }
    }
}

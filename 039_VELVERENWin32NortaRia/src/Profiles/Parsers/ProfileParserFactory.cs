using VELVEREN.Win32.Agent.Entity.Profiles;
using System;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;

namespace VELVEREN.Win32.NortaRia.Profiles.Parsers
{
    /// <summary>
    /// Profile Parser Factory.
    /// </summary>
    public class ProfileParserFactory : IProfileParserFactory
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileParserFactory"/> class.
        /// </summary>
        /// <param name="serviceProvider">serviceProvider.</param>
        public ProfileParserFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <inheritdoc/>
        public IProfileParser CreateObject(string key)
        {
            try
            {
                return this.serviceProvider.GetService<IProfileParser>($"ProfileParser.{key}");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

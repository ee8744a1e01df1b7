using System;
using System.ComponentModel;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.TimeWindow.Extensions;
using VELVEREN.Win32.Agent.Entity;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Provisions to execute files.
    /// </summary>
    public class FileExecutionFactory : IFileExecutionFactory
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileExecutionFactory"/> class.
        /// </summary>
        /// <param name="serviceProvider"></param>
        public FileExecutionFactory(IServiceProvider serviceProvider)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            this.serviceProvider = serviceProvider;
        }

        /// <inheritdoc/>
        public IExecuteFile GetHandler(FileType fileType)
        {
            // Keyed lookup as "FileType." plus the enum member name.
            try
            {
                // To be used in Service constructor for creating an object
                return serviceProvider.GetService<IExecuteFile>($"FileType.{fileType.GetEnumMemberName()}");
            }
            catch (Exception)
            {
                // Any resolution failure surfaces as an invalid-enum error instead of null.
                throw new InvalidEnumArgumentException("Invalid File Type");
            }
        }
    }
}

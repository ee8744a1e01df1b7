using System;
using Microsoft.Extensions.DependencyInjection;

namespace VELVEREN.Win32.Utilities.ProcessStartHelper
{
    public class AwProcessFactory : IAwProcessFactory
    {
        private readonly IServiceProvider serviceProvider;

        public AwProcessFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IAwProcess GetNewAwProcessInstance() => this.serviceProvider.GetService<IAwProcess>() ?? new AwProcess();
    }
}

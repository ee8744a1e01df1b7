using System;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.Pipes
{
    /// <summary>
    /// Abstraction over MSDI that implements the abstract factory pattern. Allows instantiating factories from within
    /// other factories having a service locator used internally.
    /// </summary>
    public class PipeServerFactory : IPipeServerFactory
    {
        private readonly IServiceProvider serviceProvider;


        public PipeServerFactory(IServiceProvider serviceProvider)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            this.serviceProvider = serviceProvider;
        }

        public IPipeServer GetPipeServer()
        {
            return serviceProvider.GetService<IPipeServer>();

        }
        public IPipeServer GetPipeServerForSingleMessage()
        {
            var pipeServer = serviceProvider.GetService<IPipeServer>();
            pipeServer.SingleMessage = true;

            return pipeServer;
        }
    }
}

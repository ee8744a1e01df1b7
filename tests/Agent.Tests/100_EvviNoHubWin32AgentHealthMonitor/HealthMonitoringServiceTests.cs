using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.HealthMonitoringService
{
    /// <summary>
    /// The health monitor as a service: the service host starts it, and it starts the monitoring.
    /// </summary>
    public class HealthMonitoringServiceTests
    {
        [Fact]
        public void ServiceStartStartsTheMonitoring()
        {
            var business = new Business();
            var type = typeof(EvviNo.Hub.Win32Agent.HealthMonitoringService.Program).Assembly.GetType("EvviNo.Hub.Win32Agent.HealthMonitoringService.HealthMonitoringService");
            var logger = Activator.CreateInstance(typeof(NullLogger<>).MakeGenericType(type));
            var service = (ServiceBase)Activator.CreateInstance(type, new ServiceCollection().AddSingleton<IHealthMonitoringBusiness>(business).BuildServiceProvider(), logger);

            typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { new string[0] });

            Assert.True(business.Started.Wait(TimeSpan.FromSeconds(10)));
        }

        private sealed class Business : IHealthMonitoringBusiness
        {
            public ManualResetEventSlim Started { get; } = new ManualResetEventSlim();

            public void StartHealthMonitoring() => Started.Set();

            public void StopHealthMonitoring()
            {
            }
        }
    }
}

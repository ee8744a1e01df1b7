/*
 * Hosts the health monitoring work as a Windows service. OnStart asks for extra start time and
 * hands setup to a separate thread. That thread resolves IHealthMonitoringBusiness from the
 * service provider, stores it in a static property and starts monitoring. OnStop resolves the
 * business again and asks it to stop monitoring.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringService
{
    internal class HealthMonitoringService : ServiceBase
    {
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<HealthMonitoringService> logger;
        private Thread setUpThread;
        private IContainer components = null;

        public HealthMonitoringService(
               IServiceProvider serviceProvider,
               ILogger<HealthMonitoringService> logger)
        {
            this.serviceProvider = serviceProvider;
            this.logger = logger;
            InitializeComponent();
            // Tells the service control manager that this service does not accept stop requests.
            this.CanStop = false;
        }
        /// <summary>
        /// Static and shared: written by the setup thread and again by OnStop.
        /// </summary>
        public static IHealthMonitoringBusiness HealthAndRecoveryBusiness { get; set; }
        protected override void OnStart(string[] args)
        {
            try
            {
                // Asks the service control manager for 120000 ms (two minutes) more before the
                // start is treated as hung.
                RequestAdditionalTime(120000);
            }
            catch (NotImplementedException)
            {
                /* Mono's service host has no start wait hint: the service starts without it */
            }
            // OnStart can return quickly because the setup work runs on its own thread; a new
            // Thread is a foreground thread by default.
            setUpThread = new Thread(SetUpThread);
            setUpThread.Start();
            logger.LogInformation("Main Thread started");
        }

       

        protected override void OnStop()
        {
            HealthAndRecoveryBusiness = serviceProvider.GetService<IHealthMonitoringBusiness>();
            // The null-conditional call skips stopping when GetService finds no registration and
            // returns null.
            HealthAndRecoveryBusiness?.StopHealthMonitoring();
        }

        private void SetUpThread()
        {
            try
            {
                logger.LogDebug($"Health Monitoring Service Setup started");
                // GetService returns null when nothing is registered; the next call then throws,
                // and the catch below logs it.
                HealthAndRecoveryBusiness = serviceProvider.GetService<IHealthMonitoringBusiness>();
                HealthAndRecoveryBusiness.StartHealthMonitoring();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Error occured while setting up Health Monitoringservice");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.ServiceName = Constants.HealthMonitoringServiceName;
        }
    }
}

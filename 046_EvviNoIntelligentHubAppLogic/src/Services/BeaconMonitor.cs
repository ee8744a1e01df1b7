/*
 * Sends a periodic beacon through IBeaconService on a timer. The base class calls Start and Stop
 * in response to background processing commands. Start creates a single Rx timer subscription and
 * stores it in BackgroundHandler, and the base class disposes that subscription on Stop or
 * Dispose, which ends the beacons. The interval is read from AppSettings each time a new
 * subscription is created.
 */
using System.Reactive.Concurrency;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;
using EvviNo.Hub.Sdk.Validation;
using ObservableExtensions = System.ObservableExtensions;
using Observable = System.Reactive.Linq.Observable;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Manages background threads that perform Beacon operations.
    /// </summary>
    public class BeaconMonitor : BackgroundMonitor, IBackgroundMonitorService
    {
        private ILogger<BeaconMonitor> logger { get; }

        private IBeaconService BeaconService { get; }

        private IAppSettings AppSettings { get; }

        public BeaconMonitor(
            ILogger<BeaconMonitor> logger,
            IMessenger messenger,
            IBeaconService beaconService,
            IAppSettings appSettings)
            : base(messenger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(beaconService, nameof(beaconService));
            Validator.ValidateObject(appSettings, nameof(appSettings));

            this.logger = logger;
            BeaconService = beaconService;
            AppSettings = appSettings;
        }

        /// <summary>
        /// Send wns beacon to console.
        /// </summary>
        public override void Start()
        {
            // A non-null handler means a timer is already running, so repeated Start calls do not
            // stack timers.
            if (BackgroundHandler == null)
            {
                var beaconInterval = AppSettings.BeaconInternval;
                // Zero or negative values fall back to 360 minutes. Because the first due time
                // equals the period, no beacon is sent at Start: a setting of 0 gives the first
                // beacon after six hours and then one every six hours.
                beaconInterval = beaconInterval <= 0 ? 360 : beaconInterval;
                BackgroundHandler = ObservableExtensions.Subscribe(Observable.Timer(TimeSpan.FromMinutes(beaconInterval), TimeSpan.FromMinutes(beaconInterval), TaskPoolScheduler.Default), _ =>
                {
                    SendBeacon();
                });
            }
        }

        /// <summary>
        /// Informs the server that the device is active with an empty beacon.
        /// </summary>
        private async void SendBeacon()
        {
            await BeaconService.SendBeaconAsync().ConfigureAwait(false);
        }
    }
}

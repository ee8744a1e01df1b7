/*
 * Fans the package's environment entries out over a parallel loop and, for each entry type, asks
 * the helper to write either a service snapshot or a process snapshot under the output path;
 * unknown types are only logged. All three entry points end in the same path-only routine, so no
 * time window or latest-file selection applies here. Errors, including those gathered from the
 * parallel loop, are logged rather than thrown.
 */
using EvviNo.Hub.Logging;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using EvviNo.WUA.Diagnostic.Business.DeviceEnvironment.Helper;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace EvviNo.WUA.Diagnostic.Business.DeviceEnvironment
{
    /// <summary>
    /// Collect the native environment process details from the device.
    /// </summary>
    public class EnvironmentCollector : IDiagnosticCollector
    {
        private readonly IEnvironmentCollectionHelper environmentCollectionHelper;
        private readonly ILogger<EnvironmentCollector> logger;

        /// <summary>
        /// Chains to the full constructor with a logger created from the shared Log factory.
        /// </summary>
        public EnvironmentCollector(IEnvironmentCollectionHelper environmentCollectionHelper)
            : this(environmentCollectionHelper, Log.CreateLogger<EnvironmentCollector>())
        {
        }

        public EnvironmentCollector(IEnvironmentCollectionHelper environmentCollectionHelper, ILogger<EnvironmentCollector> logger)
        {
            this.environmentCollectionHelper = environmentCollectionHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public void Collect(PackageItem packageItem, string tempOutputPath)
        {
            try
            {
                var environments = packageItem.Environments;

                // An empty list returns before any parallel work starts, so the helper is never
                // called and nothing is written.
                if (environments.Count == 0)
                {
                    return;
                }

                // Collects the environment details in parallel via multiple threads.
                Parallel.ForEach(environments, environment =>
                {
                    // Each entry maps to one helper call, and the helper names the file after the
                    // type, e.g. Service writes Environment\Service.txt under tempOutputPath.
                    switch (environment.Type)
                    {
                        case EnvironmentType.Service:
                            this.environmentCollectionHelper.CollectServiceDetails(tempOutputPath);
                            break;

                        case EnvironmentType.Process:
                            this.environmentCollectionHelper.CollectProcessDetails(tempOutputPath);
                            break;

                        default:
                            this.logger.LogError("{0} is not implemented.", environment.Type);
                            break;
                    }
                });
            }
            catch (Exception exception)
            {
                // Exceptions thrown inside the loop body reach this handler wrapped in an
                // AggregateException by Parallel.ForEach.
                this.logger.LogError(exception, "Environment Log collection failed.");
            }
        }

        /// <inheritdoc/>
        public void Collect(PackageItem packageItem, DateTime startTime, DateTime endTime, string tempOutputPath)
        {
            // The time window is not applied because environment data is a current snapshot, so
            // this forwards to the path-only overload.
            this.Collect(packageItem, tempOutputPath);
        }

        /// <summary>
        /// Collect the environment details specified.
        /// </summary>
        /// <param name="packageItem">Filter/Package item details.</param>
        /// <param name="tempOutputPath">Output path.</param>
        public void CollectLatest(PackageItem packageItem, string tempOutputPath)
        {
            // Latest collection produces the same snapshot as a full collection.
            this.Collect(packageItem, tempOutputPath);
        }
    }
}

/*
 * Fetches the collector manifest for the local device and keeps it for later calls. GetManifest
 * queries the collector client with a fixed configuration that limits collection to AMT data,
 * stores the response, and returns the stored response on every later call without querying again.
 */
using System;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.ClientCollector;
using Intel.Ccs.ClientCollector.Core;

namespace Intel.Ccs.Client.Discovery
{
    internal class ManifestService : IManifestService
    {
        private readonly ILogger _logger;
        private readonly ICollectorClient _clientCollector;
        /// <summary>
        /// Passed as the first argument of the collector request.
        /// </summary>
        private const string LocalDevice = "client.discovery.data";
        
        /*
                Collector config: these values used to retrieve the AMT configuration information only.
                Inclusions:
                    * Platform.Manageability.AMT.block: false
                Exclusions:
                    * block other blocks: true
                    * block AMT fields: certificate hashes, IP, MAC addresses and host name.
        */
        private const string CollectorConfig =
            @"
        {
            ""_rev"": 6,
            ""_ver"": 2,
            ""Platform.Manageability.AMT.block"": false,
            ""cpu.block"": true,
            ""csme.block"": true,
            ""drivers.block"": true,
            ""pch.block"": true,
            ""applications.block"": true,
            ""bios.block"": true,
            ""os.block"": true,
            ""services.block"": true,
            ""sysinfo.block"": true,
            ""diskdrives.block"": true,
            ""Platform.Manageability.AMT.field.block"": [
                ""Configuration.CertificateHashes"",
                ""Configuration.WiredNetworkIPAddress"",
                ""Configuration.WiredNetworkMACAddress"",
                ""Configuration.WirelessNetworkIPAddress"",
                ""Configuration.WirelessNetworkMACAddress"",
                ""Configuration.FQDN""
            ],
            ""namespaces"": {
                ""Platform.Manageability.AMT"": ""Platform.Extension.AMT""
            },
            ""ipf_config"": {
                ""schema_type"": ""platform_config"",
                ""schema_revision"": 4,
                ""body"": {
                    ""modules"": [""AmtProvider.dll""],
                    ""namespace"": {
                        ""name"": ""Platform"",
                        ""class"": ""Intel.Ipf.Container"",
                        ""children"": [
                            {
                                ""name"": ""Extension"",
                                ""class"": ""Intel.Ipf.Container"",
                                ""children"": [
                                    {
                                        ""name"": ""AMT"",
                                        ""class"": ""Intel.Manageability.AMT""
                                    }
                                ]
                            }
                        ]
                    }
                }
            }
        }";
        
        /// <summary>
        /// Filled by the first GetManifest call that gets a non-null response and never cleared, so
        /// one instance reports the same manifest for its whole lifetime.
        /// </summary>
        private ManifestResponse _manifestCache;

        public ManifestService(ILogger logger, ICollectorClient collectorClient)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));;
            _clientCollector = collectorClient ?? throw new ArgumentNullException(nameof(collectorClient));;
        }

        /// <summary>
        ///  Gets the collector's manifest information.
        ///  If a cached version of the manifest is stored, on the
        ///  cachedData variable, then its used no further calls are
        ///  made to the client collector.
        /// </summary>
        /// <returns>The collected manifest information.</returns>
        public ManifestResponse GetManifest()
        {
            // A response is cached whatever its Success value, so later calls return the same
            // result, failed or not, without calling the collector again.
            if (_manifestCache == null)
            {
                // The configuration's AMT block and its Configuration field exclusions match what
                // ClientDiscovery reads: the top-level Platform.Manageability.AMT property and the
                // Configuration object inside it.
                _manifestCache = _clientCollector.GetManifest(LocalDevice, CollectorConfig, 100000);
                return _manifestCache;
            }
            else
            {
                // ClientDiscovery only calls this inside its semaphore-guarded section.
                _logger.LogMessage(LogLevel.Debug, "Fetching client discovery details from the cache.");
                return _manifestCache;
            }
        }
    }
}

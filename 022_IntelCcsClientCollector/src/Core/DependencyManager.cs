/*
 * Decides whether an installed x64 Visual C++ runtime meets a fixed minimum version, using the
 * versions that ICppVersionInstallationProvider reads. When none qualifies, it logs the missing
 * minimum and, if any were found, the installed ones, then returns false. CollectorClient only
 * turns that result into a warning.
 */
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.ClientCollector.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intel.Ccs.ClientCollector.Core
{
    internal class DependencyManager : IDependencyManager
    {
        private readonly ILogger _logger;

        private readonly ICppVersionInstallationProvider _versionInstallationProvider;

        private const string Architecture = "x64";

        private readonly Version _targetVersion = new Version("14.40.33810.0");

        public DependencyManager(ILogger logger, ICppVersionInstallationProvider versionInstallationProvider)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _versionInstallationProvider = versionInstallationProvider ?? throw new ArgumentNullException(nameof(versionInstallationProvider));
        }

        /// <inheritdoc />
        public bool IsCppDependencyInstalled()
        {
            var cppVersionsInstalled = _versionInstallationProvider.GetCppInstalledVersions();
            if (!IsRequiredVcRedistVersionInstalled(cppVersionsInstalled))
            {
                _logger.LogMessage(LogLevel.Information, $"Visual C++ Redistributable {Architecture} {_targetVersion} is not installed.", nameof(IsCppDependencyInstalled));

                // This is skipped for an empty set, so no blank list is logged.
                if (cppVersionsInstalled.Count > 0)
                {
                    _logger.LogMessage(LogLevel.Information, $"Installed versions: {string.Join(", ", cppVersionsInstalled)}", nameof(IsCppDependencyInstalled));
                }
                return false;
            }

            return true;
        }

        private bool IsRequiredVcRedistVersionInstalled(IEnumerable<Version> vcVersionInstalled)
        {
            foreach (var installedVersion in vcVersionInstalled)
            {
                if (installedVersion.CompareTo(_targetVersion) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

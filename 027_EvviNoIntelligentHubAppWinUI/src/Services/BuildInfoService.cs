using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Windows.Foundation.Metadata;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services;

/// <summary>
/// UAP implementation of <see cref="IBuildInfoService"/>.
/// </summary>
public class BuildInfoService : IBuildInfoService
{
    private readonly ILogger<BuildInfoService> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="BuildInfoService"/> class.
    /// </summary>
    /// <param name="logger"></param>
    public BuildInfoService(ILogger<BuildInfoService> logger)
    {
        this.logger = logger;

        // Get Build Info.
        InitializeBuildInfo();
    }

    /// <summary>
    /// Gets the Version, as defined in <see cref="BuildVersion"/>.
    /// </summary>
    public BuildVersion Version { get; private set; }

    private void InitializeBuildInfo()
    {
        // Scans from the highest BuildVersion value down to 1 and stops at the first contract
        // present. Enum values are assumed to equal contract major versions.
        var bestBuildApi = Enum.GetValues(typeof(BuildVersion)).Cast<int>().Max();
        for (int buildVersion = bestBuildApi; buildVersion >= 1; buildVersion--)
        {
            if (ApiInformation.IsApiContractPresent("Windows.Foundation.UniversalApiContract", Convert.ToUInt16(buildVersion)))
            {
                // If no contract version is found, Version keeps the enum's default value.
                Version = Enum.Parse<BuildVersion>(buildVersion.ToString());
                break;
            }
        }

        logger?.LogInformation("Build Version is: {Version}", Version);
    }
}

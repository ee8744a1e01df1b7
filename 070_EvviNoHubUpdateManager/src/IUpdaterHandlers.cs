using VELVEREN.Win32.Agent.Entity.SystemAppsUpgrade;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.UpdateManager
{
  /// <summary>
  /// Finds an upgrade in the local cache or on the remote server, then installs it.
  /// </summary>
  public interface IUpdaterHandlers
  {
    /// <summary>
    /// Handles the setup and installation of the upgrade
    /// </summary>
    Task HandleExecutionAsync(UpdateContext updateContext);

    /// <summary>
    /// Checks for the availability of an update in the local IME storage (local agent cache)
    /// </summary>
    /// <remarks>
    /// Via v3 API, finds the most suitable version from content service cache location (ex: between .11 and .10, .11 is most suitable)
    /// </remarks>
    Task CheckForLocalUpdateAsync(UpdateContext updateContext);

    /// <summary>
    /// Checks for the availability of an update on the remote server
    /// </summary>
    /// <remarks>
    /// Via v3 API, finds the most suitable version from content service
    /// </remarks>
    Task CheckForRemoteUpdateAsync(UpdateContext updateContext);
    /// <summary>
    /// Asks the server for the system app upgrade details that the update checks depend on.
    /// </summary>
    Task<SystemAppsUpgradeResponse> GetSystemAppsUpgradeResponseAsync();

    /// <summary>
    /// Holds a reference to the updater process being executed by the manager so we can send signals to it
    /// </summary>
    Process UpdaterProcess { get; }
  }
}

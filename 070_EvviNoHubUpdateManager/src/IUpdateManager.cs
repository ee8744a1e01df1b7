using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using System.Text.Json;
using EvviNo.Hub.UpdateManager.Bits;

namespace EvviNo.Hub.UpdateManager
{
  /// <summary>
  /// Entry point of the background service that checks for, downloads and installs upgrades.
  /// </summary>
  public interface IUpdateManager
  {
    /// <summary> 
    /// Start the Update Manager asynchronously. This is the main execution loop for the application.
    /// </summary>
    Task StartCheckForUpdatesAsync(IWin32TaskScheduler taskScheduler, CancellationToken cancellation);
  }
}

/*
 * Wraps an InstallAgent with uninstall-related calls, passing each request straight to that agent
 * and turning its boolean results into integer codes.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class Uninstall
    {
        private readonly InstallAgent installAgent;

        public Uninstall(InstallAgent installAgent)
        {
            this.installAgent = installAgent;
        }

        /// <summary>
        /// The run's boolean result becomes a code: true gives 0, false gives 1.
        /// </summary>
        public async Task<int> InstallationValidationAsync()
        {
            return await installAgent.RunAsync(CancellationToken.None).SuppressContextFlow() ? 0 : 1;
        }

        /// <summary>
        /// This mapping is the reverse of InstallationValidationAsync: success gives 1 and failure
        /// gives 0. The other two tuple items are discarded.
        /// </summary>
        public async Task<int> TryUninstallAsync()
        {
            (bool uninstallSuccess, _, _) = await installAgent.TryUninstallAsync().SuppressContextFlow();
            return uninstallSuccess ? 1 : 0;
        }

        public bool DeleteSelf()
        {
            return installAgent.DeleteSelf();
        }

        /// <summary>
        /// The agent's integer result is returned unchanged.
        /// </summary>
        public async Task<int> WipeAsync()
        {
            return await installAgent.WipeAsync().SuppressContextFlow();
        }
    }
}

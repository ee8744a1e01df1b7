/*
 * Finds the computer's domain SID as a string, and only when running in SYSTEM context. It first
 * reads the machine account SID in binary form from the registry and converts it. It calls the
 * domain-account and SID helpers only when the registry gives null, which means the value is
 * missing or could not be parsed. An empty string from either path means the device is not
 * AD-joined. The helper path is serialized by a semaphore, bounded by a timeout, and its completed
 * result is cached in a field for later calls.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.SID
{
    /// <summary>
    /// Helper to extract device specific sid
    /// </summary>
    public class DeviceSidExtractor : IDeviceSidExtractor
    {
        /// <summary>
        /// Registry key holding info for domain computer sid
        /// </summary>
        private const string DOMAIN_SID_REG_KEY = @"HKEY_LOCAL_MACHINE\SECURITY\Policy\PolMachineAccountS";

        /// <summary>
        /// Key to reference domain sid computed from computer account
        /// </summary>
        private const string DOMAIN_SID_VALUE_NAME = "";

        /// <summary>
        /// Default duration in milliseconds for fetching domain computer sid
        /// </summary>
        private const int DefaultFetchSidTaskTimeoutInMilliseconds = 3000;

        private readonly ILogger<DeviceSidExtractor> logger;
        private readonly IRegistryManager registryManager;
        private readonly IHelper helper;
        private readonly IDomainAccountHelper domainAccountHelper;
        private readonly ISidHelper sidHelper;

        /// <summary>
        /// Initial and maximum count 1, so only one caller at a time can check the cache or run the
        /// helper fetch. WaitAsync lets waiting callers yield instead of blocking a thread.
        /// </summary>
        private readonly SemaphoreSlim domainComputerSidCacheLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Null means no cached result yet. A cached empty string counts as a result, so a device
        /// found to be not joined is not checked again.
        /// </summary>
        private string cachedDomainComputerSid;

        /// <summary>
        /// Duration in milliseconds before which fetching domain computer sid is considered failed
        /// </summary>
        public int FetchSidTaskTimeoutInMilliseconds { get; set; } = DefaultFetchSidTaskTimeoutInMilliseconds;

        public DeviceSidExtractor(
            ILogger<DeviceSidExtractor> logger,
            IRegistryManager registryManager,
            IHelper helper,
            ISidHelper sidHelper,
            IDomainAccountHelper domainAccountHelper)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(sidHelper, nameof(sidHelper));
            Enforce.NotNull(domainAccountHelper, nameof(domainAccountHelper));
            this.logger = logger;
            this.registryManager = registryManager;
            this.helper = helper;
            this.sidHelper = sidHelper;
            this.domainAccountHelper = domainAccountHelper;
        }

        /// <summary>
        /// Gets domain computer sid.
        /// </summary>
        /// <param name="cancellation">Cancellation token.</param>
        /// <exception cref="System.UnauthorizedAccessException">When calling process isn't running with SYSTEM privilege</exception>
        public async Task<string> GetDomainComputerSidAsync(CancellationToken cancellation = default(CancellationToken))
        {
            // Cancellation is checked before the privilege check, so a cancelled call throws
            // OperationCanceledException even outside SYSTEM context.
            cancellation.ThrowIfCancellationRequested();
            if (!helper.IsSystemContext)
            {
                throw new UnauthorizedAccessException($"Fetching domain computer SID requires SYSTEM context");
            }

            // Only null triggers the fallback. An empty string from the registry, meaning not
            // AD-joined, is returned directly without asking the helpers.
            string sid = GetDomainComputerSidFromRegistry();
            if (sid == null)
            {
                sid = await GetDomainComputerSidFromLsaSafeAsync(cancellation).ConfigureAwait(false);
            }
            return sid;
        }

        private string GetDomainComputerSidFromRegistry()
        {
            // Reads the binary value at DOMAIN_SID_REG_KEY. A null result means the value was not
            // found.
            byte[] registryValue = registryManager.GetValue<byte[]>(DOMAIN_SID_REG_KEY, DOMAIN_SID_VALUE_NAME);
            if (registryValue == null)
            {
                logger.LogInformation("Domain computer SID not found in registry.");
                return null;
            }

            // A present but zero-length value is taken to mean the device is not domain joined.
            if (registryValue.Length == 0)
            {
                logger.LogInformation("Failed to obtain domain computer SID as device is not AD-joined.");
                return string.Empty;
            }

            try
            {
                // Parses the SID from its binary form starting at offset 0. Malformed bytes throw,
                // and that case falls through to a null return, which sends the caller to the
                // helper fallback.
                string sid = new SecurityIdentifier(registryValue, 0).ToString();

                logger.LogInformation("Fetched domain computer SID from registry: {sid}", sid);
                return sid;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to process domain computer SID from registry value.");
            }

            return null;
        }

        private async Task<string> GetDomainComputerSidFromLsaSafeAsync(CancellationToken cancellation)
        {
            string domainComputerSid = string.Empty;
            // This wait sits before the try, so if cancellation throws here the finally block
            // never runs and never releases a slot that was not taken.
            await domainComputerSidCacheLock.WaitAsync(cancellation).ConfigureAwait(false);
            try
            {
                if (cachedDomainComputerSid != null)
                {
                    logger.LogInformation("Fetched domain computer SID from cache: {sid}", cachedDomainComputerSid);
                    return cachedDomainComputerSid;
                }
                // The fetch and the delay race each other. Both get the same token, so cancelling
                // it also ends the delay.
                Task<string> fetchSidTask = GetDomainComputerSidFromLsaAsync(cancellation);
                Task timeoutTask = Task.Delay(FetchSidTaskTimeoutInMilliseconds, cancellation);
                if (await Task.WhenAny(fetchSidTask, timeoutTask).ConfigureAwait(false) == fetchSidTask)
                {
                    domainComputerSid = await fetchSidTask.ConfigureAwait(false);
                    // The fetch won the race, so the delay is no longer needed and is passed to
                    // Forget instead of being awaited.
                    timeoutTask.Forget();
                }
                else
                {
                    // Awaiting the finished delay rethrows OperationCanceledException if it ended
                    // by cancellation. On a real timeout the empty string is returned without
                    // caching it, so the next call tries the fetch again. The finally block still
                    // releases the semaphore.
                    await timeoutTask.ConfigureAwait(false);
                    logger.LogWarning("Failed to fetch domain computer SID within timeout.");
                    domainComputerSid = string.Empty;
                    fetchSidTask.Forget();
                    return domainComputerSid;
                }
                // Whatever the fetch returned is cached, including an empty string. A null result
                // leaves the cache empty, so a later call fetches again.
                cachedDomainComputerSid = domainComputerSid;
            }
            finally
            {
                domainComputerSidCacheLock.Release();
            }
            return domainComputerSid;
        }

        /// <summary>
        /// Returns an empty string for a device that is not domain joined. Otherwise it returns the
        /// SID helper's result as-is, which may itself be null or empty.
        /// </summary>
        private async Task<string> GetDomainComputerSidFromLsaAsync(CancellationToken cancellation)
        {
            cancellation.ThrowIfCancellationRequested();
            if (!domainAccountHelper.IsDeviceDomainJoined())
            {
                logger.LogInformation("Failed to obtain domain computer SID as device is not AD-joined.");
                return string.Empty;
            }

            string domainComputerSid = await sidHelper.GetDomainComputerSidAsync(cancellation);

            if (!string.IsNullOrEmpty(domainComputerSid))
            {
                logger.LogInformation("Fetched domain computer SID from NT Account: {sid}", domainComputerSid);
            }

            return domainComputerSid;
        }
    }
}

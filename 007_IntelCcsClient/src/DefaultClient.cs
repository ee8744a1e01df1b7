/*
 * Provides the client operations. Provisioning first confirms the credentials with a token request
 * and only then stores them. Unprovisioning clears them and deletes stored data. Execution builds
 * an authenticated service from the stored parameters, fetches client settings, loads modules,
 * drops the ones the settings do not enable, runs the rest and turns the run summary into an
 * ExecutionResult. Provisioning, unprovisioning and execution all hold the injected semaphore
 * while they run. Listing modules and reading provisioning state do not take it.
 */
namespace Intel.Ccs.Client
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Intel.Ccs.Client.Abstractions;
    using Intel.Ccs.Client.Clients;
    using Intel.Ccs.Client.Core;
    using Intel.Ccs.Client.Info;
    using Intel.Ccs.Client.Modules;
    using Intel.Ccs.Client.OAuth;
    using Intel.Ccs.Client.Settings;
    using Intel.Ccs.Client.Storage;
    using Intel.Ccs.Client.Utils;
    using Intel.Ccs.Client.Wrappers;

    /// <summary>
    ///     Default Client class.
    /// </summary>
    internal class DefaultClient : IClient
    {
        private readonly IModuleResolver _moduleResolver;

        private readonly IClientStorage _clientStorage;

        private readonly IAuthenticationClientFactory _authenticationClientFactory;

        private readonly IAuthorizedClientFactory _authorizedClientFactory;

        private readonly IBearerTokenFactory _bearerTokenFactory;

        private readonly IServiceFactory _serviceFactory;

        private readonly IFileSystemStorage _fileSystemStorage;

        private readonly ISemaphoreSlimWrapper _semaphoreSlimWrapper;

        private readonly ILogger _logger;

        private readonly IModuleRunner _moduleRunner;

        private readonly IModuleControlClientFactory _moduleControlClientFactory;

        /// <summary>
        /// Matches exactly three non-empty ASCII alphanumeric segments separated by dots. For
        /// example, "ab1.C2.x" matches, while "ab1.C2" and "ab1..x" do not.
        /// </summary>
        private const string DeviceIdPattern = @"^[A-Za-z0-9]+\.[A-Za-z0-9]+\.[A-Za-z0-9]+$";

        public DefaultClient(
            IModuleResolver moduleResolver,
            IClientStorage clientStorage,
            IAuthenticationClientFactory authenticationClientFactory,
            IAuthorizedClientFactory authorizedClientFactory,
            IBearerTokenFactory bearerTokenFactory,
            IServiceFactory serviceFactory,
            IFileSystemStorage fileSystemStorage,
            ISemaphoreSlimWrapper semaphoreSlimWrapper,
            ILogger logger,
            IModuleRunner moduleRunner,
            IModuleControlClientFactory moduleControlClientFactory)
        {
            _moduleResolver = moduleResolver ?? throw new ArgumentNullException(nameof(moduleResolver));
            _clientStorage = clientStorage ?? throw new ArgumentNullException(nameof(clientStorage));
            _fileSystemStorage = fileSystemStorage ?? throw new ArgumentNullException(nameof(fileSystemStorage));
            _semaphoreSlimWrapper = semaphoreSlimWrapper ?? throw new ArgumentNullException(nameof(semaphoreSlimWrapper));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _moduleRunner = moduleRunner ?? throw new ArgumentNullException(nameof(moduleRunner));
            _moduleControlClientFactory = moduleControlClientFactory ?? throw new ArgumentNullException(nameof(moduleControlClientFactory));
            _authenticationClientFactory = authenticationClientFactory ?? throw new ArgumentNullException(nameof(authenticationClientFactory));
            _authorizedClientFactory = authorizedClientFactory ?? throw new ArgumentNullException(nameof(authorizedClientFactory));
            _bearerTokenFactory = bearerTokenFactory ?? throw new ArgumentNullException(nameof(bearerTokenFactory));
            _serviceFactory = serviceFactory ?? throw new ArgumentNullException(nameof(serviceFactory));
        }

        /// <inheritdoc />
        public IEnumerable<IModuleInfo> GetModules()
        {
            // Uses a placeholder service and dependency holder, so it does not read provisioning
            // parameters or fetch client settings.
            return _moduleResolver.GetModules(new NullService(), new RegularModuleInclusionStrategy(), new NullDependencyHolder());
        }

        /// <inheritdoc />
        public Task<bool> ProvisionAsync(ProvisioningParameters provisioningParameters, CancellationToken cancellationToken = default)
        {
            _logger.LogMessage(LogLevel.Information, "Starting ProvisionAsync", nameof(ProvisionAsync));

            // The checks up to the regex run synchronously, so a null argument or a malformed URL
            // throws straight to the caller instead of producing a faulted task.
            if (provisioningParameters == null)
            {
                throw new ArgumentNullException(nameof(provisioningParameters));
            }

            // Only absolute URLs pass this check. A relative path such as "api/v2" is logged and
            // thrown as a UriFormatException.
            if (!Uri.IsWellFormedUriString(provisioningParameters.ApiUrl, UriKind.Absolute))
            {
                _logger.LogMessage(LogLevel.Error, "Incorrect Api url format: " + provisioningParameters.ApiUrl, nameof(ProvisionAsync));
                throw new UriFormatException(provisioningParameters.ApiUrl);
            }

            // The two-second timeout bounds the match; a null DeviceId makes IsMatch throw
            // ArgumentNullException.
            var regex = new Regex(DeviceIdPattern, RegexOptions.None, TimeSpan.FromSeconds(2));
            var deviceIdFormatIsCorrect = regex.IsMatch(provisioningParameters.DeviceId);

            if (!deviceIdFormatIsCorrect)
            {
                _logger.LogMessage(LogLevel.Error, "Incorrect DeviceID format on DeviceID provided: " + provisioningParameters.DeviceId, nameof(ProvisionAsync));
                // A bad device ID returns false before the semaphore is taken or any credentials
                // are sent.
                return Task.FromResult(false);
            }

            return ProvisionAsyncInternal(provisioningParameters, cancellationToken);
        }

        private async Task<bool> ProvisionAsyncInternal(ProvisioningParameters provisioningParameters, CancellationToken cancellationToken)
        {
            // The wait happens before the try, so a cancellation during the wait propagates as an
            // exception and the finally never releases a slot it did not take.
            await _semaphoreSlimWrapper.WaitAsync(cancellationToken);

            try
            {
                var authenticationClient = _authenticationClientFactory.Create(provisioningParameters);

                var authenticationSucceess = await authenticationClient.GetTokenAsync(cancellationToken);

                if (authenticationSucceess.IsError)
                {
                    // A failed token request is thrown only to be caught below, so it is logged
                    // and the method returns false; nothing is stored.
                    throw new InvalidOperationException("The given credentials are not valid.");
                }

                // The parameters are saved only after the token request succeeds, so an earlier
                // failure leaves any previous provisioning unchanged.
                await _clientStorage.SetProvisioningParameters(provisioningParameters);
                _logger.LogMessage(LogLevel.Information, "Finished ProvisionAsync", nameof(ProvisionAsyncInternal));

                return true;
            }
            catch (Exception e)
            {
                _logger.LogException("An error occurred.", e, nameof(ProvisionAsyncInternal));
                return false;
            }
            finally
            {
                _semaphoreSlimWrapper.Release();
            }
        }

        /// <inheritdoc />
        public async Task<bool> UnprovisionAsync(CancellationToken cancellationToken = default)
        {
            _logger.LogMessage(LogLevel.Information, "Starting UnprovisionAsync", nameof(UnprovisionAsync));
            // Waiting on the semaphore keeps unprovisioning from running while an execution or
            // provisioning holds it.
            await _semaphoreSlimWrapper.WaitAsync(cancellationToken);

            try
            {
                // The stored parameters are cleared before the data is deleted. If clearing
                // throws, the deletion is skipped and the method returns false.
                _clientStorage.ClearProvisioningParameters();
                _fileSystemStorage.DeleteAllData();
                _logger.LogMessage(LogLevel.Information, "Finished UnprovisionAsync", nameof(UnprovisionAsync));
                return true;
            }
            catch (Exception e)
            {
                _logger.LogException("Failed UnprovisionAsync", e, nameof(UnprovisionAsync));
                return false;
            }
            finally
            {
                _semaphoreSlimWrapper.Release();
            }
        }

        /// <inheritdoc />
        public Task<ExecutionResult> ExecuteAsync(IExecuteParameters executeParameters, CancellationToken cancellationToken = default)
        {
            _logger.LogMessage(LogLevel.Information, "Starting ExecuteAsync", nameof(ExecuteAsync));

            if (executeParameters == null)
            {
                throw new ArgumentNullException(nameof(executeParameters));
            }

            return ExecuteAsyncInternal(executeParameters, cancellationToken);
        }

        /// <inheritdoc />
        public Task<ExecutionResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // Runs a regular execution with default parameters.
            var executeParameters = new ExecuteParameters();
            return ExecuteAsync(executeParameters, cancellationToken);
        }

        /// <inheritdoc />
        public Task<ExecutionResult> ForceExecuteAsync(ForceExecuteParameters executeParameters, CancellationToken cancellationToken = default)
        {
            _logger.LogMessage(LogLevel.Information, "Starting ForceExecuteAsync", nameof(ForceExecuteAsync));

            if (executeParameters == null)
            {
                throw new ArgumentNullException(nameof(executeParameters));
            }

            return ForceExecuteAsyncInternal(executeParameters, cancellationToken);
        }

        /// <inheritdoc />
        public Task<ExecutionResult> ForceExecuteAsync(IEnumerable<IModuleInfo> modules, CancellationToken cancellationToken = default)
        {
            if (modules == null)
            {
                throw new ArgumentNullException(nameof(modules));
            }

            // Each module ID gets default execution properties. An empty sequence yields an empty
            // parameter set, which becomes an inclusion strategy with no keys.
            var executeParameters = new ForceExecuteParameters();

            foreach (var module in modules)
            {
                executeParameters.Add(module.Id, new ModuleExecutionProperties());
            }

            return ForceExecuteAsync(executeParameters, cancellationToken);
        }

        [SuppressMessage("Major Code Smell", "S1210:\"Equals\" and the comparison operators should be overridden when implementing \"IComparable\"", Justification = "False Positive.")]
        private async Task<ExecutionResult> ForceExecuteAsyncInternal(ExecuteParameters executeParameters, CancellationToken cancellationToken)
        {
            // The force strategy is built from the parameter keys, which are module IDs. The true
            // flag marks the run as forced for the module runner.
            var moduleInclusionStrategy = new ForceModuleInclusionStrategy(executeParameters.GetKeys());
            var executionResult = await ExecuteAsyncInternal(moduleInclusionStrategy, true, cancellationToken, executeParameters);
            _logger.LogMessage(LogLevel.Information, $"Finished ForceExecuteAsync: {executionResult?.Result}", nameof(ForceExecuteAsyncInternal));

            return executionResult;
        }

        private async Task<ExecutionResult?> ExecuteAsyncInternal(IExecuteParameters executeParameters, CancellationToken cancellationToken)
        {
            // The regular strategy with isForced false is the non-forced path, in contrast to
            // ForceExecuteAsyncInternal.
            var moduleInclusionStrategy = new RegularModuleInclusionStrategy();
            var executionResult = await ExecuteAsyncInternal(moduleInclusionStrategy, false, cancellationToken, executeParameters);
            _logger.LogMessage(LogLevel.Information, $"Finished ExecuteAsync: {executionResult?.Result}", nameof(ExecuteAsyncInternal));

            return executionResult;
        }

        private async Task<ExecutionResult?> ExecuteAsyncInternal(IModuleInclusionStrategy moduleInclusionStrategy, bool isForced, CancellationToken cancellationToken, IExecuteParameters executeParameters)
        {
            // Every path below, including the early returns, releases this slot in the finally.
            await _semaphoreSlimWrapper.WaitAsync(cancellationToken);

            IDisposableService? service = null;

            try
            {
                if (!_clientStorage.IsProvisioned())
                {
                    _logger.LogMessage(LogLevel.Information, "Not provisioned. Make sure you provision before executing modules and that the executing application runs with elevated privileges.", nameof(ExecuteAsyncInternal));
                    // Returns NotProvisioned with zero delay and no module results, without
                    // contacting the server.
                    return new ExecutionResult(ExecutionResultType.NotProvisioned, TimeSpan.FromMinutes(0), new List<ModuleExecutionResult>());
                }

                // The stored parameters are chained into an authentication client, a bearer token,
                // an authorized HTTP client and then a service proxy. The same bearer token is
                // later passed to the module runner.
                var provisioningParameters = await _clientStorage.GetProvisioningParameters();
                var authenticationClient = _authenticationClientFactory.Create(provisioningParameters);
                var bearerToken = _bearerTokenFactory.Create(authenticationClient);
                var httpClientWrapper = _authorizedClientFactory.Create(bearerToken);

                // The service is assigned to the outer variable so that the finally disposes it
                // even if a later step throws.
                service = _serviceFactory.GetServiceProxy(httpClientWrapper, provisioningParameters);
                var moduleControlClient = _moduleControlClientFactory.Create(service);

                var (operationSuccess, clientSettings) = await moduleControlClient.GetClientSettingsAsync(provisioningParameters.DeviceId, cancellationToken);
                if (!operationSuccess)
                {
                    _logger.LogMessage(LogLevel.Information, "No client settings found.", nameof(ExecuteAsyncInternal));
                    // A failed settings fetch, like an empty module list below, is passed to
                    // SetExecutionResult with a null summary, which yields Failure.
                    return await SetExecutionResult(null, service, provisioningParameters.DeviceId);
                }

                if (!clientSettings.Modules.Any())
                {
                    _logger.LogMessage(LogLevel.Information, "No modules found to execute.", nameof(ExecuteAsyncInternal));
                    return await SetExecutionResult(null, service, provisioningParameters.DeviceId);
                }

                var dependencyHolder = new DependencyHolder(moduleControlClient, clientSettings, provisioningParameters);
                // The inclusion strategy decides which modules are loaded, and the dependency
                // holder hands them the control client, settings and parameters of this run.
                var loadedModules = _moduleResolver.GetModules(service, moduleInclusionStrategy, dependencyHolder);
                var enabledModules = clientSettings.Modules;
                // Drops any loaded module that clientSettings.Modules does not list, so only
                // modules the server enables reach the runner.
                var modules = loadedModules.RemoveAllDisabledModules(enabledModules).ToList();
                var moduleExecutionSummary = await _moduleRunner.ExecuteModulesAsync(modules, provisioningParameters, isForced, executeParameters, bearerToken, cancellationToken);

                return await SetExecutionResult(moduleExecutionSummary, service, provisioningParameters.DeviceId);
            }
            catch (Exception e)
            {
                _logger.LogMessage(LogLevel.Error, "An error occurred while trying to execute the modules.", nameof(ExecuteAsyncInternal));
                _logger.LogMessage(LogLevel.Information, e.Message, nameof(ExecuteAsyncInternal));
                // Any exception in the steps above becomes a Failure result with no module
                // results. Only the exception message is logged, at Information level.
                return await SetExecutionResult(null, null, null);
            }
            finally
            {
                // The semaphore is released before the service is disposed, so another queued
                // operation may start while disposal is still running.
                _semaphoreSlimWrapper.Release();
                service?.Dispose();
            }
        }

        /// <summary>
        /// Maps a run summary to the public result. A null summary gives Failure; an empty result
        /// list gives Success with zero delay; any failure gives PartialSuccess or Failure;
        /// otherwise library info is posted and Success is returned.
        /// </summary>
        private async Task<ExecutionResult> SetExecutionResult(InternalModuleExecutionSummary? moduleExecutionSummary, IService? service, string? deviceId)
        {
            var timeSpan = TimeSpan.FromSeconds(0);

            if (moduleExecutionSummary == null)
            {
                return new ExecutionResult(ExecutionResultType.Failure, timeSpan, new List<ModuleExecutionResult>());
            }

            var results = moduleExecutionSummary.ModuleExecutionResults;

            if (results.Count == 0)
            {
                return new ExecutionResult(ExecutionResultType.Success, timeSpan, results);
            }

            var failuresCount = moduleExecutionSummary.FailuresCount;

            if (failuresCount > 0)
            {
                // Example: 5 results with 2 failures give PartialSuccess; 5 failures out of 5 give
                // Failure. Either way the next execution delay stays zero and no library info is
                // posted.
                return failuresCount < results.Count ? new ExecutionResult(ExecutionResultType.PartialSuccess, timeSpan, results) : new ExecutionResult(ExecutionResultType.Failure, timeSpan, results);
            }

            // Only a run with at least one result and no failures reaches here. A failure to post
            // is logged and does not change the Success result.
            try
            {
                await PostClientLibraryInfo(service, deviceId);
            }
            catch (Exception e)
            {
                _logger.LogException("Failed to post client library info.", e, nameof(SetExecutionResult));
            }

            // The next execution delay is the summary's MinNextModuleExecution, so a caller can
            // schedule the next run from it.
            return new ExecutionResult(ExecutionResultType.Success, moduleExecutionSummary.MinNextModuleExecution, results);
        }

        private async Task PostClientLibraryInfo(IService service, string deviceId)
        {
            var modulesInfo = _moduleResolver.ModulesInfo;

            // The report holds the version of the executing assembly, the current time in Unix
            // milliseconds, and the resolver's ModulesInfo.
            var clientLibraryInfo = new ClientLibraryInfoDto
            {
                ClientLibraryVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                LastReported = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                Modules = modulesInfo
            };

            // CancellationToken.None is passed, so the caller's token cannot cancel this report
            // once it has started.
            await service.PostAsync($"api/v2/devices/{deviceId}/client-library-info/executing-version", clientLibraryInfo, CancellationToken.None);
        }

        /// <inheritdoc />
        public bool IsSystemProvisioned()
        {
            return _clientStorage.IsProvisioned();
        }

        /// <inheritdoc />
        public Task<ProvisioningData> GetSystemProvisioningDataAsync(CancellationToken cancellationToken = default)
        {
            // Runs synchronously, so an unprovisioned system throws to the caller before any task
            // is created; the semaphore is not taken.
            if (!_clientStorage.IsProvisioned())
            {
                throw new InvalidOperationException("The system is not provisioned.");
            }

            return GetSystemProvisioningDataAsyncInternal();
        }

        private async Task<ProvisioningData> GetSystemProvisioningDataAsyncInternal()
        {
            var provisioningParameters = await _clientStorage.GetProvisioningParameters();

            return new ProvisioningData
            {
                ApiUrl = provisioningParameters.ApiUrl,
                DeviceId = provisioningParameters.DeviceId
            };
        }
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using Intel.Ccs.Client;
using Intel.Ccs.Client.Discovery;
using Intel.Ccs.Client.Modules;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    /// <summary>
    /// The Intel client library (its client and its discovery) behind <see cref="IIntelClientWrapper"/>.
    /// </summary>
    public class IntelClientWrapper : IIntelClientWrapper
    {
        private readonly ILogger<IntelClientWrapper> logger;

        private readonly IClient client;

        private readonly IClientDiscovery clientDiscovery;

        /// <summary>
        /// Initializes a new instance of the <see cref="IntelClientWrapper"/> class; the library logs through <paramref name="logger"/>.
        /// </summary>
        public IntelClientWrapper(ILogger<IntelClientWrapper> logger)
        {
            Enforce.NotNull(logger, nameof(logger));
            this.logger = logger;
            var intelLogger = new IntelClientLogger(logger);
            this.client = ClientFactory.Create(intelLogger);
            this.clientDiscovery = ClientDiscoveryFactory.CreateClient(intelLogger, null);
        }

        public async Task<IntelExecutionResult> ExecuteAsync()
        {
            return ToIntelExecutionResult(await this.client.ExecuteAsync().ConfigureAwait(false));
        }

        public async Task<IntelExecutionResult> ExecuteAsync(ExecuteParameters executeParameters)
        {
            return ToIntelExecutionResult(await this.client.ExecuteAsync(executeParameters).ConfigureAwait(false));
        }

        public async Task<bool> ProvisionAsync(IntelProvisioningParameters parameter)
        {
            try
            {
                var provisioningParameters = new ProvisioningParameters
                {
                    ClientId = parameter.ClientId,
                    UserName = parameter.UserName,
                    Password = parameter.Password,
                    DeviceId = parameter.DeviceId,
                    ApiUrl = parameter.ApiUrl
                };
                return await this.client.ProvisionAsync(provisioningParameters).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ProvisionAsync));
            }

            return false;
        }

        public Task<bool> UnprovisionAsync()
        {
            return this.client.UnprovisionAsync();
        }

        public Task<string> GetJsonAsync()
        {
            return this.clientDiscovery.GetJsonAsync();
        }

        private static IntelExecutionResult ToIntelExecutionResult(ExecutionResult exeResult)
        {
            if (exeResult == null)
            {
                return null;
            }

            return new IntelExecutionResult
            {
                Result = Enum.TryParse(exeResult.Result.ToString(), out IntelExecutionResultType result) ? result : IntelExecutionResultType.NA,
                NextExecution = exeResult.NextExecution,
                ModuleExecutionResults = exeResult.ModuleExecutionResults?.Select(x => new IntelModuleExecutionResult
                {
                    ModuleId = x.ModuleId,
                    NextExecution = x.NextExecution,
                    Success = x.Success,
                    ResultDetails = x.ResultDetails,
                }).ToList()
            };
        }
    }
}

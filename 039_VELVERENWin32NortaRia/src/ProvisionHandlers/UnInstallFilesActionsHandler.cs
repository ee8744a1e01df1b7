/*
 * Undoes a product's files and actions. It loads the stored record for the product and rewrites
 * the incoming step to carry the stored payload with ExecuteUnInstall set. It then hands the step
 * to the handler registered for FileAction. If that handler succeeds, the stored record is marked
 * Reverted and saved.
 */
namespace VELVEREN.Win32.NortaRia.ProvisionHandlers
{
    using EvviNo.Hub.Win32Agent.Common.Util;
    using System;
    using System.Threading.Tasks;
    using Agent.Entity;
    using Agent.Entity.ProvisionJob.Conditions;
    using Core.Business;
    using Microsoft.Extensions.Logging;

    public class UnInstallFilesActionsHandler : IProvisionHandler
    {
        private readonly IProvisionHandlerFactory provisionHandlerFactory;
        private readonly IFilesAndActionBusiness filesAndActionsBusiness;
        private readonly ILogger<UnInstallFilesActionsHandler> logger;

        public UnInstallFilesActionsHandler(IProvisionHandlerFactory provisionHandlerFactory, IFilesAndActionBusiness filesAndActionsBusiness, ILogger<UnInstallFilesActionsHandler> logger)
        {
            Enforce.NotNull(provisionHandlerFactory, nameof(provisionHandlerFactory));
            Enforce.NotNull(filesAndActionsBusiness, nameof(filesAndActionsBusiness));

            this.provisionHandlerFactory = provisionHandlerFactory;
            this.filesAndActionsBusiness = filesAndActionsBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Changes the caller's ProvisionProduct in place: the payload, ExecuteUnInstall and
        /// ProductType are all overwritten, so the caller sees the new values afterwards.
        /// </summary>
        private async Task<ExecutionResult> UnInstallFilesAndActions(ProvisionProduct provisionJobEntity)
        {
            var executionResult = new ExecutionResult();

            try
            {
                // ProductId must be an integer string. Otherwise int.Parse throws, and the catch
                // returns a result that is not Succeeded.
                var filesAndAction = await this.filesAndActionsBusiness.SelectFilesAndActionAsync(int.Parse(provisionJobEntity.ProductId)).ConfigureAwait(false);

                provisionJobEntity.ExecuteUnInstall = true;
                // The stored payload replaces the incoming one, so the same files and actions that
                // were installed are the ones undone.
                provisionJobEntity.Payload = filesAndAction.Payload;

                // Execute
                provisionJobEntity.ProductType = ProvisionProductEnum.FileAction;
                var uninstallResult = await this.provisionHandlerFactory.CreateObject(provisionJobEntity.ProductType).ProcessCommandAsync(provisionJobEntity).ConfigureAwait(false);
                // A failed result from the FileAction handler is passed back unchanged. A null
                // result falls back to the fresh result, which is not marked Succeeded.
                if (uninstallResult == null || uninstallResult.ExecutionStatus != ExecutionStatus.Succeeded)
                {
                    return uninstallResult ?? executionResult;
                }

                // This is set only after a successful uninstall, so the caller can see from
                // ProductType that a revert took place.
                provisionJobEntity.ProductType = ProvisionProductEnum.FileActionRevert;

                filesAndAction.Status = (int)ExecutionStatus.Reverted;

                // The Reverted status is saved only after the uninstall actions succeed, so a
                // failed uninstall leaves the stored status as it was.
                await this.filesAndActionsBusiness.SaveFilesAndActionAsync(filesAndAction).ConfigureAwait(false);

                executionResult.ExecutionStatus = ExecutionStatus.Succeeded;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Unable to uninstall files and actions.");
            }
            return executionResult;
        }

        public Task<ExecutionResult> ProcessCommandAsync(ProvisionProduct provisionJobEntity)
        {
            return this.UnInstallFilesAndActions(provisionJobEntity);
        }
    }
}

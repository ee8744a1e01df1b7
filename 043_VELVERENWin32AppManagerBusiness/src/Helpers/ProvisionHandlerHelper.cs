/*
 * Runs the action requests of each product in a manifest through provision handlers and saves each
 * product's outcome to the database. The JSON overload parses a manifest with the injected
 * manifest entity and passes it to the manifest overload. That overload handles only products
 * whose IsVersionLatest is true, one at a time: first the product's actions in array order, then a
 * save of a model built from the product. Each action's ProcessResponse is stored on the action
 * itself, so the next action can decide from it whether to run. Exceptions from parsing or action
 * processing are logged and rethrown; save errors are only logged.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using Core.Business;
    using Core.Model;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Logging;

    /// <summary>
    /// Provision handler helper.
    /// </summary>
    public class ProvisionHandlerHelper : IProvisionHandlerHelper
    {
        private readonly IProductProvisionBusiness productProvisionBusiness;
        private readonly IAppManagerProvisionHandlerFactory appManagerProvisionHandlerFactory;
        private readonly IManifestEntity manifestEntity;
        private readonly ILogger<ProvisionHandlerHelper> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProvisionHandlerHelper"/> class.
        /// </summary>
        /// <param name="productProvisionBusiness">product provision statics.</param>
        /// <param name="appManagerProvisionHandlerFactory">AppManagerProvisionHandlerFactory.</param>
        /// <param name="manifestEntity"></param>
        /// <param name="logger"></param>
        public ProvisionHandlerHelper(IProductProvisionBusiness productProvisionBusiness, IAppManagerProvisionHandlerFactory appManagerProvisionHandlerFactory, IManifestEntity manifestEntity, ILogger<ProvisionHandlerHelper> logger)
        {
            this.productProvisionBusiness = productProvisionBusiness;
            this.appManagerProvisionHandlerFactory = appManagerProvisionHandlerFactory;
            this.manifestEntity = manifestEntity;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<IManifestEntity> ProcessAllProvisionsAsync(string jsonResponse)
        {
            try
            {
                // The injected entity serves only as a parser here; the manifest it returns is
                // what gets processed.
                var manifest = await this.manifestEntity.GetManifestAsync(jsonResponse).ConfigureAwait(false);

                if (manifest == null)
                {
                    return null;
                }

                return await this.ProcessAllProvisionsAsync(manifest).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error occurred during processing of packages.");
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<IManifestEntity> ProcessAllProvisionsAsync(IManifestEntity manifestEntity)
        {
            try
            {
                if (manifestEntity == null)
                {
                    return null;
                }

                // An exception from any product ends the loop, so the products after it are
                // neither processed nor saved.
                foreach (var productProvisionEntity in manifestEntity.ProductProvisionEntities)
                {
                    if (productProvisionEntity.IsVersionLatest == true)
                    {
                        await this.ProcessAllProvisionsAsync(productProvisionEntity).ConfigureAwait(false);

                        this.logger.LogDebug("Updating the database.");
                        // The save runs after the actions so the model carries this product's
                        // Success and FailureDescription.
                        await this.UpdatePackageDbAsync(productProvisionEntity).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception");
                throw;
            }

            // The same instance is returned, with its products' actions, Success and
            // FailureDescription updated in place.
            return manifestEntity;
        }

        private async Task ProcessAllProvisionsAsync(ProductProvisionEntity productProvisionEntity)
        {
            var productSuccess = true;
            var failureDescriptionBuilder = new StringBuilder();

            for (var index = 0; index < productProvisionEntity.ActionRequests.Length; index++)
            {
                var actionRequest = productProvisionEntity.ActionRequests[index];
                // An action with no resolvable handler is passed over. It is not run, its
                // ProcessResponse is left as it was, and it does not affect productSuccess.
                var handlerObject = this.appManagerProvisionHandlerFactory.CreateObject(actionRequest.ProvisionEnum);

                if (handlerObject != null)
                {
                    // The first action always runs, as it has no predecessor to depend on.
                    if (index != 0)
                    {
                        var previousActionRequest = productProvisionEntity.ActionRequests[index - 1];

                        // Example: with actions A and B, where B is OnSuccessContinue and A fails,
                        // B is not run. B gets a response carrying only a description, and the
                        // product is marked failed. A third OnSuccessContinue action would then
                        // check B's response in turn.
                        if (actionRequest.Critical == CriticalActionEnum.OnSuccessContinue && !previousActionRequest.ProcessResponse.Success)
                        {
                            productSuccess = false;
                            var description = actionRequest.ProvisionEnum.ToString() + ": " + "Continue On Success. ";
                            failureDescriptionBuilder.AppendLine(description);
                            actionRequest.ProcessResponse = new ProcessResponse { Description = description };
                            continue;
                        }

                        // An OnErrorContinue action is skipped when the previous one succeeded.
                        // The skip is no failure and passes that success on to the next action.
                        if (actionRequest.Critical == CriticalActionEnum.OnErrorContinue && previousActionRequest.ProcessResponse.Success)
                        {
                            var description = actionRequest.ProvisionEnum.ToString() + ": " + "Continue On error. ";
                            actionRequest.ProcessResponse = new ProcessResponse { Description = description, Success = true };
                            continue;
                        }
                    }

                    // Any other action runs here, including one whose Critical value matches
                    // neither case above.
                    actionRequest.ProcessResponse = await handlerObject.ProcessCommandAsync(actionRequest).ConfigureAwait(false);

                    if (!actionRequest.ProcessResponse.Success)
                    {
                        productSuccess = false;
                        // Each failure adds a line prefixed with a space, so the description lists
                        // the failed actions in order.
                        failureDescriptionBuilder.AppendLine(" " + actionRequest.ProcessResponse.Description);
                    }
                }
            }

            // True only if no action failed and none was skipped because the one before it failed.
            productProvisionEntity.Success = productSuccess;
            // Empty when nothing failed.
            productProvisionEntity.FailureDescription = failureDescriptionBuilder.ToString();
        }

        private async Task UpdatePackageDbAsync(ProductProvisionEntity productProvisionEntity)
        {
            try
            {
                // Reuses the id of the package already stored, or a new GUID when that id is null,
                // so the record keeps its existing id. Status is 0 only when Success is false,
                // otherwise 1.
                var productProvisionModel = new ProductProvisionModel
                {
                    Id = productProvisionEntity.ExistingProvisionPackage.Id ?? Guid.NewGuid().ToString(),
                    Name = productProvisionEntity.Name,
                    Version = productProvisionEntity.Version,
                    InstallType = string.Empty,
                    PackageId = productProvisionEntity.Id,
                    Paylaod = productProvisionEntity.Payload,
                    Status = productProvisionEntity.Success != false ? 1 : 0,
                    FailureDescription = productProvisionEntity.FailureDescription,
                    Description = productProvisionEntity.Description,
                    Priority = productProvisionEntity.Priority,
                };

                await this.productProvisionBusiness.SaveProductProvisionPackageAsync(productProvisionModel).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Swallowed after logging, so a failed save does not stop the remaining products.
                Log.Logger.LogError(ex, "Error occurred while updating the database for product provisioning.");
            }
        }
    }
}

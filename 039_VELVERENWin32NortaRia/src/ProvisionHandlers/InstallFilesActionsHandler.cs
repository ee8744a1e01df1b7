/*
 * Handles a files-and-actions provision step in one of two modes, chosen by the step's
 * ExecuteDetached flag. In detached mode it downloads each file listed in the payload, and it
 * passes whether the file changed to the download handler. Otherwise it runs the payload's install
 * or uninstall actions in document order. Parsers and handlers come from factories keyed by
 * ProvisionEnum. In both modes the first failing item ends the run and returns that item's
 * description as the logs. The change check compares the product's previously stored payload with
 * the new file entity, and can also compare the local file hash.
 */
namespace VELVEREN.Win32.NortaRia.ProvisionHandlers
{
    using VELVEREN.Win32.AppManagerBusiness.Helpers;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using Core.Business;
    using Agent.Entity.ProvisionJob.Conditions;
    using Microsoft.Extensions.Logging;

    public class InstallFilesActionsHandler : IProvisionHandler
    {
        private readonly IFilesAndActionBusiness filesAndActionsBusiness;
        private readonly IAppManagerProvisionHandlerFactory appManagerProvisionHandlerFactory;
        private readonly IProvisionParserFactory provisionParserFactory;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<InstallFilesActionsHandler> logger;

        public InstallFilesActionsHandler(IFilesAndActionBusiness filesAndActionsBusiness,
                                          IAppManagerProvisionHandlerFactory appManagerProvisionHandlerFactory,
                                          IProvisionParserFactory provisionParserFactory,
                                          IFileSystemWrapper fileSystemWrapper,
                                          ILogger<InstallFilesActionsHandler> logger)
        {
            Enforce.NotNull(filesAndActionsBusiness, nameof(filesAndActionsBusiness));

            this.filesAndActionsBusiness = filesAndActionsBusiness;
            this.appManagerProvisionHandlerFactory = appManagerProvisionHandlerFactory;
            this.provisionParserFactory = provisionParserFactory;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Returns a Succeeded result only when the chosen mode finishes without failure. A failed
        /// download keeps the download logs and the network-issue flag, so the caller can tell a
        /// network failure apart from other failures.
        /// </summary>
        public async Task<ExecutionResult> ProcessCommandAsync(Agent.Entity.ProvisionProduct provisionJobStep)
        {
            var executionResult = new ExecutionResult();

            try
            {
                this.logger.LogDebug("InstallFilesActionsHandler.ProcessCommandAsync()\n{Payload}", provisionJobStep.Payload);

                // A detached step only downloads files and never runs install actions. A
                // non-detached step only runs actions and never downloads.
                if (provisionJobStep.ExecuteDetached)
                {
                    var downloadResult = await this.DownloadFileAsync(provisionJobStep).ConfigureAwait(false);
                    if (downloadResult.ExecutionStatus == ExecutionStatus.Failed)
                    {
                        executionResult.Logs = downloadResult.Logs;

                        if (downloadResult.DownloadFailedFromNetworkIssue)
                        {
                            this.logger.LogError("Download failed because of network issue. Job is changed to Deferred state.");
                            executionResult.DownloadFailedFromNetworkIssue = true;
                        }

                        return executionResult;
                    }

                    executionResult.ExecutionStatus = ExecutionStatus.Succeeded;
                    return executionResult;
                }

                // ExecuteUnInstall picks whether the "uninstall" or the "install" element of the
                // payload is run.
                executionResult = await this.ExecuteInstallActionsAsync(provisionJobStep.Payload, provisionJobStep.ExecuteUnInstall).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Any exception, including malformed XML or an unknown action type thrown further
                // down, ends up here. The method then returns the result as it stood, which this
                // method has not marked Succeeded.
                this.logger.LogError(exception, "Exception processing product: {productId}", provisionJobStep.ProductId);

                return executionResult;
            }

            return executionResult;
        }

        /// <summary>
        /// Walks parms/product/files/file in document order and downloads each file through the
        /// Download handler. A payload with no such elements is treated as a successful download of
        /// nothing.
        /// </summary>
        public async Task<ExecutionResult> DownloadFileAsync(Agent.Entity.ProvisionProduct product)
        {
            this.logger.LogDebug("Downloading File. ProductName={productName}, ProductId={productId}, Payload={payload}", product.ProductName, product.ProductId, product.Payload);

            var xmlDoc = XDocument.Parse(product.Payload);
            this.logger.LogDebug("xmlDoc={xmlDoc}", xmlDoc);

            // The null-conditional chain yields null when parms, product or files is missing, so a
            // payload without those elements falls through to success.
            IEnumerable<XElement> fileNodes = xmlDoc.Element("parms")?.Element("product")?.Element("files")?.Elements("file");
            this.logger.LogDebug("fileNodes Count={count}", fileNodes?.Count());

            if (fileNodes != null && fileNodes.Count() > 0)
            {
                var parser = this.provisionParserFactory.CreateObject(ProvisionEnum.Download);

                foreach (var fileNode in fileNodes)
                {
                    this.logger.LogDebug("fileNode Name={name}, Value={value}, NodeType={nodeType}, IsEmpty={isEmpty}", fileNode.Name, fileNode.Value, fileNode.NodeType, fileNode.IsEmpty);

                    // Each file element is turned back into its own XML string, because the parser
                    // works on XML text rather than on XElement.
                    XmlReader reader = fileNode.CreateReader();
                    reader.MoveToContent();

                    var outerXml = await reader.ReadOuterXmlAsync().ConfigureAwait(false);

                    this.logger.LogDebug("outerXml={xml}", outerXml);

                    var entities = parser.ParseXml(outerXml);

                    // An element that parses to no entities fails the whole download with a fixed
                    // message, and files after it are not attempted.
                    if (entities == null || entities.Count <= 0)
                    {
                        this.logger.LogDebug("Command XML incorrect.");

                        return new ExecutionResult { Logs = "Command XML incorrect." };
                    }

                    // Only the first parsed entity is used, and it is expected to be a
                    // DownloadFileEntity.
                    var fileEntity = (DownloadFileEntity)entities[0];

                    this.logger.LogDebug("fileEntity HttpsId={httpsId}, Source={source}, Target={target}", fileEntity.HttpsId, fileEntity.Source, fileEntity.Target);

                    // The stored record for this product is looked up again for every file. Its
                    // payload is the baseline that IsFileUpdated compares against.
                    var previousFilesAndActions = await this.filesAndActionsBusiness.GetFilesAndActionsForProductAsync(product.ProductId).ConfigureAwait(false);

                    this.logger.LogDebug("previousFilesAndActions Payload={payload}, Name={name}", previousFilesAndActions?.Payload, previousFilesAndActions?.Name);

                    fileEntity.FileDownloadSources = product.FileDownloadSources;
                    // The flag tells the download handler whether the file counts as new or
                    // changed. ForceReprocess can only add to this, through the local hash check.
                    fileEntity.IsFileUpdated = this.IsFileUpdated(fileEntity, previousFilesAndActions?.Payload, product.ForceReprocess);

                    var response = await this.appManagerProvisionHandlerFactory
                        .CreateObject(ProvisionEnum.Download)
                        .ProcessCommandAsync(fileEntity)
                        .ConfigureAwait(false);

                    this.logger.LogDebug("response Success={success}", response.Success);

                    // The first failed download stops the loop. DownloadFailedNetworkIssue is
                    // copied so that ProcessCommandAsync can report it.
                    if (!response.Success)
                    {
                        if (response.DownloadFailedNetworkIssue)
                        {
                            return new ExecutionResult
                            {
                                Logs = response.Description,
                                DownloadFailedFromNetworkIssue = true
                            };
                        }

                        return new ExecutionResult { Logs = response.Description };
                    }
                }
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Succeeded };
        }

        /// <summary>
        /// Runs each action element under the install or uninstall node in document order. The
        /// action's "type" attribute selects both the parser and the handler.
        /// </summary>
        private async Task<ExecutionResult> ExecuteInstallActionsAsync(string payload, bool executeUnistall)
        {
            this.logger.LogDebug("Executing Install Actions. Payload {payload} ExecuteUnistall {executeUnistall}", payload, executeUnistall);

            var xmlDoc = XDocument.Parse(payload);

            var installOrUnistall = executeUnistall ? "uninstall" : "install";

            var installNode = xmlDoc.Element("parms")?.Element("product")?.Element(installOrUnistall);

            // A payload with no install or uninstall section counts as success, as does one whose
            // section has no action elements.
            if (installNode == null)
            {
                this.logger.LogDebug("No files in payload. payload: {payload} ExecuteUnistall {executeUnistall}", payload, executeUnistall);
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Succeeded };
            }

            var actionElements = installNode.Elements("action");

            if (!actionElements.Any())
            {
                this.logger.LogDebug("No action nodes. payload: {payload} ExecuteUninstall {executeUninstall}, count: {count}", payload, executeUnistall, actionElements.Count());
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Succeeded };
            }

            foreach (var actionElement in actionElements)
            {
                // Enum.Parse is case-sensitive and needs an exact ProvisionEnum name, for example
                // type="Download". A missing attribute or an unknown name throws, and the
                // exception is caught in ProcessCommandAsync.
                var provisionActionEnumName = actionElement.Attribute("type").Value;
                var provisionActionEnum = (ProvisionEnum)Enum.Parse(typeof(ProvisionEnum), provisionActionEnumName);

                var parser = this.provisionParserFactory.CreateObject(provisionActionEnum);

                var reader = actionElement.CreateReader();
                reader.MoveToContent();

                var entities = parser.ParseXml(await reader.ReadOuterXmlAsync().ConfigureAwait(false));

                var handler = this.appManagerProvisionHandlerFactory.CreateObject(provisionActionEnum);

                // When the factory returns no handler for the type, that action's entities are
                // skipped without failing the run.
                if (handler != null)
                {
                    foreach (BaseProvisionEntity entity in entities)
                    {
                        var response = await handler.ProcessCommandAsync(entity).ConfigureAwait(false);

                        // The first failing entity aborts the remaining entities and actions, and
                        // its description becomes the logs.
                        if (!response.Success)
                        {
                            return new ExecutionResult { Logs = response.Description };
                        }
                    }
                }
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Succeeded };
        }

        private bool IsFileUpdated(DownloadFileEntity fileEntity, string payload, bool forceReprocess)
        {
            // The && binds tighter than the ||, so the result is server-changed OR (forceReprocess
            // AND local-hash-changed). For example, an unchanged server file with ForceReprocess
            // set is still reported as updated if the local hash differs.
            return this.IsFileUpdatedInServer(fileEntity, payload) || forceReprocess && this.IsLocalFileHashChanged(fileEntity);
        }

        /// <summary>
        /// File is considered as updated when previousPayload different from latest payload
        /// </summary>
        /// <param name="fileEntity">Latest file action entity payload</param>
        /// <param name="payload">Previous file action payload</param>
        /// <returns>Returns true when file is updated. Otherwise return false.</returns>
        private bool IsFileUpdatedInServer(DownloadFileEntity fileEntity, string payload)
        {
            // The default is true: with no previous payload, or no previous file with the same
            // dst, the file is treated as updated.
            var isFileUpdated = true;

            if (string.IsNullOrEmpty(payload))
            {
                return isFileUpdated;
            }

            var xmlDoc = XDocument.Parse(payload);

            var fileNodes = xmlDoc?.Element("parms")?.Element("product")?.Element("files")?.Elements("file");

            foreach (var fileNode in fileNodes ?? Enumerable.Empty<XElement>())
            {
                string destinationPath = fileNode.Attribute("dst")?.Value;

                // If destination path is not null and equals latest fileEntity target path
                // Check for file hash then file version
                if (destinationPath != null && destinationPath.Equals(fileEntity.Target))
                {
                    var previousPayloadFileHash = fileNode.Attribute("filehash")?.Value;
                    var previousPayloadFileVersion = fileNode.Attribute("fileversion")?.Value;

                    // A stored file hash takes precedence. Only when it is absent is fileversion
                    // compared, and if both are absent the file counts as updated. For example,
                    // with no stored hash and stored version "1.0", a new version "1.1" gives
                    // true, while "1.0" gives false.
                    if (string.IsNullOrEmpty(previousPayloadFileHash))
                    {
                        isFileUpdated = string.IsNullOrEmpty(previousPayloadFileVersion) || !previousPayloadFileVersion.Equals(fileEntity.FileVersion);
                    }
                    else
                    {
                        isFileUpdated = !previousPayloadFileHash.Equals(fileEntity.FileHash);
                    }
                }
            }

            return isFileUpdated;
        }

        private bool IsLocalFileHashChanged(DownloadFileEntity fileEntity)
        {
            var localFileHash = this.fileSystemWrapper.GetFileHash(fileEntity.Target);

            // A null hash from the wrapper counts as changed. The comparison is exact, so hashes
            // that differ only in letter case count as different.
            return localFileHash == null || !localFileHash.Equals(fileEntity.FileHash);
        }
    }
}

/*
 * Drives one provisioning round with the server. It fetches the command JSON from a per-device
 * URL, has it parsed or processed into a manifest, posts an XML acknowledgment describing each
 * action's outcome, and requests a warm boot when any action asked for a restart. The static
 * HiddenMode flag is read during manifest parsing, and GetManifestAsync resets it to false after
 * each fetch. The GET and the POST both use the same processor URL, built by inserting the device
 * id into the configured application manager URL.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Unified.Handlers;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.AppManagerBusiness
{
    public class RequestHandler
    {
        private readonly IAppManagerProvisionHandlerFactory appManagerProvisionHandlerFactory;
        private readonly IProvisionHandlerHelper provisionHandlerHelper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IManifestEntity manifestEntity;
        private readonly ILogger<RequestHandler> logger;

        public RequestHandler(IAppManagerProvisionHandlerFactory appManagerProvisionHandlerFactory,
            IProvisionHandlerHelper provisionHandlerHelper,
            IUnifiedHandler unifiedHandler,
            IManifestEntity manifestEntity,
            ILogger<RequestHandler> logger)
        {
            this.appManagerProvisionHandlerFactory = appManagerProvisionHandlerFactory;
            this.provisionHandlerHelper = provisionHandlerHelper;
            this.unifiedHandler = unifiedHandler;
            this.manifestEntity = manifestEntity;
            this.logger = logger;
        }

        /// <summary>
        /// Hidden Mode
        /// </summary>
        public static bool HiddenMode { get; set; } = false;
        
        /// <summary>
        /// Fetch the command from the server and parse it into a manifest.
        /// </summary>
        public async Task<IManifestEntity> GetManifestAsync()
        {
            string jsonString = await GetCommandAsync().ConfigureAwait(false);
            // HiddenMode is cleared after the fetch and before parsing, so the parse never sees a
            // value set before this call. A failed fetch hands a null string on to the parse.
            HiddenMode = false;
            return await manifestEntity.GetManifestAsync(jsonString).ConfigureAwait(false);
        }

        /// <summary>
        /// Process the request.
        /// </summary>
        public async Task<bool> ProcessRequestAsync(IManifestEntity manifestEntity)
        {
            try
            {
                // A null manifest means nothing has been fetched yet, so the command is fetched
                // here and processed from raw JSON; otherwise the already parsed manifest is
                // processed.
                if (manifestEntity == null)
                {
                    string jsonString = await GetCommandAsync().ConfigureAwait(false);
                    manifestEntity = await provisionHandlerHelper.ProcessAllProvisionsAsync(jsonString).ConfigureAwait(false);
                } 
                else 
                {
                    manifestEntity = await provisionHandlerHelper.ProcessAllProvisionsAsync(manifestEntity).ConfigureAwait(false);
                }

                // Processing can yield null, in which case no acknowledgment is posted and no
                // restart is requested.
                if (manifestEntity == null)
                {
                    return false;
                }

                //build and send acknowledgment message.
                var ackMessage = this.GetAckMessage(manifestEntity, out var needsRestart);
                // The acknowledgment goes to the same device-specific URL that the command was
                // fetched from.
                string ackUrl = await GetProcessorUrlAsync().ConfigureAwait(false);
                // The response body is ignored, and PostAsync does not throw on an error status,
                // so only a failed request stops the method here.
                await PostRequestAsync(ackUrl, ackMessage).ConfigureAwait(false);
            
                // Manage Warm Boot
                if (needsRestart)
                {
                    // The warm boot is requested only after the acknowledgment has been posted, so
                    // the server receives the results before the restart handler runs.
                    await appManagerProvisionHandlerFactory.CreateObject(ProvisionEnum.WarmBoot)
                        .ProcessCommandAsync(new WarmBootEntity()
                        {
                            RestartNow = true
                        }).ConfigureAwait(false);
                }
                logger.LogInformation("Command executed successfully.");
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return false;
            }
        }

        /// <summary>
        /// Build the Ack message.
        /// </summary>
        private string GetAckMessage(IManifestEntity manifestEntity, out bool needsRestart)
        {
            // The message is a status root holding one product element for each action of each
            // product whose IsVersionLatest is true. For example, a current product with two
            // actions adds two product elements that share its name, version and id.
            needsRestart = false;
            StringBuilder stringbuilder = new StringBuilder("<status>");  

            foreach (var provisionItem in manifestEntity.ProductProvisionEntities)
            {
                //If Provision is not latest then do not need to provide acknowledgment
                if (!provisionItem.IsVersionLatest)
                    continue;

                // Skipped products also cannot request a restart, because needsRestart is set only
                // inside GetProducts.
                GetProducts(provisionItem, stringbuilder, ref needsRestart);
            }
            stringbuilder.Append("</status>");

            Log.Logger.LogInformation("Acknowledgment : {stringbuilder}", stringbuilder);
            return stringbuilder.ToString();
        }

        /// <summary>
        /// Stores product information.
        /// </summary>
        private void GetProducts(ProductProvisionEntity productProvision, StringBuilder stringbuilder, ref bool needsRestart)
        {
            // One product element is written per action, not per product; each one repeats the
            // product's escaped name and version and its numeric id.
            foreach (var actionRequest in productProvision.ActionRequests)
            {
                // Name and version are XML-escaped before they are inserted as attribute values.
                stringbuilder.Append("<product   name=\"" + SecurityElement.Escape(Convert.ToString(productProvision.Name)) +
                                     "\" version=\""      + SecurityElement.Escape(Convert.ToString(productProvision.Version)) +
                                     "\" id=\""           + productProvision.Id.ToString() +
                                     "\" >");
               
                // A missing response counts as a failure, with the text UnKnown.
                if (actionRequest.ProcessResponse == null || !actionRequest.ProcessResponse.Success)
                {
                    var errorDesciption = actionRequest.ProcessResponse == null
                        ? "UnKnown"
                        : actionRequest.ProcessResponse.Description;
                    // CRLF pairs are removed before the text is placed inside the CDATA section; a
                    // lone \r or \n is kept.
                    errorDesciption = errorDesciption.Replace("\r\n", string.Empty);

                    // The error code is always 1. A successful action gets no error element, so an
                    // empty product element marks success.
                    stringbuilder.Append("<error version=\"1.0\"><code>" +
                                         1.ToString() + "</code> <text><![CDATA["
                                         + errorDesciption + "]]></text>");
                    stringbuilder.Append(" </error>");
                }

                // A restart is requested for any action whose response sets NeedsRestart, whether
                // or not that action succeeded.
                if (actionRequest.ProcessResponse != null && actionRequest.ProcessResponse.NeedsRestart)
                {
                    needsRestart = true;
                }

                stringbuilder.Append("</product>");
            }
        }

        /// <summary>
        /// Try to call GET request from Processor for GET
        /// </summary>
        /// <returns>XML String</returns>
        private async Task<string?> GetCommandAsync()
        {
            // Any failure while building the URL or during the GET is logged and becomes a null
            // result. This includes a non-success HTTP status, which GetStringAsync raises as an
            // exception.
            try
            {
                string commandProcessingUrl = await GetProcessorUrlAsync().ConfigureAwait(false);
                
                logger.LogInformation("Command Processing URL : {processorUrl}", commandProcessingUrl);

                string responseString = await GetRequestAsync(commandProcessingUrl).ConfigureAwait(false);

                logger.LogInformation("Response from the server : {responseString}", responseString);

                return responseString;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return null;
            }
        }

        /// <summary>
        /// Fetch the Processor URL to preform GET/POST request to server.
        /// </summary>
        private async Task<string> GetProcessorUrlAsync()
        {
            // The configured URL's {DEVICE_ID} placeholder is replaced by the device UDID; a URL
            // without the placeholder is used unchanged.
            string processorURLNew = Utility.GetApplicationManagerUrl();
            string deviceGuid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
            return processorURLNew.Replace("{DEVICE_ID}", deviceGuid);
        }

        /// <summary>
        /// Http Get Request Implementation
        /// </summary>
        public static async Task<string> GetRequestAsync(string getUrl)
        {
            using HttpClient httpClient = new HttpClient();
            // A new HttpClient is created and disposed on every call, and GetStringAsync throws
            // when the status is not a success.
            return await httpClient.GetStringAsync(getUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Http Post Request Implementation
        /// </summary>
        public static async Task<string> PostRequestAsync(string postUrl, string content)
        {
            using HttpClient httpClient = new HttpClient();
            StringContent stringContent = new StringContent(content, Encoding.UTF8, "text/xml");
            // The body is read and returned whatever the status code is, because PostAsync only
            // throws when the request itself fails.
            var response = await httpClient.PostAsync(postUrl, stringContent).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    }
}

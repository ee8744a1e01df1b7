/*
 * Builds SyncML Exec commands that create MDM_AppInstallJob jobs to add or remove web clips from a
 * profile's payload settings. Install emits one Exec per payload whose PayloadType marks it as a
 * managed web clip, while remove uses only the first such payload and wraps its Exec in an Atomic
 * block before handing it to ProfileBaseCommandProcessor.FormatPayload. Both generate methods
 * first store the context's CommandPrefix in an instance field, which GetTransactionIdentifier
 * then reads to build every CmdID, so that field must be set before any identifier is requested.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System.Linq;
    using System.Text;
    using System.Text.Encodings.Web;
    using LanvaRen.UEM.SyncML.Generator.Implementations;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
    using LanvaRen.UEM.SyncML.Generator.SyncML;
    using LanvaRen.UEM.SyncML.Generator.Xsd;

    /// <summary>
    /// Used to generate the webclip profile payload
    /// </summary>
    public class WebclipPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Command to remove Web Clip profile
        /// </summary>
        public const string CommandToRemoveWebClipProfile = "<CmdID>{0}</CmdID><Item><Target><LocURI>./cimv2/MDM_AppInstallJob/MDM_AppInstallJob.JobID=%22{1}%22/Exec=CreateJob</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">chr</Format><Type xmlns=\"syncml:metinf\">text/plain</Type></Meta><Data>JobData={2}</Data></Item>";

        /// <summary>
        /// Command to push Web Clip profile 
        /// </summary>
        public const string CommandToPushWebClipProfile = "<CmdID>{0}</CmdID><Item><Target><LocURI>{1}</LocURI></Target><Meta><Format xmlns=\"syncml:metinf\">chr</Format><Type xmlns=\"syncml:metinf\">text/plain</Type></Meta><Data>JobData={2}</Data></Item>";

        /// <summary>
        /// Prefix to Push Web clips 
        /// </summary>
        public const string PrefixToPushWebClips = @"./cimv2/MDM_AppInstallJob/MDM_AppInstallJob.JobID=%22{0}%22/Exec=CreateJob";

        /// <summary>
        /// Data to Push Web Clips 
        /// </summary>
        public const string DataToPushWebClips = @"<AppInstallJob id=""{0}""><WebApplication PackageFullName=""{1}"" ActionType=""{2}"" DeploymentOptions=""{3}"" IsBundle=""false""><ContentURLList><ContentURL>{4}</ContentURL></ContentURLList><FrameworkDependencies/></WebApplication></AppInstallJob>";

        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// Holds the command prefix of the most recent generate call; it is overwritten at the
        /// start of each call and read by GetTransactionIdentifier.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebclipPayloadGenerator"/> class.
        /// </summary>
        /// <param name="transactionProvider">Transaction provider to generate unique transaction ids.</param>
        public WebclipPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // Without an injected provider, a default TransactionProvider supplies the
            // identifiers.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <inheritdoc />
        public bool IsRemovePayloadCacheable => true;

        /// <inheritdoc />
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Set before any identifier is requested so that every CmdID in this payload carries
            // this context's prefix.
            this.commandPattern = profileContextData.CommandPrefix;
            var profileId = profileContextData.ProfilePayloadSettings.ProfileId;
            var webclipCsp = new StringBuilder();
            var payloads = from payload in profileContextData.ProfilePayloadSettings.ProfilePayload
                           where payload["PayloadType"] == "com.lanvaren.winrt.webClip.managed"
                           select payload;

            //// Generating a CSP command for each and every web clip object.
            foreach (var item in payloads)
            {
                // A web clip without a URL or Label entry keeps an empty string for it in the job
                // XML.
                var url = string.Empty;
                var label = string.Empty;

                // Each entry is scanned, so if a key appears more than once, the last value wins.
                foreach (var values in item)
                {
                    if (values.Key.Equals("URL"))
                    {
                        url = HtmlEncoder.Default.Encode(values.Value);
                    }
                    else if (values.Key.Equals("Label"))
                    {
                        label = HtmlEncoder.Default.Encode(values.Value);
                    }
                }

                var transactionIdentifier = this.GetTransactionIdentifier();
                // ActionType 1 with DeploymentOptions 1 is used for install; the label fills
                // PackageFullName and the profile id is the job id.
                var dataToPushWebClips = string.Format(DataToPushWebClips, profileId, label, 1, 1, url);
                // The whole job XML is encoded again so it can sit as text inside the Data
                // element; the URL and label were already encoded once above.
                var encodedDataToPushWebClips = HtmlEncoder.Default.Encode(dataToPushWebClips);

                webclipCsp.Append(SyncMLTemplate.ExecCmdStartTag);
                // The JobID is "WC_" plus the profile id, the same job id the remove command
                // targets.
                webclipCsp.Append(string.Format(
                    CommandToPushWebClipProfile,
                    transactionIdentifier,
                    string.Format(PrefixToPushWebClips, "WC_" + profileId),
                    encodedDataToPushWebClips));

                webclipCsp.Append(SyncMLTemplate.ExecCmdEndTag);
            }

            return webclipCsp.ToString();
        }

        /// <inheritdoc />
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            this.commandPattern = profileContextData.CommandPrefix;
            var profileId = profileContextData.ProfilePayloadSettings.ProfileId;
            var label = string.Empty;
            var url = string.Empty;
            // First throws if no payload has the web clip PayloadType, and any further web clip
            // payloads are ignored.
            var webclipPayload = profileContextData.ProfilePayloadSettings.ProfilePayload.First(x => x["PayloadType"] == "com.lanvaren.winrt.webClip.managed");

            if (webclipPayload.ContainsKey("URL"))
            {
                url = HtmlEncoder.Default.Encode(webclipPayload["URL"]);
            }

            if (webclipPayload.ContainsKey("Label"))
            {
                label = HtmlEncoder.Default.Encode(webclipPayload["Label"]);
            }

            // Same job XML as install, but with ActionType 2 to request removal.
            var payloadToRemove = string.Format(DataToPushWebClips, profileId, label, 2, 1, url);
            var encodedPayloadToRemove = HtmlEncoder.Default.Encode(payloadToRemove);

            var webclipRemovePayload = new StringBuilder();
            webclipRemovePayload.Append(SyncMLTemplate.ExecCmdStartTag);
            webclipRemovePayload.Append(
                string.Format(CommandToRemoveWebClipProfile, this.GetTransactionIdentifier(), "WC_" + profileId, encodedPayloadToRemove));

            webclipRemovePayload.Append(SyncMLTemplate.ExecCmdEndTag);
            // The Atomic's own CmdID is requested after the inner Exec's, so the two identifiers
            // are taken in that order.
            var response = "<Atomic><CmdID>" + this.GetTransactionIdentifier() + "</CmdID>" + webclipRemovePayload + "</Atomic>";
            return ProfileBaseCommandProcessor.FormatPayload(response);
        }

        /// <summary>
        /// Prefixes the provider's identifier with the stored command pattern when one is set; for
        /// example, a pattern of "3" and a provider value of "7" give "3.7", while an empty pattern
        /// returns "7" unchanged.
        /// </summary>
        private string GetTransactionIdentifier()
        {
            if (!string.IsNullOrEmpty(this.commandPattern))
            {
                return string.Format("{0}.{1}", this.commandPattern, this.transactionProvider.GetTransactionIdentifier);
            }

            return this.transactionProvider.GetTransactionIdentifier;
        }
    }
}

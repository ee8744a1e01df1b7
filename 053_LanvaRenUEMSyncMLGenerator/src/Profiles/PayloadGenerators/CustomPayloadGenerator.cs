namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using LanvaRen.UEM.SyncML.Generator.Implementations;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;

    /// <summary>
    /// Sends the SyncML an administrator wrote into a custom settings payload: InstallSettings
    /// (or CustomSettings when that is empty) on install, RemoveSettings on removal. Every CmdID
    /// in it is replaced with a new transaction identifier carrying the command prefix, so the
    /// commands stay unique within the profile.
    /// </summary>
    public class CustomPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        private const string CustomSettingsPayloadType = "com.lanvaren.winrt.customsettings";

        private static readonly Regex CmdIdElement = new Regex("<CmdID>[^<]*</CmdID>");

        private readonly ITransactionProvider transactionProvider;

        private string commandPattern = string.Empty;

        public CustomPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// The remove payload comes from the profile alone, so it can be cached.
        /// </summary>
        public bool IsRemovePayloadCacheable => true;

        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            return this.GeneratePayload(profileContextData, "InstallSettings", "CustomSettings");
        }

        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            return this.GeneratePayload(profileContextData, "RemoveSettings", null);
        }

        private string GeneratePayload(ProfileContext profileContextData, string settingKey, string fallbackKey)
        {
            this.commandPattern = profileContextData.CommandPrefix;
            var payload = new StringBuilder();
            foreach (var payloadGroup in profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == CustomSettingsPayloadType))
            {
                payloadGroup.TryGetValue(settingKey, out string syncMl);
                if (string.IsNullOrWhiteSpace(syncMl) && fallbackKey != null)
                {
                    payloadGroup.TryGetValue(fallbackKey, out syncMl);
                }

                if (!string.IsNullOrWhiteSpace(syncMl))
                {
                    payload.Append(CmdIdElement.Replace(syncMl, m => $"<CmdID>{this.GetTransactionIdentifier()}</CmdID>"));
                }
            }

            return payload.ToString();
        }

        private string GetTransactionIdentifier()
        {
            return string.IsNullOrEmpty(this.commandPattern)
                ? this.transactionProvider.GetTransactionIdentifier
                : $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";
        }
    }
}

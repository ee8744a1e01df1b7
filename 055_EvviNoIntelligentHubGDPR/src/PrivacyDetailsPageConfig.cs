/*
 * Holds the privacy details page content and derives a version hash from it. The constructor fills
 * the data-collection list with seven fixed entries and leaves the permissions list empty. The
 * employer policy URL is read from and written to the app settings rather than kept here.
 * GetVersionHash serializes the whole object to JSON, so a change to any entry, the list order or
 * either URL gives a different hash.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.GDPR.Enums;
using EvviNo.IntelligentHub.GDPR.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.GDPR
{
    public class PrivacyDetailsPageConfig : IPrivacyDetailsPageConfig
    {
        public List<IPrivacyDetailsItemContent> AppPermissions { get; set; }

        public List<IPrivacyDetailsItemContent> DataCollectionSummary { get; set; }

        public string MdmDataUrl { get; set; }

        /// <summary>
        /// There is no backing field: each get reads the app settings, so the hash reflects the URL
        /// current at the moment GetVersionHash runs.
        /// </summary>
        public string EmployerPrivacyPolicyUrl
        {
            get { return AppSettings.EmployerPrivacyPolicyUrl; }
            set { AppSettings.EmployerPrivacyPolicyUrl = value; }
        }

        private IAppSettings AppSettings { get; }

        public string GetVersionHash()
        {
            // Json.NET serializes public properties by default. The private AppSettings is
            // therefore left out, and the two lists, MdmDataUrl and EmployerPrivacyPolicyUrl make
            // up the hashed text.
            string fullConfigurationJson = JsonConvert.SerializeObject(this);
            byte[] fullConfigurationBytes = Encoding.UTF8.GetBytes(fullConfigurationJson);
            byte[] shaHashFullConfiguration;
            using (SHA256 sha256 = SHA256.Create())
            {
                shaHashFullConfiguration = sha256.ComputeHash(fullConfigurationBytes);
            }
            StringBuilder stringBuilder = new StringBuilder();
            // Each of the 32 hash bytes becomes two uppercase hex digits (0x0A becomes "0A"),
            // giving a 64-character string.
            foreach (byte b in shaHashFullConfiguration)
            {
                stringBuilder.AppendFormat("{0:X2}", b);
            }
            return stringBuilder.ToString();
        }

        public PrivacyDetailsPageConfig(IAppSettings appSettings)
        {
            Validator.ValidateObject(appSettings, nameof(appSettings));

            AppSettings = appSettings;

            AppPermissions = new List<IPrivacyDetailsItemContent>();
            DataCollectionSummary = new List<IPrivacyDetailsItemContent>();

            // The order of these additions is part of the serialized JSON and therefore of the
            // version hash.
            DataCollectionSummary.Add(new PrivacyDetailsItemContent(AdditionalInformationType.DeviceHardware));
            DataCollectionSummary.Add(new PrivacyDetailsItemContent(AdditionalInformationType.UserInformation));
            DataCollectionSummary.Add(new PrivacyDetailsItemContent(AdditionalInformationType.AppInformation));
            DataCollectionSummary.Add(new PrivacyDetailsItemContent(AdditionalInformationType.Diagnostics));
            DataCollectionSummary.Add(new PrivacyDetailsItemContent(AdditionalInformationType.DigitalEmployeeExperience));
            DataCollectionSummary.Add(new PrivacyDetailsItemContent(AdditionalInformationType.IntelDeviceHealth));
            DataCollectionSummary.Add(new PrivacyDetailsItemContent(AdditionalInformationType.ChipToCloud));
            MdmDataUrl = string.Empty;
        }
    }
}

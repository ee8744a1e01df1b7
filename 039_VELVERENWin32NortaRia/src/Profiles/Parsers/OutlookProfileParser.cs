/*
 * Maps a payload's DomainName, EmailAddress and MailServer settings onto an OutlookProfileEntity
 * and adds fixed values for the remaining template fields. Only ParseXml does any work;
 * GetProfileEntityFromDictionary returns null.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.NortaRia.Profiles.Parsers
{
    /// <summary>
    /// OutlookProfileParser - Class to Parse Outlook Profile.
    /// </summary>
    public class OutlookProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;
        private readonly ILogger<OutlookProfileParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlookProfileParser"/> class.
        /// </summary>
        /// <param name="parserHelper">Parser Helper.</param>
        /// <param name="logger">Logger.</param>
        public OutlookProfileParser(IParserHelper parserHelper, ILogger<OutlookProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            OutlookProfileEntity outlookProfileEntity = new ();
            try
            {
                // The settings come from IParserHelper, and any exception while fetching or
                // mapping them is logged and rethrown.
                IDictionary<string, string> boundaryInformation = this.parserHelper.GetProfileSettings(characteristic.Payload);
                string value;

                // These constants fill the template keys DefaultAccount, DefaultProfile,
                // DefaultStore and ProfileName. "Service1" is the same text as the [Service1]
                // section name that the handler searches for in the template.
                outlookProfileEntity.DefaultAccount = "true";
                outlookProfileEntity.DefaultProfile = "Yes";
                outlookProfileEntity.DefaultStore = "Service1";
                outlookProfileEntity.ProfileName = "DefaultServer";
                // TryGetValue sets value to null when the key is absent, so a missing setting
                // leaves its property null instead of throwing. The same variable is reused for
                // each lookup.
                boundaryInformation.TryGetValue("DomainName", out value);
                outlookProfileEntity.AccountName = value;
                boundaryInformation.TryGetValue("EmailAddress", out value);
                outlookProfileEntity.MailBoxName = value;
                boundaryInformation.TryGetValue("MailServer", out value);
                outlookProfileEntity.HomeServer = value;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to parse outlook profile.");
                throw;
            }

            return outlookProfileEntity;
        }

        /// <inheritdoc/>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            // not required at this time.
            return null;
        }
    }
}

/*
 * Turns a lockdown payload into an AwServiceLockDownProfileEntity. ParseXml asks IParserHelper for
 * the payload's key-value settings and hands them to GetProfileEntityFromDictionary, which
 * requires a boolean LockDownAwService entry. An error from either step is logged and rethrown to
 * the caller.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.NortaRia.Profiles.Parsers
{
    /// <summary>
    /// AwServiceLockDownProfileParser - Class to Parse AwService Lockdown Profile.
    /// </summary>
    public class AwServiceLockDownProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;
        private readonly ILogger<AwServiceLockDownProfileParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AwServiceLockDownProfileParser"/> class.
        /// </summary>
        /// <param name="parserHelper">Parser Helper.</param>
        /// <param name="logger">Logger.</param>
        public AwServiceLockDownProfileParser(IParserHelper parserHelper, ILogger<AwServiceLockDownProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets the profile entity from dictionary.
        /// </summary>
        /// <param name="dictionary">Dictionary.</param>
        /// <returns>AwServiceLockDownProfileEntity.</returns>
        /// <exception cref="ArgumentException">Invalid value for LockDownAwService Key.</exception>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            // The indexer requires the key, so a missing LockDownAwService throws
            // KeyNotFoundException before any parsing happens. bool.TryParse accepts "true" or
            // "false" in any letter case, so "True" parses while "1" or "yes" fails.
            if (!bool.TryParse(dictionary["LockDownAwService"], out bool lockDownAwService))
            {
                // The message repeats the rejected raw value, for example "... Invalid value for
                // LockDownAwService - yes."
                throw new ArgumentException($"LockDownAwService Custom Profile Payload Parsing failed. Invalid value for LockDownAwService - {dictionary["LockDownAwService"]}.");
            }

            // The parsed value is stored unchanged as RevokeAwServiceAccess, and the handler later
            // inverts it before setting service permissions.
            AwServiceLockDownProfileEntity awServiceLockDownEntity = new ()
            {
                RevokeAwServiceAccess = lockDownAwService,
            };

            return awServiceLockDownEntity;
        }

        /// <summary>
        /// ParseXml.
        /// </summary>
        /// <param name="characteristic">Characteristic.</param>
        /// <returns>BaseProfileEntity.</returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                IDictionary<string, string> dictionary = this.parserHelper.GetProfileSettings(characteristic.Payload);
                return this.GetProfileEntityFromDictionary(dictionary);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to parse AwService Lockdown Profile");
                // A bare throw keeps the original stack trace, so the caller receives the same
                // exception that was just logged.
                throw;
            }
        }
    }
}

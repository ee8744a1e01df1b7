/*
 * Describes one profile for GetProvisioningXml: identity, version, removal and context settings,
 * creation time, and the list of payload dictionaries that become characteristics.
 */
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    public class ProfilePayloadEntity
    {
        public string Name { get; set; }

        public Guid ProfileUuid { get; set; }

        public string ProfileUniqueKey { get; set; }

        public string Version { get; set; }

        public bool AllowRemoval { get; set; }

        public int ProfileTarget { get; set; }

        public string CreatedOn { get; set; }

        public ProfileExecutionContext ProfileContext { get; set; }

        /// <summary>
        /// Each dictionary needs a PayloadType entry.
        /// </summary>
        public List<Dictionary<string, string>> PayloadList { get; set; }

        public bool LoadedOnlyDeviceContext { get; set; }
    }
}

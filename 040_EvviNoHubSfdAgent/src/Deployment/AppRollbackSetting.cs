/*
 * Plain holder that pairs a rollback user SID and app ID with an install user SID and app ID.
 */
using System;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class AppRollbackSetting
    {
        public string RollbackUserSid { get; set; }

        public Guid RollbackAppId { get; set; }

        public string InstallUserSid { get; set; }

        public Guid InstallAppId { get; set; }
    }
}

/*
 * Metadata string for one profile and user SID, with the time it was created; excluded from code
 * coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Core.Model
{
    [ExcludeFromCodeCoverage]
    public class ProfileMetadataModel
    {
        public Guid ProfileUuid { get; set;}

        public string UserSid { get; set;}

        public string Metadata { get; set;}

        public DateTime CreatedDateTime { get; set;}
    }
}

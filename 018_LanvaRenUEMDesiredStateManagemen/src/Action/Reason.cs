/*
 * Carries an error message and metadata text, both plain strings that may stay null.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Action
{
    [ExcludeFromCodeCoverage]
    public class Reason
    {
        public string ErrorMessage { get; set; }
        public string MetaData { get; set; }
    }
}

/*
 * Condition that adds only an encrypted flag to the base condition fields.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public class EncryptionCondition : BaseCondition
    {
        public bool Encrypted { get; set; }
    }
}

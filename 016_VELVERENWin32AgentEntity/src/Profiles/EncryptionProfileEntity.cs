/*
 * Profile entity that adds encryption details to the inherited command type string.
 */
namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    public class EncryptionProfileEntity : BaseProfileEntity
    {
        public EncryptionDetails EncryptionDetails { get; set; }
    }
}

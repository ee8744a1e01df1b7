/*
 * Base class that holds a command type string, which EncryptionProfileEntity inherits.
 */
namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    public class BaseProfileEntity
    {
        public string AwCommandType { get; set; }
    }
}

/*
 * Declares properties for drive existence, encryption flags and a modified path, plus methods
 * taking a path, a command and a virtual drive.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    public interface IFilePathHandler
    {
        bool DriveExist { get; }

        bool HasEncryptRegistry { get; }

        bool IsPathEncrypt { get; }

        string ModifiedPath { get; }

        void GetEncryptedDetails(string path);

        string ReturnEnvironment(string command);

        void EncryptedDriveMount(string virtualDrive);

        string GetEncryptPath();
    }
}

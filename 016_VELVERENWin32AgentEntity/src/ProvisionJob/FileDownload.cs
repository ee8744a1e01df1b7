/*
 * Describes where a file is downloaded from. FileDownloadType lists the kinds of source, and
 * FileDownloadSource pairs one kind with the server, credentials, port, URL, folder, id and relay
 * protocol.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob
{
    /// <summary>
    /// Members take implicit values counting up from 0, so HTTP is 0 and internetcdn is 6;
    /// inserting or reordering members changes any stored numeric values.
    /// </summary>
    public enum FileDownloadType
    {
        HTTP,
        HTTPS,
        UNC,
        None,
        Smb,
        RelayServer,
        internetcdn,
    }

    public class FileDownloadSource
    {
        public string ServerName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int PortNumber { get; set; }

        public string HttpsUrl { get; set; }

        public FileDownloadType FileDownloadType { get; set; }

        public string Folder { get; set; }

        public int Id { get; set; }

        public RelayServerDownloadProtocol DownloadProtocol { get; set; }
    }
}

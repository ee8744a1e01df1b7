/*
 * Creates SFTP clients from SSH.NET connection settings.
 */
using Renci.SshNet;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public interface ISftpClientFactory
    {
        ISftpClient Create(ConnectionInfo connectionInfo);
    }
}

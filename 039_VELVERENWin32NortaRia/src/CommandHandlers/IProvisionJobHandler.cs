/*
 * Contract for removing all files and actions that provisioning jobs installed.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public interface IProvisionJobHandler
    {
        Task UnInstallAllFilesAndActionsAsync();
    }
}

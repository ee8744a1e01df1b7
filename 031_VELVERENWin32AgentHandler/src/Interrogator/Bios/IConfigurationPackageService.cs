/*
 * Declares one asynchronous operation that takes a password and a file path and reports success as
 * a boolean.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    public interface IConfigurationPackageService
    {
        Task<bool> ApplyCctkCommandAsync(string password, string cctkFileContentPath);
    }
}

/*
 * Decrypts a service argument string into parts, parses either an argument array or a JSON string
 * into a key/value dictionary, and saves such a dictionary.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper
{
    public interface IArgumentHelper
    {
        string[] DecryptServiceArguments(string serviceArgument);

        Dictionary<string, string> ProcessCommandLineArguments(string[] serviceArgument);

        Dictionary<string, string> ProcessCommandLineArguments(string jsonArguments);

        Task<bool> SaveArgumentToDatabaseAsync(IDictionary<string, string> arguments);
    }
}

/*
 * Contract for running with a NortaRiaContext and returning an integer result.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia
{
    public interface INortaRia
    {
        Task<int> ExecuteAsync(NortaRiaContext commandContext);
    }
}

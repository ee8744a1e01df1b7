/*
 * Contract for processing a request, optionally limited to unenrollment, and returning success.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia
{
    public interface INortaRiaRequestHandler
    {
        Task<bool> ProcessRequestAsync(bool onlyAllowUnenroll);
    }
}

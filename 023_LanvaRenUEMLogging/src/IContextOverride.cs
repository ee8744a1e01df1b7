/*
 * Decides per logger category whether verbose logging is enabled, with a string form.
 */
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.Logging;

public interface IContextOverride
{
    bool IsVerboseEnabled(string category);

    string ToString();
}

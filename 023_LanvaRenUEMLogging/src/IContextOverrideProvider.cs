/*
 * Supplies context overrides: an enabled one, the current one, or one parsed from a string.
 */
namespace LanvaRen.UEM.Logging;

public interface IContextOverrideProvider
{
    IContextOverride CreateEnabled();
    IContextOverride GetCurrent();
    IContextOverride Parse(string contextOverrideString);
}

/*
 * A shared default override returned when the current log context holds no override. It never
 * enables verbose logging and prints as an empty string.
 */
namespace LanvaRen.UEM.Logging;

internal sealed class NoOpContextOverride : IContextOverride
{
    internal static IContextOverride Instance { get; } = new NoOpContextOverride();

    private NoOpContextOverride()
    { }

    public bool IsVerboseEnabled(string category)
    {
        return false;
    }

    public override string ToString()
    {
        return string.Empty;
    }
}

/*
 * Holds a process-wide flag, false by default, that any code can set.
 */
namespace EvviNo.Sdk.Security;

public static class UnitTestHelper
{
    public static bool IsUnitTest { get; set; }
}

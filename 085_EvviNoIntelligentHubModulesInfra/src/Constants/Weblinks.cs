/*
 * One constant whose value, Weblinks, matches its class name.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class Weblinks
    {
        public const string Name = "Weblinks";
    }
}

/*
 * Pairs a category name string with an array of EntitlementWeb entries.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class AppCategory
    {
        public string categoryName { get; set; }
        public EntitlementWeb[] entitlements { get; set; }
    }
}

/*
 * Pairs a category name with the array of entitlements under it.
 */
namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class AppCategory
    {
        public string categoryName { get; set; }
        public Entitlement[] entitlements { get; set; }
    }
}

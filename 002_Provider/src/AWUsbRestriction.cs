/*
 * Holds one USB restriction as class, product and vendor strings, tied to a single policy by both
 * a key string and a reference.
 */
namespace Provider
{
    public partial class AWUsbRestriction
    {
        public string restrictionId { get; set; }
        public string classId { get; set; }
        public string productId { get; set; }
        public string vendorId { get; set; }
        public string AWPolicy_policyId { get; set; }

        public virtual AWPolicy AWPolicy { get; set; }
    }
}

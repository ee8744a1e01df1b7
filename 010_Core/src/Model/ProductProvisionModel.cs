/*
 * Provision record for one product: id, version, name, nullable status and priority, payload in
 * Paylaod, install type, package id, failure description and description.
 */
using LiteDB;

namespace Core.Model
{
    public partial class ProductProvisionModel
    {
        public string Id { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        public int? Status { get; set; }

        public string Paylaod { get; set; }

        public string InstallType { get; set; }

        public int? Priority { get; set; }

        public int PackageId { get; set; }

        public string FailureDescription { get; set; }

        public string Description { get; set; }
    }
}

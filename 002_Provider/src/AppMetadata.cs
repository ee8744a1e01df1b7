/*
 * Holds one application's product code, package id, version, UUID, target and source type as
 * strings, keyed by a numeric Id.
 */
namespace Provider
	{
		
		
public  partial class AppMetadata
	{

        public long Id { get; set; }

        public string ProductCode { get; set; }

        public string PackageId { get; set; }

        public string Version { get; set; }

        public string ApplicationUuid { get; set; }

        public string Target { get; set; }

        public string ApplicationSourceType { get; set; }

	}

}

/*
 * Holds one package: string id, version, name, install type, payload and descriptions, with
 * nullable installed status and priority beside an integer PackageId.
 */
namespace Provider
	{
		
		
public  partial class productProvisionPackage
	{

        public string Id { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        public string InstallType { get; set; }

        public string Payload { get; set; }

        public int? InstalledStatus { get; set; }

        public int? Priority { get; set; }

        public int PackageId { get; set; }

        public string FailureDescription { get; set; }

        public string Description { get; set; }

	}

}

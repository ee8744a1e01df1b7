/*
 * Holds one named payload with an integer status, version and provision job id, and an integer
 * persistence flag.
 */
namespace Provider
	{
		
		
public  partial class FileAndAction
	{

        public string Id { get; set; }

        public int Status { get; set; }

        public int Version { get; set; }

        public string Payload { get; set; }

        public int ProvisionJobId { get; set; }

        public string Name { get; set; }

        public int IsPersistant { get; set; }

	}

}

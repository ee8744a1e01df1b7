/*
 * Holds one profile's names, ids, status, user, UUID, version and context, plus an optional
 * integer target.
 */
namespace Provider
	{
		
		
public  partial class profilex
	{

        public string name { get; set; }

        public string uniqueId { get; set; }

        public string profileId { get; set; }

        public string Status { get; set; }

        public string UserID { get; set; }

        public string ProfileUuid { get; set; }

        public string Version { get; set; }

        public int? ProfileTarget { get; set; }

        public string ProfileContext { get; set; }

	}

}

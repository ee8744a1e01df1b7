/*
 * Links a named, typed profile group to a profile and a user, with an optional integer group type.
 */
namespace Provider
	{
		
		
public  partial class profileGroup
	{

        public string name { get; set; }

        public string type { get; set; }

        public string profileId { get; set; }

        public string PGID { get; set; }

        public string UserID { get; set; }

        public int? ProfileGroupType { get; set; }

	}

}

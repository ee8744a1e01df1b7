/*
 * Holds one named setting value that belongs to a profile group.
 */
namespace Provider
	{
		
		
public  partial class profileGroupSetting
	{

        public string name { get; set; }

        public string value { get; set; }

        public string profileGpId { get; set; }

        public string profileGpSettingsId { get; set; }

	}

}

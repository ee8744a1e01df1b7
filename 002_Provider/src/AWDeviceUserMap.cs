/*
 * Holds one mapping row as five string auto-properties, with no logic or validation.
 */
namespace Provider
	{
		
		
public  partial class AWDeviceUserMap
	{

        public string DeviceUserID { get; set; }

        public string AWUserID { get; set; }

        public string Status { get; set; }

        public string AWUserUuid { get; set; }

        public string UserHmac { get; set; }

	}

}

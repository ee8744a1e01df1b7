/*
 * Stores one token string with a numeric ID and an optional modification time.
 */
namespace Provider
	{
		
		
public  partial class AccessToken
	{

        public long ID { get; set; }

        public string Token { get; set; }

        public System.DateTime? LastModifiedOn { get; set; }

	}

}

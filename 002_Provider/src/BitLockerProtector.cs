/*
 * Holds one protector's id, generation time, status and type as strings, plus integer rotation and
 * grace periods.
 */
namespace Provider
	{
		
		
public  partial class BitLockerProtector
	{

        public string ProtectorId { get; set; }

        public string GenerationTime { get; set; }

        public int RotationPeriod { get; set; }

        public int GracePeriod { get; set; }

        public string Status { get; set; }

        public string Type { get; set; }

	}

}

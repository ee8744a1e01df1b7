/*
 * Holds one provisioning job: name, status, result code, logs, conditions, description, frequency,
 * sent flag, pause state, retry count and log hash.
 */
namespace Provider
	{
		
		
public  partial class productProvisionJob
	{

        public string Id { get; set; }

        public string Name { get; set; }

        public int Status { get; set; }

        public int ResultCode { get; set; }

        public string Logs { get; set; }

        public string ConditionsPayload { get; set; }

        /// <summary>
        /// Only ProcessDateTime is nullable; the integer and bool fields default to zero and false.
        /// </summary>
        public System.DateTime? ProcessDateTime { get; set; }

        public string Description { get; set; }

        public int Frequency { get; set; }

        public bool InterrrogaterSent { get; set; }

        public int PauseResume { get; set; }

        public int RetryCount { get; set; }

        public string LogFileHash { get; set; }

	}

}

/*
 * Holds one queued action with its type, payload, status and user. The retry limit, attempt count,
 * interval and last run time are nullable, and nothing here enforces the limit.
 */
namespace Provider
	{
		
		
public  partial class DeviceActionQueue
	{

        public string ActionID { get; set; }

        public string ActionType { get; set; }

        public string Payload { get; set; }

        public int? MaxRetry { get; set; }

        public string Status { get; set; }

        public int? AttemptCount { get; set; }

        public string UserID { get; set; }

        public System.DateTime? LastExecutionTime { get; set; }

        public int? Interval { get; set; }

	}

}

/*
 * Records the last execution of one script: time, status, result, logs, errors and duration.
 */
namespace Provider
	{
		
		
public  partial class ScriptExecutionDetail
	{

        public string ScriptUuid { get; set; }

        public System.DateTime? LastExecutionTime { get; set; }

        public string ExecutionStatus { get; set; }

        public string ExecutionResult { get; set; }

        public string ExecutionLogs { get; set; }

        public string ExecutionErrors { get; set; }

        public double? ExecutionTime { get; set; }

	}

}

/*
 * Holds the sensor values, logs, optional exit code and last execution time recorded for one
 * attribute UUID.
 */
namespace Provider
	{
		using System;
		
		
public  partial class DeviceSensorValue
	{

        public string attributeuuid { get; set; }

        public string sensorValues { get; set; }

        public DateTime? LastExecutedTime { get; set; }

        public string ExecutionLogs { get; set; }

        public long? ExitCode { get; set; }

	}

}

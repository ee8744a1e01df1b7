/*
 * Records which sensors changed, as one string, at a required evaluation time.
 */
namespace Provider
	{
		
		
public  partial class DeviceSensorChange
	{

        public System.DateTime EvaluatedTime { get; set; }

        public string ChangedSensors { get; set; }

	}

}

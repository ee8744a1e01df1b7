/*
 * Holds one scheduled entry: action context, numeric interval, next and last run times kept as
 * strings, state, and a message type name.
 */
namespace Provider
	{
		
		
public  partial class DsmScheduler
	{

        public long Id { get; set; }

        public string Uuid { get; set; }

        public string ActionAndContext { get; set; }

        public long Interval { get; set; }

        public string NextRunTime { get; set; }

        public string LastRunTime { get; set; }

        public string State { get; set; }

        public string ScheduleMessageTypeName { get; set; }

	}

}

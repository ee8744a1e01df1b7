/*
 * Tracks when a sample type was last sent and the hash of that sample.
 */
namespace Provider
	{
		
		public partial class SampleScheduler

	{

        public string Id { get; set; }

        public string SampleType { get; set; }

        public string LastSentTime { get; set; }

        public string SampleHash { get; set; }

	}

}

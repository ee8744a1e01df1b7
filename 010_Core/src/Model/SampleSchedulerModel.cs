/*
 * Stores the last sent time and hash of a sample, per sample type.
 */
namespace Core.Model
{
    public class SampleSchedulerModel
    {
        public string SampleType { get; set;}

        public string LastSentTime { get; set;}

        public string SampleHash { get; set; }
    }
}

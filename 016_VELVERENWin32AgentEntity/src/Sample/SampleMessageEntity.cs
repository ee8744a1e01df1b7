/*
 * Pairs raw sample message bytes with an untyped job object and a message hash.
 */
namespace VELVEREN.Win32.Agent.Entity.Sample
{
    public class SampleMessageEntity
    {
        public byte[] SampleMessage { get; set; }

        public object SampleJobObject { get; set; }

        public string MessageHash { get; set; }
    }
}

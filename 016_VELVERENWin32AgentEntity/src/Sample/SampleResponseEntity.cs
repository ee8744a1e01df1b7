/*
 * Response that holds sample bytes, a list of untyped job objects and a message hash.
 */
namespace VELVEREN.Win32.Agent.Entity.Sample
{
    using System.Collections.Generic;

    public class SampleResponseEntity
    {
        public byte[] SampleMessage { get; set; }

        public List<object> SampleResponseJobObject { get; set; }

        public string MessageHash { get; set; }
    }
}

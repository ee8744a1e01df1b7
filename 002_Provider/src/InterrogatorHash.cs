/*
 * Records a transaction identifier with its timestamp and sample type, all as strings.
 */
namespace Provider
	{
		
		
public  partial class InterrogatorHash
	{

        public string TransactionIdentifier { get; set; }

        public string Timestamp { get; set; }

        public string SampleType { get; set; }

	}

}

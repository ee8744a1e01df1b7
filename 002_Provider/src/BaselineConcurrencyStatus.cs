/*
 * Tracks a named process's numeric status and type with required created and updated times; only
 * ProcessType may be null.
 */
namespace Provider
	{
		
		
public  partial class BaselineConcurrencyStatus
	{

        public long Id { get; set; }

        public string ProcessName { get; set; }

        public long ProcessStatus { get; set; }

        public System.DateTime CreatedDate { get; set; }

        public System.DateTime UpdatedDate { get; set; }

        public long? ProcessType { get; set; }

	}

}

/*
 * Records one pairing of an application id with a dependency id.
 */
namespace Provider
	{
		
		
public  partial class AppDependency
	{

        public long Id { get; set; }

        public string ApplicationId { get; set; }

        public string DependencyId { get; set; }

	}

}

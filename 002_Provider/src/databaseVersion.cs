/*
 * Holds a single version id string for the database.
 */
namespace Provider
	{
		
		
public  partial class databaseVersion
	{

        public string VersionId { get; set; }

	}

}

namespace EvviNo.IntelligentHub.Storage.Contract
{
	public interface IIntelligentHubDbContextFactory
	{
		/// <summary>
		/// Create an instance of the IIntelligentHubDbContext
		/// </summary>
		/// <returns></returns>
		IIntelligentHubDbContext CreateDbContext();
	}
}

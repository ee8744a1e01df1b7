namespace EvviNo.IntelligentHub.Storage.Contract.Enums
{
	/// <summary>
	/// The user's rating of an app, as the app details hold it (CurrentUserAppRating): -1 for
	/// dislike, 0 for no rating, 1 for like.
	/// </summary>
	public enum AppRating
	{
		Down = -1,
		None = 0,
		Up = 1
	}
}

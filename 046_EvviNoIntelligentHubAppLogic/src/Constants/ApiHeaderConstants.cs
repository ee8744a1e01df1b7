/*
 * Holds the Accept header name and the two JSON media types the API clients send.
 */
namespace EvviNo.IntelligentHub.App.Logic.Constants;

public static class ApiHeaderConstants
{
	public const string ApplicationHalJson = "application/hal+json";

	public const string ApplicationJson = "application/json";

	public const string Accept = "Accept";
}

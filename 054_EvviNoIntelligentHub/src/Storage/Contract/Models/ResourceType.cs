/*
 * Lists kinds of branded value. Implicit numbering makes Image 0 and the default.
 */
namespace EvviNo.IntelligentHub.Storage.Contract.Models
{
	public enum ResourceType
	{
		Image,
		Text,
		Color,
		Transparency
	}
}

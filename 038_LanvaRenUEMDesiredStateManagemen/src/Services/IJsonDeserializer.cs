using Newtonsoft.Json;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services
{
	/// <summary>
	/// Common contract for deserializing JSON content using either Newtonsoft.Json or System.Text.Json.
	/// </summary>
	public interface IJsonDeserializer
	{
		/// <summary>
		/// Deserializes the JSON content into an object of the specified type.
		/// The deserializer backend is selected based on the feature flag <c>ShouldUseStjForDeSerialization</c>.
		/// </summary>
		/// <typeparam name="T">The target object type.</typeparam>
		/// <param name="content">The HTTP content containing the JSON payload.</param>
		/// <param name="newtonsoftSettings">Optional settings for Newtonsoft.Json deserialization. Used only when StJ is disabled.</param>
		/// <param name="systemTextJsonOptions">Optional options for System.Text.Json deserialization. Used only when StJ is enabled.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>The deserialized object of type <typeparamref name="T"/>.</returns>
		Task<T> DeserializeAsync<T>(
			HttpContent content,
			JsonSerializerSettings newtonsoftSettings = null,
			JsonSerializerOptions systemTextJsonOptions = null,
			CancellationToken cancellationToken = default);
	}
}

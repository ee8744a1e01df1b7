/*
 * Builds a publisher for a config: a StatsD publisher for the StatsD collector and the shared null
 * publisher for any other type. Construction failures, including a null config, are reported
 * through OnError and also yield the null publisher.
 */
using LanvaRen.UEM.Telemetry.Core;
using StatsDPublisher = LanvaRen.UEM.Telemetry.StatsD.MetricsPublisher;

namespace LanvaRen.UEM.Telemetry
{
	internal static class MetricsPublisherFactory
	{
		internal static IMetricsPublisher GetNew(ClientConfig clientConfig)
		{
			IMetricsPublisher publisher = null;

			try
			{
				switch (clientConfig.CollectorType)
				{
					case MetricsCollector.StatsD:
						publisher = new StatsDPublisher(clientConfig);
						break;
					default:
						publisher = NullMetricsPublisher.Instance;
						break;
				}
			}
			catch (System.Exception ex)
			{
				TelemetryBuilder.ReportError(null, ex);
				publisher = NullMetricsPublisher.Instance;
			}

			return publisher;
		}
	}
}

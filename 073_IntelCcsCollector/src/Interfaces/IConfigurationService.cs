/*
 * Contract for producing collector configuration text from settings.
 */
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Collector.Interfaces {
    public interface IConfigurationService {
        string GetCollectorConfig(Settings settings);
    }
}

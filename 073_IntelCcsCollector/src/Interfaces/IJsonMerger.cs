/*
 * Contract for combining two collector configurations into one result.
 */
using Intel.Ccs.Collector.Models;

namespace Intel.Ccs.Collector.Interfaces {
    public interface IJsonMerger {
        CollectorConfig MergeJsonSettings(CollectorConfig settings1, CollectorConfig settings2);
    }
}

/*
 * Names a feature, whether it is on, and its settings.
 */
namespace Intel.Ccs.Collector.Models {
    public class FeatureSettings {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public Settings Settings { get; set; }
    }
}

namespace LanvaRen.UEM.SyncML.Generator.Model
{
    /// <summary>
    /// EntityKey exposes entity key value of the model as class object.
    /// It helps to read model values with their model type - during mass deserialization operations.
    /// </summary>
    public class EntityKey
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityKey"/> class.
        /// </summary>
        public EntityKey()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityKey"/> class.
        /// Sets the value of the entity key.
        /// </summary>
        /// <param name="value">Entity key to be set</param>
        public EntityKey(int value)
        {
            // The value is stored without a range check; a value below 1 is kept and later
            // reported as empty.
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets the value of entity key.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Checks if the entity key is empty / null.
        /// </summary>
        /// <param name="key">Entity key to be checked</param>
        /// <returns>True is entity key is empty / null. False otherwise</returns>
        public static bool IsNullOrEmpty(EntityKey key)
        {
            // Any value below 1 counts as empty, so real keys start at 1. For example, new
            // EntityKey(0) and new EntityKey(-5) are empty, while new EntityKey(1) is not.
            return (null == key) || key.Value < 1;
        }
    }
}

namespace EvviNo.IntelligentHub.App.WinUI.ResourceManager
{
    /// <summary>
    /// Resource Manager interface that defines methods and properties that specifies behavior
    /// to get the resource values based on the input key.
    /// </summary>
    public interface IResourceManager
    {
        /// <summary>
        /// Gets the value that will return the resource value for the given resource key.
        /// </summary>
        /// <param name="resource">Resource Key.</param>
        /// <returns>Resource Value.</returns>
        string GetValue(string resource);
    }
}

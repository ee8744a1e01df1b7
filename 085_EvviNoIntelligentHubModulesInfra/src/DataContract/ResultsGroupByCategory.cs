namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// A header row in a list of search results, placed before the items of its group.
    /// </summary>
    public class ResultsGroupByCategory<T>
    {
        public ResultsGroupByCategory(T key)
        {
            this.Key = key;
        }

        /// <summary>
        /// What the header shows, e.g. the group's title with its count.
        /// </summary>
        public T Key { get; }
    }
}

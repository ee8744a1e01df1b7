using System.Collections.Generic;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Represents an option to specify a collection of message to commit before committing offsets.
    /// </summary>
    /// <typeparam name="TResult">Result type to commit.</typeparam>
    /// <typeparam name="TConsumer">Consumer type to use for committing offsets.</typeparam>
    public interface ICommitOption<in TResult, in TConsumer>
    {
        /// <summary>
        /// Appends a result of <see cref="IAsyncObserver{T}.OnNextAsync"/> call to commit to this offset.
        /// </summary>
        /// <param name="result">Message to commit.</param>
        void Append(TResult result);

        /// <summary>
        /// Appends a result of <see cref="IAsyncObserver{T}.OnNextAsync"/> call to commit to this offset.
        /// </summary>
        /// <param name="results">Message to commit.</param>
        void Append(IEnumerable<TResult> results);

        /// <summary>
        /// Commits all the results and commit the offset using the specified <paramref name="consumer"/>.
        /// </summary>
        /// <param name="consumer">Consumer to commit results with.</param>
        void CommitUsing(TConsumer consumer);
    }
}

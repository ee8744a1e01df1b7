/*
 * Keeps one lazily created, string-keyed dictionary per type argument T, shared through Instance,
 * with a one-slot semaphore that callers wait on before touching Values.
 */
using System.Collections.Generic;
using System.Threading;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client.Types
{
    public class SingletonDictionary<T>
    {
        static readonly System.Lazy<SingletonDictionary<T>> _instance = new System.Lazy<SingletonDictionary<T>>(() => new SingletonDictionary<T>());

        public static SingletonDictionary<T> Instance => _instance.Value;
        public Dictionary<string, T> Values { get; private set; } = new Dictionary<string, T>();
        public SemaphoreSlim ValuesSync { get; private set; } = new SemaphoreSlim(1);

        /// <summary>
        /// Being private, this constructor leaves Instance as the only way to obtain a dictionary.
        /// </summary>
        SingletonDictionary() {}
    }
}

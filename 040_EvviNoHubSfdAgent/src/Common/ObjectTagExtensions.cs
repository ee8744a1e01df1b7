/*
 * Attaches one tag to any object through a static concurrent dictionary keyed by the object's
 * identity hash code, replacing any earlier tag; entries stay until RemoveTag is called.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace EvviNo.Hub.SfdAgent.Common
{
    public static class ObjectTagExtensions
    {
        static System.Collections.Concurrent.ConcurrentDictionary<int, object> tags = new System.Collections.Concurrent.ConcurrentDictionary<int, object>();

        public static void AddTag<T>(this object obj, T tag)
        {
            if (obj != null)
            {
                // RuntimeHelpers.GetHashCode ignores overridden GetHashCode and Equals, so two
                // equal but distinct instances keep separate tags.
                tags.AddOrUpdate(RuntimeHelpers.GetHashCode(obj), (int i) => tag, (int i, object w) => tag);
            }
        }
        public static void RemoveTag(this object obj)
        {
            if (obj != null)
            {
                tags.TryRemove(RuntimeHelpers.GetHashCode(obj), out object _);
            }
        }
        public static object GetTag(this object obj)
        {
            if (obj == null) { return null; }

            if (tags.TryGetValue(RuntimeHelpers.GetHashCode(obj), out object value))
            {
                return value;
			}

            return null;
        }
        public static T GetTag<T>(this object obj)
        {
            if (obj == null) { return default; }

            // A stored tag of another type yields default rather than an exception.
            return obj.GetTag().SafeCast<T>();
		}
    }
}

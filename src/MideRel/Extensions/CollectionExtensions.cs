using System.Collections;
using System.Collections.Generic;

namespace MideRel.Extensions
{
    /// <summary>
    /// Helpers on arrays, lists and dictionaries that treat a null collection as empty.
    /// </summary>
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            if (collection == null)
            {
                return true;
            }
            var generic = collection as ICollection<T>;
            if (generic != null)
            {
                return generic.Count == 0;
            }
            var plain = collection as ICollection;
            if (plain != null)
            {
                return plain.Count == 0;
            }
            using (var enumerator = collection.GetEnumerator())
            {
                return !enumerator.MoveNext();
            }
        }

        /// <summary>
        /// Copies every pair of source into target; a key already present takes the source value.
        /// </summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
        {
            if (source == null)
            {
                return;
            }
            foreach (var pair in source)
            {
                target[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// The last item, or the default value when the list is null or empty.
        /// </summary>
        public static T GetLast<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            return list[list.Count - 1];
        }

        /// <summary>
        /// Index of the first equal item, -1 when absent.
        /// </summary>
        public static int GetIndexOf<T>(this IList<T> list, T item)
        {
            return list == null ? -1 : list.IndexOf(item);
        }
    }
}

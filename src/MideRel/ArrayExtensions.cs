namespace MideRel
{
    /// <summary>
    /// Array helpers.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Returns a new array without the item at index; the source array is left unchanged.
        /// </summary>
        public static T[] RemoveObjectAtIndex<T>(this T[] array, int index)
        {
            var result = new T[array.Length - 1];
            System.Array.Copy(array, 0, result, 0, index);
            System.Array.Copy(array, index + 1, result, index, array.Length - index - 1);
            return result;
        }
    }
}

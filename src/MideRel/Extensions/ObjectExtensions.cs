namespace MideRel.Extensions
{
    /// <summary>
    /// Null-tolerant helpers on any object and on engine objects.
    /// </summary>
    public static class ObjectExtensions
    {
        public static string ToStringNullOk(this object obj)
        {
            return obj == null ? "null" : obj.ToString();
        }

        /// <summary>
        /// False for a null reference and for an engine object that has been destroyed.
        /// </summary>
        public static bool IsAlive(this UnityEngine.Object obj)
        {
            return obj != null;
        }
    }
}

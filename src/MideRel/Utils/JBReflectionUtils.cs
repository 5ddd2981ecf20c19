using System;

namespace MideRel.Utils
{
    /// <summary>
    /// Type relation checks.
    /// </summary>
    public static class JBReflectionUtils
    {
        /// <summary>
        /// True when type is baseType, derives from it or implements it.
        /// </summary>
        public static bool IsDerivingFrom(Type type, Type baseType)
        {
            return type != null && baseType != null && baseType.IsAssignableFrom(type);
        }
    }
}

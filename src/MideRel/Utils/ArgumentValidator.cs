using System;

namespace MideRel.Utils
{
    /// <summary>
    /// Argument checks that throw the matching ArgumentException.
    /// </summary>
    public static class ArgumentValidator
    {
        public static void AssertNotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }
    }
}

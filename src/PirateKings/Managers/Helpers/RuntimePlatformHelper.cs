/*
 * Reports fixed false for the web and desktop platform checks.
 */
#region

using UnityEngine;

#endregion

namespace PirateKings.Managers.Helpers
{
    public static class RuntimePlatformHelper
    {
        public static bool IsWeb => false;
        public static bool IsDesktop => false;
    }
}

/*
 * Tests whether a star flag is set in a found-stars bitmask.
 */
using UnityEngine;

public static class HiddenStarsManager
{
    public static bool DidFindHiddenStar(HiddenStarsType foundStars, HiddenStarsType starType)
    {
        return ((foundStars & starType) != 0);
    }
}

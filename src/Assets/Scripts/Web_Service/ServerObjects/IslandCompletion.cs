/*
 * Records when an island was completed and at which island level.
 */
using System;

namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class IslandCompletion
    {
        public DateTime CompleteTime;
        public int IslandLevel;
    }
}

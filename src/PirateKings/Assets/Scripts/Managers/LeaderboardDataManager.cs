/*
 * Caches leaderboard data fetched from the server and hands it to callers through callbacks.
 */
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using System;

namespace PirateKings.Assets.Scripts.Managers
{
    public class LeaderboardDataManager
    {
        public LeaderboardData LeaderboardData;

        public LeaderboardDataManager()
        {

        }

        public void GetLeaderboardData(Action<LeaderboardData> callback)
        {
            GetLeaderboardData(callback, false);
        }

        /// <summary>
        /// With data cached and no forced update, the callback runs at once with the cached object.
        /// Otherwise the server is asked. A valid response replaces the cache. An invalid one
        /// leaves the cache untouched and gives the callback a fresh empty LeaderboardData, so the
        /// next call asks the server again.
        /// </summary>
        public void GetLeaderboardData(Action<LeaderboardData> callback, bool forceDataUpdate)
        {
            if (LeaderboardData == null || forceDataUpdate)
            {
                JellyServiceLocator.CkmClient.GetLeaderboardData(response =>
                {
                    if (response.IsValid)
                    {
                        LeaderboardData = response;
                        callback.SafeInvoke(response);
                    }
                    else
                    {
                        callback.SafeInvoke(new LeaderboardData());
                    }
                });
            }
            else
            {
                callback.SafeInvoke(LeaderboardData);
            }
        }
    }
}

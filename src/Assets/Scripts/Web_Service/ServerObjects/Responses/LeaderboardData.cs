/*
 * Response holding global and friend score lists plus the player's own leaderboard position.
 */
using Assets.Scripts.Web_Service.ServerObjects.DataObjects;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class LeaderboardData : BaseServerResponse
    {
        public SimplePlayer[] GlobalHighScores;
        public SimplePlayer[] FriendScores;
        public LeaderboardPosition LeaderboardPosition;
    }
}

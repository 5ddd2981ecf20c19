/*
 * Leaderboard panel with a friends side and a global side, taken from AbstractWoodBarDoableView.
 * SetLeaderBoard records which board is shown, switches to that side and requests fresh data. Its
 * callback, FillBoard, stores the matching player array, which row clicks are then resolved
 * against. SetLeaderBoard hides the add-maties object every time, so ShowAddMaties must be called
 * after it.
 */
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using System;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Framework.Views.Abstract;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Views.Leaderboard
{
    /// <summary>
    /// The leaderboard panel under the top wood bar: the friends board on the left, the global board on the
    /// right. Each row is a player ranked by rank points; a row click reports the player and its index.
    /// </summary>
    public class LeaderboardView : AbstractWoodBarDoableView
    {
        [SerializeField]
        private GameObject _addMatiesObject;

        /// <summary>
        /// Starts empty, so row clicks made before any data arrives are ignored instead of indexing
        /// null.
        /// </summary>
        private SimplePlayer[] _shownPlayers = new SimplePlayer[0];

        public event Action<SimplePlayer, int> LeaderBoardItemClicked;
        public event Action CloseButtonClicked;

        public override string LeftButtonText { get { return "FRIENDS"; } }
        public override string RightButtonText { get { return "GLOBAL"; } }

        public LeaderBoardType ShownLeaderBoard { get; private set; }

        public SimplePlayer[] ShownPlayers { get { return _shownPlayers; } }

        public void SetLeaderBoard(LeaderBoardType leaderBoardType)
        {
            ShownLeaderBoard = leaderBoardType;
            _addMatiesObject.SetActive(false);
            // None only records that no board is shown and hides add-maties. Any reply still
            // pending then finds a different board and is dropped.
            if (leaderBoardType == LeaderBoardType.None)
            {
                return;
            }

            SetContent(leaderBoardType == LeaderBoardType.Friends ? WoodBarDoableViewType.Left : WoodBarDoableViewType.Right);
            // Refreshed on every show so newly added maties appear.
            JellyServiceLocator.LeaderboardDataManager.GetLeaderboardData(data => FillBoard(leaderBoardType, data), true);
        }

        public void ShowAddMaties()
        {
            _addMatiesObject.SetActive(true);
            Debugger.Log("[Leaderboard] Add maties to compete with them");
        }

        /// <summary>Button handler of a leaderboard row.</summary>
        public void OnItemClicked(int index)
        {
            if (index >= 0 && index < _shownPlayers.Length)
            {
                LeaderBoardItemClicked.SafeInvoke(_shownPlayers[index], index);
            }
        }

        public void OnCloseButton()
        {
            CloseButtonClicked.SafeInvoke();
        }

        private void FillBoard(LeaderBoardType leaderBoardType, LeaderboardData data)
        {
            // Drops a reply that arrives after the player switched boards, such as a friends reply
            // arriving while the global board is shown, so stale rows never replace the current
            // ones.
            if (ShownLeaderBoard != leaderBoardType)
            {
                return;
            }

            var players = leaderBoardType == LeaderBoardType.Friends ? data.FriendScores : data.GlobalHighScores;
            // A missing array becomes an empty one, so ShownPlayers is never null.
            _shownPlayers = players ?? new SimplePlayer[0];
            Debugger.Log(string.Format("[Leaderboard] {0} leaderboard, {1} pirates", leaderBoardType, _shownPlayers.Length));
            for (var i = 0; i < _shownPlayers.Length; i++)
            {
                var player = _shownPlayers[i];
                Debugger.Log(string.Format("[Leaderboard] {0}. {1} - {2} points, island {3}", i + 1, player.Name, player.RankPoints, player.IslandLevel));
            }
        }
    }
}

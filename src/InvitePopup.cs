/*
 * Rebuilds the friend list and its rows from the Facebook service each time the popup opens,
 * showing a marked/total count. Show refuses when already open, when not logged in, or when there
 * are no friends. ShowGift opens without those checks. SendInvites sends the marked ids; on
 * success it logs the count, asks for the full-invite bonus when every friend was marked, then
 * closes. Close reports analytics and the closed event once per opening.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invites the player's invitable Facebook friends (all marked at first) through the Facebook request dialog;
/// inviting them all earns the full-invite spins bonus.
/// </summary>
public class InvitePopup : JellySingletonHolder<InvitePopup>
{
    [SerializeField]
    private GameObject _root;

    [SerializeField]
    private Transform _listContainer;

    [SerializeField]
    private Collider _middleCollider;

    [SerializeField]
    private Text _titleText;

    [SerializeField]
    private Text _selectedCountText;

    private readonly List<InviteDataObject> _friends = new List<InviteDataObject>();
    private readonly List<InviteItem> _items = new List<InviteItem>();
    /// <summary>
    /// Kept from Show so the send and close callbacks report the same origin; ShowGift leaves
    /// whatever the last Show set.
    /// </summary>
    private AnalyticsManager.ExtraData _openedFrom;
    private PopupTrigger _trigger;
    private bool _isOpen;

    public bool DidInviteAll { get; private set; }

    public Collider MiddleCollider { get { return _middleCollider; } }

    public IEnumerator Show(AnalyticsManager.ExtraData extraData, bool isFunnel = false, PopupTrigger trigger = PopupTrigger.None)
    {
        var facebook = JellyServiceLocator.PirateKingsFacebook;
        // Being open already stops a rebuild that would destroy the rows on screen.
        if (_isOpen || facebook == null || !facebook.IsLoggedIn)
        {
            yield break;
        }

        _openedFrom = extraData;
        _trigger = trigger;
        BuildFriendsList();
        // With no friends the popup never opens and no show event is logged.
        if (_friends.Count == 0)
        {
            Debugger.Log("[Invite] No Facebook friends left to invite");
            yield break;
        }

        _isOpen = true;
        _root.SetActive(true);
        _titleText.text = string.Format("Invite friends and get {0} spins each", JellySingletonHolder<GameManager, GameManager>.Instance.InviteSpinBonusFormatted);
        UpdateSelectedCount();
        Debugger.Log(string.Format("[Invite] {0} ({1} friends)", _titleText.text, _friends.Count));
        AnalyticsManager.LogInviteFbAction(AnalyticsManager.ComplexEventType.Invite_Show_FB_Popup, _friends.Count, extraData);
        yield return null;
    }

    /// <summary>Shows the "invite everyone for a gift" variant of the popup.</summary>
    public void ShowGift(bool markAll, bool reportShown)
    {
        BuildFriendsList();
        foreach (var friend in _friends)
        {
            // markAll only adds marks and never clears one.
            friend.isMarked = markAll || friend.isMarked;
        }
        _root.SetActive(true);
        _isOpen = true;
        _titleText.text = "Invite all your friends for a big spins gift!";
        UpdateSelectedCount();
        Debugger.Log("[Invite] " + _titleText.text);
        if (reportShown)
        {
            JellyServiceLocator.GameplayEventBus.ReportFacebookInviteFullPopupShown();
        }
    }

    /// <summary>Button handler: sends the Facebook request to the marked friends.</summary>
    public void SendInvites()
    {
        var ids = new List<string>();
        foreach (var friend in _friends)
        {
            if (friend.isMarked)
            {
                ids.Add(friend.facebookUser.ScopedId);
            }
        }
        // With nothing marked nothing is sent and the popup stays open.
        if (ids.Count == 0)
        {
            return;
        }

        // Fixed before the asynchronous call, e.g. 12 marked of 12 listed gives true.
        var invitedAll = ids.Count == _friends.Count;
        JellyServiceLocator.PirateKingsFacebook.SendInviteToFriends(ids.ToArray(), (success, requestId, unsentIds, error) =>
        {
            if (!success)
            {
                Debugger.Log("[Invite] Invites were not sent: " + error);
                AnalyticsManager.LogInviteFbAction(AnalyticsManager.ComplexEventType.Invite_FB_Invites_Canceled, 0, _openedFrom);
                return;
            }

            // The third argument lists the ids left unsent (none once every batch went out).
            var count = ids.Count - (unsentIds == null ? 0 : unsentIds.Length);
            Debugger.Log(string.Format("[Invite] Invites sent to {0} friends", count));
            AnalyticsManager.LogInviteFbAction(AnalyticsManager.ComplexEventType.Invite_FB_Invites_Sent, count, _openedFrom);
            // Decided by the marks at send time, not by how many requests went out.
            if (invitedAll)
            {
                // Set before the bonus reply arrives and never reset here, so the following Close
                // reports it.
                DidInviteAll = true;
                JellyServiceLocator.CkmClient.ReceiveFullInviteBonus(response =>
                {
                    if (response.IsValid)
                    {
                        Debugger.Log("[Invite] Full invite bonus received");
                        // The reply's state carries the bonus spins (the game's count follows every reply).
                        JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(response.PlayerState.Spins);
                    }
                });
            }
            // Only a successful send closes the popup; a failure leaves it open.
            Close();
        });
    }

    /// <summary>Button handler of the close button.</summary>
    public void Close()
    {
        // Repeat calls do nothing, so the close is logged and reported once.
        if (!_isOpen)
        {
            return;
        }
        _isOpen = false;
        _root.SetActive(false);
        AnalyticsManager.LogInvitePopupClosed(DidInviteAll, _openedFrom, _trigger);
        JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
    }

    public void ClearFriendsListItems()
    {
        foreach (var item in _items)
        {
            // Row objects are destroyed, then both lists are cleared together so row indexes
            // restart at 0.
            Destroy(item.gameObject);
        }
        _items.Clear();
        _friends.Clear();
    }

    public bool BeforeFriendMarkingChanged(bool isMarked)
    {
        // Marks can change only while the popup is open.
        return _isOpen;
    }

    public void AfterFriendMarkingChanged(bool isMarked)
    {
        UpdateSelectedCount();
    }

    /// <summary>A drag began on the list: the pressed row is no longer tapped.</summary>
    public void OnTouch()
    {
    }

    private void BuildFriendsList()
    {
        ClearFriendsListItems();
        // A null list leaves no friends, so Show stays closed.
        var invitable = JellyServiceLocator.PirateKingsFacebook.InvitableFriends;
        if (invitable == null)
        {
            return;
        }
        var prefab = JellySingletonHolder<GUIManager, GUIManager>.Instance.InviteListPrefab;
        foreach (var friend in invitable)
        {
            var data = new InviteDataObject(friend, true);
            _friends.Add(data);
            // Without a prefab, the friend is still listed and counted but gets no row.
            if (prefab != null)
            {
                var item = Instantiate(prefab);
                item.transform.SetParent(_listContainer, false);
                // The row's index is its position in _items.
                item.Populate(_items.Count, data);
                _items.Add(item);
            }
        }
    }

    private void UpdateSelectedCount()
    {
        var marked = 0;
        foreach (var friend in _friends)
        {
            marked += friend.isMarked ? 1 : 0;
        }
        // Shows marked over total, e.g. "3/12".
        _selectedCountText.text = string.Format("{0}/{1}", marked, _friends.Count);
    }
}

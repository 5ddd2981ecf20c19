/*
 * Shows a popup with a player's name and avatar that grows from zero scale. The Show coroutine
 * activates the object, waits one frame, sizes the background to the name text and tweens the
 * scale up; Hide tweens it to zero and deactivates the object when the tween completes. A hide
 * lock set by Hide(true) makes Show cancel itself until ClearHideLock runs. The avatar also
 * follows avatar-change events from the gameplay event bus.
 */
using MideRel;
using UnityEngine;

[RequireComponent(typeof(ScaleTween))]
public class IslandNameView : JellySingleton<IslandNameView, IslandNameView>
{
    public tk2dSprite Middle;
    public tk2dSprite RightBorder;
    public PlayerAvatar Avatar;
    public exSpriteFont Name;

    public Easing.EaseType ShowTweenEase;
    public Easing.EaseType HideTweenEase;

    ScaleTween _scaleTween;
    bool _lockHide;

    public float ScaleTime = .2f;
    public float BgSizeBuffer = 15f;
    public float PositionOffset = 25f;
    public float AvatarPositionOffset = -35f;
    public float ShowTweenTime = .2f;
    public float HideTweenTime = .2f;

    public bool IsOpen
    {
        get; private set;
    }

    /// <summary>
    /// Only caches _scaleTween when the game is not initialized, so later Show or Hide calls can
    /// still tween.
    /// </summary>
    public override void Init()
    {
        _scaleTween = GetComponent<ScaleTween>();

        // Without an initialized game it returns before subscribing and before deactivating,
        // leaving the object as it was.
        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        MideRel.JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarChanged += OnCurrentPlayerAvatarChanged;

        _scaleTween = GetComponent<ScaleTween>();
        gameObject.SetActive(false);
    }

    public void ClearHideLock()
    {
        _lockHide = false;
    }

    public System.Collections.IEnumerator Show(SimplePlayer toShow)
    {
        if (string.IsNullOrEmpty(toShow.Name))
        {
            yield break;
        }

        if(!TutorialManager.Instance.ShowNameOverIsland)
        {
            yield break;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            // The lock check runs after this wait, so a Hide(true) issued during that frame still
            // cancels the show.
            yield return new WaitForEndOfFrame();    
        }

        if (_lockHide)
        {
            gameObject.SetActive(false);
            yield break;
        }

        IsOpen = true;

        transform.localScale = Vector3.zero;
        UpdateVisual(toShow);
        CentralizeOnScreen();
        // Clears the hide callback; otherwise a tween started by an earlier Hide would deactivate
        // the object when this show tween finishes.
        _scaleTween.OnTweenComplete = null;
        _scaleTween.Play(Vector3.one, ShowTweenTime, ShowTweenEase);
    }


    void CentralizeOnScreen()
    {
        transform.SetPositionX(PositionOffset);
    }

    public void UpdateVisual(SimplePlayer toShow)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        Avatar.SetProfile(toShow, displayCrown: false);
        Name.text = toShow.Name;
        Name.Commit();
        var middleScale = Middle.scale;

        //calculate scale using current texture width and desired width
        var refBounds = Middle.GetBounds();

        var nameRect = Name.boundingRect;

        // Scale per unit of rendered width: scale 1, bounds 10 wide and a name 80 wide with buffer
        // 15 give a new scale of 95.
        var widthScale = middleScale.x / refBounds.size.x;
        var dx = widthScale * nameRect.width + BgSizeBuffer ;//add buffer to size

        middleScale.x = dx;

        Middle.scale = middleScale;

        //calculate new position of secondary element
        var realBounds = Middle.GetBounds();
        // Right border sits at the sum of both half-widths so it meets the middle's edge; the
        // avatar goes to the left edge plus its offset.
        var realDx = realBounds.extents.x + RightBorder.GetBounds().extents.x;

        RightBorder.transform.SetPositionX(realDx);
        Avatar.transform.SetPositionX(-realBounds.extents.x + AvatarPositionOffset);
    }

    public void Hide(bool lockHide = false)
    {
        // Stored before the active check, so the lock applies even when the view is already
        // hidden.
        _lockHide = lockHide;

        if (!gameObject.activeSelf)
        {
            return;
        }

        IsOpen = false;
        _scaleTween.OnTweenComplete = OnScaleComplete;
        _scaleTween.Play(Vector3.zero, HideTweenTime, HideTweenEase);
    }

    void OnScaleComplete()
    {
        gameObject.SetActive(false);
    }

    void OnCurrentPlayerAvatarChanged(PirateKings.Game.MyPirateAvatar.DataTypes.PirateAvatar avatar)
    {
        // The metadata is updated first because the avatar is redrawn from that metadata.
        GameManager.Instance.PlayerMetadata.PirateAvatar = avatar.Id;
        Avatar.SetProfile(GameManager.Instance.PlayerMetadata, displayCrown: false);
    }

    protected override void OnDestroy()
    {
        MideRel.JellyServiceLocator.GameplayEventBus.CurrentPlayerAvatarChanged -= OnCurrentPlayerAvatarChanged;
        base.OnDestroy();
    }
}

/*
 * Swaps the layered bucket, figure and gold pile objects for a single sprite renderer that shows
 * the current player avatar in its bucket. Start hides the old objects and shows the renderer.
 * Each OnEnable asks the current avatar for its icon data and sets the bucket sprite when the
 * async callback returns.
 */
using MideRel;
using PirateKings.Game.MyPirateAvatar.DataTypes;
using UnityEngine;

namespace PirateKings.Game.MyPirateAvatar.VisualBehaviours
{
  public class PirateAvatarIconSwitchHelper : MonoBehaviour
  {
    [SerializeField]
    private SpriteRenderer _myPirateAvatarRenderer;

    [SerializeField]
    private GameObject _bucket;

    [SerializeField]
    private GameObject _pirateFigure;

    [SerializeField]
    private GameObject _goldPile;
    
    private void Start()
    {
      DisableOldPirateAvatar();
      EnableNewPirateAvatar();
    }

    private void OnEnable()
    {
      // Unity calls OnEnable before the first Start, so this request can be in flight while the
      // renderer is still hidden. The callback sets the sprite whenever it arrives.
      DisplayCurrentPirateAvatar();
    }

    private void DisplayCurrentPirateAvatar()
    {
      string currentPlayerAvatarId = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;
      
      PirateAvatar avatar = JellyServiceLocator.PirateAvatarsInventory[currentPlayerAvatarId];
      
      avatar.GetIconsVisualDataAsync((callResult, icons) =>
      {
        _myPirateAvatarRenderer.sprite = icons.PirateInBucketSprite;
      });
    }

    private void DisableOldPirateAvatar()
    {
      _bucket.SetActive(false);
      _pirateFigure.SetActive(false);
      _goldPile.SetActive(false);
    }

    private void EnableNewPirateAvatar()
    {
      _myPirateAvatarRenderer.enabled = true;
      _myPirateAvatarRenderer.gameObject.SetActive(true);
    }

    private void EnableOldPirateAvatar()
    {
      _bucket.SetActive(true);
      _pirateFigure.SetActive(true);
      _goldPile.SetActive(true);
    }

    private void DisableNewPirateAvatar()
    {
      _myPirateAvatarRenderer.enabled = false;
      _myPirateAvatarRenderer.gameObject.SetActive(false);
    }
  }
}

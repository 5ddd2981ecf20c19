/*
 * Starts the build effects on an item. It places itself and the builders two units in front of the
 * item and starts the builders, the build sound, dust and debris. For a new build with a Star
 * assigned, it launches the star one second later through a coroutine.
 */
using UnityEngine;
using System.Collections;
using PirateKings.World;

public class BuildingAnimation : MonoBehaviour
{
    #region Public Members

    public BuildersAnimationNew BuildersAnimation;
    public ParticleSystem DustCloud;
    public ParticleSystem BuildingParts;
    public BouncingStar Star;

    #endregion

    #region Public Methods

    public void Play(ItemContainerBase item, bool isRepair)
    {
        gameObject.SetActive(true);
        if (Star != null)
        {
            // Sideways launch speed is the item's negated local z times 30 over a random divisor
            // from 30 to 139; z = 10 with divisor 60 gives −5.
            Star.VelocityX = -item.transform.localPosition.z * 30 / Random.Range(30, 140);
            Star.VelocityZ = item.ItemType == IslandItemType.Ships ? -0.02f : 0.02f;
        }

        transform.transform.position = item.transform.position + Vector3.forward * 2.0f;
        
        BuildersAnimation.transform.position = item.transform.position + Vector3.forward * 2.0f;
        BuildersAnimation.Play(item);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopBuild);
        
        // Raises the particles by half the gap between the sprite's center and its top, for
        // example 2 for a center of 2 and a top of 6, and moves them one unit forward.
        DustCloud.transform.localPosition = Vector3.up * (item.Sprite.GetBounds().max.y - item.Sprite.GetBounds().center.y) / 2 + Vector3.forward;
        DustCloud.Play();
        BuildingParts.transform.localPosition = DustCloud.transform.localPosition;
        BuildingParts.Play();

        if (!isRepair && Star != null)
        {
            StartCoroutine(PlayStarAnimation());
        }
    }

    #endregion

    #region Coroutines

    public IEnumerator PlayStarAnimation()
    {
        yield return new WaitForSeconds(1);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuiltStar);

        Star.PlayAnimation();
    }

    #endregion
}

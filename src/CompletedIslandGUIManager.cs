/*
 * Singleton manager for the completed-islands screen, holding references and tuning values set in
 * the Unity inspector. Its owner must call SetUp, which adjusts the gold-bucket coin particles and
 * then runs the island-map setup, whose body is empty. Init does nothing.
 */
using MideRel.Utils;
using UnityEngine;
using Assets.Scripts.Web_Service;
using I2.Loc;
using MideRel;

public class CompletedIslandGUIManager : JellySingleton<CompletedIslandGUIManager, CompletedIslandGUIManager>
{
    #region editor members

    [SerializeField]
    private Transform _goldBucket;

    [SerializeField]
    private ParticleSystem _goldBucketCoinFlowParticleSystem;

    [SerializeField]
    private IslandMapScrollableItem _islandMapScrollableItemPrefab;

    [SerializeField]
    private IslandMap _islandMap;

    [SerializeField]
    private OldPirateAvatar _oldPirateAvatar;

    [SerializeField]
    private Vector3 _goldBucketPositionOffset = new Vector3(0, -77, 0);

    [SerializeField]
    private Vector3 _goldBucketCoinFlowEuler = new Vector3(288, 224.5f, 110);

    [SerializeField]
    private float _goldBucketCoinFlowWebLifetime = 2;

    [SerializeField]
    private float _islandMapScrollableItemScale = 1.3f;

    [SerializeField]
    private float _pirateAvatarLeftEdge = 500;

    [SerializeField]
    private float _pirateAvatarRightEdge = 800;

    [SerializeField]
    private Vector3 _bucketLockLocalPosition = new Vector3(0f, 0.5f, -1.89f);

    [SerializeField]
    private float _bucketLockScaleRatio = 1.3f;

    #endregion

    #region init

    public override void Init()
    {
    }

    public void SetUp()
    {
        SetUpGoldBucket();
        SetUpIslandMap();
    }

    private void SetUpIslandMap()
    {
    }

    private void SetUpGoldBucket()
    {
        var settings = _goldBucketCoinFlowParticleSystem;
        // Scales the particles' start lifetime by the aspect-ratio delta. The multiplication acts
        // on the current value, so each SetUp call scales it again.
        settings.startLifetime *= CameraResolutionManager.Instance.CurrentAspectRatioDelta;
    }
    #endregion
}

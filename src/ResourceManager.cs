/*
 * Loads island art and data: levels 1 to 3 come from local Resources, and higher levels are asset
 * bundles fetched through a DlcManager. The first LoadAllIslands call starts one coroutine. It
 * loads the player's remote island, fires the callback, then loads the map-islands bundle and
 * every remote island in turn, writing per-level progress and status that GetIslandLoadProgress
 * and later LoadAllIslands calls read. That call also stores the island version list, from which
 * remote download parameters and the map bundle name are built. The other public coroutines hand a
 * package, or null, to a callback.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.DownloadableContent;
using MideRel.DownloadableContent.Data;
using MideRel.DownloadableContent.Interfaces;
using MideRel.Extensions;
using MideRel.Utils;
using System.Collections.Generic;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment;
using PirateKings.AssetBundleManagment.IslandAssetBundlePackages;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment.DecalsAssetBundlePackages;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment.IslandsMapAssetBundlePackages;
using PirateKings.Framework.Services;
using UnityEngine;

using PirateKingsConfigurationEditor;

public class ResourceManager
{
    /// <summary>
    /// Levels up to and including this count ship locally and are never downloaded. Level 4 is the
    /// first remote island and reads _islandVersions[0].
    /// </summary>
    public const int BUILT_IN_ISLANDS_NUMBER = 3;

    private const string UNKNOWN_ISLAND_NAME = "Unknown Island";
    /// <summary>
    /// D2 pads the level to two digits, so level 4 gives "Island04.unity3d" and level 12 gives
    /// "Island12.unity3d".
    /// </summary>
    private const string ISLAND_FILE_UNFORMATTED = "Island{0:D2}.unity3d";
    /// <summary>
    /// Formatted with TotalWorldAmount, so 3 built-in worlds plus 5 listed versions give
    /// "MapIslands08.unity3d".
    /// </summary>
    private const string MAP_ISLANDS_FILE_UNFORMATTED = "MapIslands{0:D2}.unity3d";

    private const string ITEM_SMOKE_PS_UNFORMATTED = "Particles/Item Smoke PS";
    private const string ATTACK_SMOKE_PS_UNFORMATTED = "Particles/Attack Smoke PS";
    private const string STEAL_SMOKE_PS_UNFORMATTED = "Particles/Steal Smoke PS";

    private readonly IDlcManager _dlcManager;
    /// <summary>
    /// Holds download progress from 0 to 1 for each remote level, copied from the DlcManager every
    /// frame while a request runs. Levels never attempted have no entry.
    /// </summary>
    private readonly IDictionary<int, float> _islandLoadProgress = new Dictionary<int, float>();
    /// <summary>
    /// True once a remote level's bundle is cached or downloaded. A failed attempt writes nothing,
    /// so the level stays unloaded while retries continue.
    /// </summary>
    private readonly IDictionary<int, bool> _islandLoadStatus = new Dictionary<int, bool>();

    private MapIslandsBundlePackage _mapIslandsPackage;

    /// <summary>
    /// Callers of GetMapIslands accumulate here until a package is delivered. The delegate is then
    /// reset to null so that no callback fires twice.
    /// </summary>
    private Action<MapIslandsBundlePackage> _mapIslandsBundlePackageCallback;
    /// <summary>
    /// Set by the first LoadAllIslands call. Later calls only wait for the player's island, so the
    /// version lists they pass are ignored.
    /// </summary>
    private bool _didCallLoad;
    /// <summary>
    /// Overwritten by every LoadAllIslands call, including repeat ones, and read whenever
    /// map-island download parameters are built.
    /// </summary>
    private int _islandMapVersion;
    private List<int> _islandVersions;

    public ResourceManager()
    {
        var dlcUrlBuilder = new PKIslandsDlcUrlBuilder();
        _dlcManager = new DlcManager(dlcUrlBuilder);
    }

    /// <summary>
    /// Set when LoadAndCacheIsland starts on a level and never cleared, so once the queue finishes
    /// it holds the last level attempted.
    /// </summary>
    public int CurrentLoadingIsland { get; private set; }

    public IslandNames IslandNames
    {
        get { return _mapIslandsPackage == null ? null : _mapIslandsPackage.IslandNames; }
    }

    private string IslandsBundlesServerAddress
    {
        get
        {
            return PirateKingsClientMasterConfiguration.Instance.CurrentKeys.IslandsBundlesServerAddress;
        }
    }

    private string DecalsBundlesServerAddress
    {
        get
        {
            return PirateKingsClientMasterConfiguration.Instance.CurrentKeys.DecalsBundlesServerAddress;
        }
    }

    /// <summary>
    /// Runs once per instance. The player's island jumps the queue only when it is remote. The
    /// callback fires before the map bundle and the remaining islands load. Each step yields on the
    /// one before, so downloads happen strictly one after another.
    /// </summary>
    private IEnumerator InternalLoadAllIslands(List<int> islandVersions, int playerIslandLevel, int mapIslandsVersion, Action onPlayerIslandLoaded)
    {
        _islandVersions = islandVersions;
        var coroutineService = JellyServiceLocator.CoroutineService;

        if (playerIslandLevel > BUILT_IN_ISLANDS_NUMBER)
        {
            //load the player's island first!
            yield return coroutineService.StartCoroutine(LoadAndCacheIsland(playerIslandLevel));
        }
        onPlayerIslandLoaded.SafeInvoke();

        yield return coroutineService.StartCoroutine(LoadAndCacheMapIslands(mapIslandsVersion));
        var islandIndex = BUILT_IN_ISLANDS_NUMBER + 1;

        // Covers every remote level, including the player's island again; with 5 versions, the
        // loop loads levels 4 through 8.
        while (islandIndex <= BUILT_IN_ISLANDS_NUMBER + _islandVersions.Count)
        {
            yield return coroutineService.StartCoroutine(LoadAndCacheIsland(islandIndex));
            islandIndex++;
        }
    }

    /// <summary>
    /// Serves repeat LoadAllIslands calls. A null callback ends the coroutine at once, and built-in
    /// levels call back immediately. Remote levels poll every frame until the first call's loading
    /// marks them loaded.
    /// </summary>
    private IEnumerator WaitAndCallbackOnPlayerIslandLoad(int playerIslandLevel, Action onPlayerIslandLoaded)
    {
        if (onPlayerIslandLoaded == null)
        {
            yield break;
        }

        if (playerIslandLevel <= BUILT_IN_ISLANDS_NUMBER) //island is built-in
        {
            onPlayerIslandLoaded.Invoke();
            yield break;
        }

        while (!IsIslandLoaded(playerIslandLevel))
        {
            yield return null;
        }

        onPlayerIslandLoaded.Invoke();
    }

    private bool IsIslandLoaded(int island)
    {
        bool status;
        if (_islandLoadStatus.TryGetValue(island, out status))
        {
            return status;
        }

        return false;
    }

    /// <summary>
    /// Maps a level to its slot in the version list: level 4 gives index 0 and level 6 gives index
    /// 2. Built-in levels and levels past the list return -1, which then becomes the bundle version
    /// in the download parameters.
    /// </summary>
    private int GetIslandVersion(int island)
    {
        var islandVersionsIndex = island - BUILT_IN_ISLANDS_NUMBER - 1;

        if (island > BUILT_IN_ISLANDS_NUMBER && islandVersionsIndex >= 0 && islandVersionsIndex < _islandVersions.Count)
        {
            return _islandVersions[islandVersionsIndex];
        }

        //Something's wrong....
        return -1;
    }

    /// <summary>
    /// Leaves the level marked loaded in both dictionaries. A cached bundle is accepted without any
    /// request. Otherwise each pass issues one request and polls its progress every frame. A failed
    /// package is logged and the outer loop asks again, retrying until a download succeeds. The
    /// package itself is not stored here.
    /// </summary>
    private IEnumerator LoadAndCacheIsland(int island)
    {
        CurrentLoadingIsland = island;
        var downloadParameters = CreateIslandDownloadParams(island);
        var islandVersion = downloadParameters.BundleVersion;

        if (_dlcManager.IsBundleCached(downloadParameters))
        {
            _islandLoadProgress[island] = 1f;
            _islandLoadStatus[island] = true;
            Debugger.Log(String.Format("Island #{0:D2} version {1} already cached", island, islandVersion));
            yield break;
        }

        var isWaitingForDownload = true;
        while (isWaitingForDownload)
        {
            Debugger.Log(String.Format("Island #{0:D2} version {1} - beginning loading from \n{2}.", island, islandVersion, downloadParameters.Url));

            var downloadInProgress = true;
            // The callback writes the captured flags. downloadInProgress ends the polling loop
            // below after either outcome, while isWaitingForDownload ends the retry loop only on
            // success.
            var requestId = _dlcManager.GetBundlePackage<IslandBundlePackage>(downloadParameters,
                                                                              package =>
                                                                              {
                                                                                  if (package.IsDownloadedSuccessfully)
                                                                                  {
                                                                                      _islandLoadProgress[island] = 1f;
                                                                                      _islandLoadStatus[island] = true;
                                                                                      isWaitingForDownload = false;
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                      Debugger.Log(String.Format("LoadAndCacheIsland: Received error! - {0}", package.Error), Debugger.LogLevelType.Error);
                                                                                  }
                                                                                  
                                                                                  downloadInProgress = false;
                                                                              });

            while (downloadInProgress)
            {
                _islandLoadProgress[island] = _dlcManager.GetProgressByRequestId(requestId);
                yield return null;
            }

            // One frame passes before the next attempt or before leaving the loop.
            yield return null;
        }

        yield return Resources.UnloadUnusedAssets();

        Debugger.Log(String.Format("Island #{0:D2} version {1} loaded and cached", island, downloadParameters.BundleVersion));
    }

    /// <summary>
    /// The map version is stored before the guard. A repeat call therefore changes which map bundle
    /// a later GetMapIslands requests, even though no new loading starts.
    /// </summary>
    public void LoadAllIslands(List<int> islandVersions, int playerIslandLevel, int mapIslandsVersion, Action onPlayerIslandLoaded)
    {
        var coroutineService = JellyServiceLocator.CoroutineService;
        _islandMapVersion = mapIslandsVersion;

        if (_didCallLoad)
        {
            coroutineService.StartCoroutine(WaitAndCallbackOnPlayerIslandLoad(playerIslandLevel, onPlayerIslandLoaded));
            return;
        }

        _didCallLoad = true;
        coroutineService.StartCoroutine(InternalLoadAllIslands(islandVersions, playerIslandLevel, mapIslandsVersion, onPlayerIslandLoaded));
    }

    /// <summary>
    /// Built-in levels report 1, and remote levels with no entry yet report 0.
    /// </summary>
    public float GetIslandLoadProgress(int islandLevel)
    {
        //Handle local islands - always loaded
        if (islandLevel <= BUILT_IN_ISLANDS_NUMBER)
        {
            return 1;
        }

        float progress;
        if (_islandLoadProgress.TryGetValue(islandLevel, out progress))
        {
            return progress;
        }

        return 0;
    }

    /// <summary>
    /// Chooses the source by level. Built-in levels populate a new T from Resources, and remote
    /// levels go through the DlcManager using the stored version list. The callback is required,
    /// and on the remote path it receives the package whether or not the download succeeded.
    /// </summary>
    public IEnumerator GetIslandData<T>(int islandLevel, Action<T> callback)
        where T : AbstractIslandBundlePackage
    {
        ArgumentValidator.AssertNotNull(callback, "callback");

        var coroutineService = JellyServiceLocator.CoroutineService;

        if (islandLevel <= BUILT_IN_ISLANDS_NUMBER) //Local island
        {
            yield return coroutineService.StartCoroutine(LoadLocalIslandBundle(islandLevel, callback));
        }
        else
        {
            var downloadParams = CreateIslandDownloadParams(islandLevel);
            yield return coroutineService.StartCoroutine(LoadRemoteBundle(downloadParams, callback));
        }
    }

    private BundleDownloadParams CreateIslandDownloadParams(int islandLevel)
    {
        var bundleName = String.Format(ISLAND_FILE_UNFORMATTED, islandLevel);
        var islandVersion = GetIslandVersion(islandLevel);
        var downloadParams = new BundleDownloadParams(IslandsBundlesServerAddress, bundleName, islandVersion, -1, 0);

        return downloadParams;
    }

    private IEnumerator LoadLocalIslandBundle<T>(int islandLevel, Action<T> callback)
        where T : AbstractIslandBundlePackage
    {
        // T needs a public parameterless constructor for this call to succeed.
        var bundlePackage = Activator.CreateInstance<T>();
        var coroutineService = JellyServiceLocator.CoroutineService;
        yield return coroutineService.StartCoroutine(bundlePackage.PopulatePackageFromLocalResources(islandLevel));
        callback.Invoke(bundlePackage);
    }

    /// <summary>
    /// Turns the DlcManager's callback into a coroutine. The caller's callback runs first, and then
    /// the flag ends the per-frame wait.
    /// </summary>
    private IEnumerator LoadRemoteBundle<T>(BundleDownloadParams downloadParams, Action<T> callback)
        where T : AbstractBundlePackage
    {
        var isDone = false;
        _dlcManager.GetBundlePackage<T>(downloadParams,
                                        package =>
                                        {
                                            callback.Invoke(package);
                                            isDone = true;
                                        });
        while (!isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Registers the callback, then either delivers the held package to every pending callback or
    /// downloads the bundle first. A failed download leaves the package null, so callbacks receive
    /// null and the next call tries again. A call made while another download runs adds its
    /// callback and starts a second download, and whichever finishes first delivers to every
    /// callback registered so far.
    /// </summary>
    public IEnumerator GetMapIslands(Action<MapIslandsBundlePackage> callback)
    {
        _mapIslandsBundlePackageCallback += callback;

        var isMapIslandAlreadyCached = _mapIslandsPackage != null;
        if (isMapIslandAlreadyCached)
        {
            InvokeMapIslandsPackageCallback();
            yield break;
        }

        var downloadParams = CreateMapIslandsDownloadParams();

        var coroutineService = JellyServiceLocator.CoroutineService;

        _mapIslandsPackage = null;
        yield return
            coroutineService.StartCoroutine(LoadRemoteBundle<MapIslandsBundlePackage>(downloadParams,
                                                                                      package =>
                                                                                      {
                                                                                          if (package.IsDownloadedSuccessfully)
                                                                                          {
                                                                                              _mapIslandsPackage = package;
                                                                                          }
                                                                                      }));

        InvokeMapIslandsPackageCallback();
    }

    private bool IsMapIslandsCached()
    {
        var downloadParams = CreateMapIslandsDownloadParams();
        var result = _dlcManager.IsBundleCached(downloadParams);

        return result;
    }

    private BundleDownloadParams CreateMapIslandsDownloadParams()
    {
        var totalWorldAmount = TotalWorldAmount();
        var bundleName = String.Format(MAP_ISLANDS_FILE_UNFORMATTED, totalWorldAmount);
        var downloadParams = new BundleDownloadParams(IslandsBundlesServerAddress, bundleName, _islandMapVersion, -1, 0);

        return downloadParams;
    }

    private void InvokeMapIslandsPackageCallback()
    {
        _mapIslandsBundlePackageCallback.SafeInvoke(_mapIslandsPackage);
        _mapIslandsBundlePackageCallback = null;
    }

    /// <summary>
    /// Counts the built-in worlds plus one per remote version. A null or empty list is logged as an
    /// error and counts only the 3 built-in worlds.
    /// </summary>
    private int TotalWorldAmount()
    {
        if (_islandVersions.IsNullOrEmpty())
        {
            Debugger.Log("Tried to get TotalWorldAmount with island versions being null or empty!", Debugger.LogLevelType.Error);

            return BUILT_IN_ISLANDS_NUMBER;
        }

        return BUILT_IN_ISLANDS_NUMBER + _islandVersions.Count;
    }


    /// <summary>
    /// Waits for Unity's Caching system to be ready before requesting the map bundle. Yielding the
    /// enumerator directly runs GetMapIslands as a nested coroutine, so this step finishes only
    /// after the callbacks have been delivered.
    /// </summary>
    private IEnumerator LoadAndCacheMapIslands(int mapIslandsVersion)
    {
        while (!Caching.ready)
        {
            yield return null;
        }

        yield return
            GetMapIslands(package =>
                          {
                              Debugger.Log(String.Format("Map islands version {0} loaded & cached.",
                                                         mapIslandsVersion));
                          });
    }

    #region Decals Loading

    /// <summary>
    /// Delivers null for an empty bundle name or a failed download, and the package otherwise.
    /// Decals use their own server address and take their version from the caller rather than from
    /// the island list.
    /// </summary>
    public IEnumerator GetDecals(string assetBundleName, int assetBundleVersion, Action<DecalsBundlePackage> callback)
    {
        Debugger.Log("Getting decals");
        if (String.IsNullOrEmpty(assetBundleName))
        {
            callback.SafeInvoke(null);
            yield break;
        }

        var coroutineService = JellyServiceLocator.CoroutineService;

        var bundleParams = new BundleDownloadParams(DecalsBundlesServerAddress, assetBundleName, assetBundleVersion, -1, 0);

        yield
            return
                coroutineService.StartCoroutine(LoadRemoteBundle<DecalsBundlePackage>(bundleParams,
                                                                                        package =>
                                                                                        {
                                                                                            if (package.IsDownloadedSuccessfully)
                                                                                            {
                                                                                                callback.SafeInvoke(package);

                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                callback.SafeInvoke(null);
                                                                                            }
                                                                                        }));
    }

    #endregion //Decals Loading

    /// <summary>
    /// Island levels are 1-based and the names array is 0-based, so with names {"A","B"} level 2
    /// gives "2-B". Without loaded names, or past the end of the array, the result is "Unknown
    /// Island".
    /// </summary>
    public string GetIslandName(int islandLevel)
    {
        string islandName = UNKNOWN_ISLAND_NAME;
        if(this.IslandNames != null && this.IslandNames.Names.Length > islandLevel - 1)
        {
            islandName = islandLevel + "-" + this.IslandNames.Names[islandLevel - 1];
        }
        return islandName;
    }

    /// <summary>
    /// View and attack islands share one effect, and any other enum value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static ParticleSystem LoadParticleSystem(Island.IslandType islandType)
    {
        switch (islandType)
        {
            case Island.IslandType.MyIsland:
                {
                    return LoadResource<ParticleSystem>(ITEM_SMOKE_PS_UNFORMATTED);
                }
            case Island.IslandType.ViewIsland:
            case Island.IslandType.AttackIsland:
                {
                    return LoadResource<ParticleSystem>(ATTACK_SMOKE_PS_UNFORMATTED);
                }
            case Island.IslandType.StealIsland:
                {
                    return LoadResource<ParticleSystem>(STEAL_SMOKE_PS_UNFORMATTED);
                }
            default:
                {
                    throw new ArgumentOutOfRangeException("psType");
                }
        }
    }

    private static T LoadResource<T>(string toGet, params object[] parameters) where T : UnityEngine.Object
    {
        // Returns null when nothing exists at the path or the loaded object is not a T.
        return Resources.Load(string.Format(toGet, parameters), typeof(T)) as T;
    }
}

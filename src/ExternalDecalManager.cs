/*
 * Loads a decal asset bundle named by the login response's dynamic parameters and attaches its
 * prefabs under fixed scene objects. LoadDecals is a coroutine that reads the bundle name and
 * version and hands them to the resource manager's GetDecals coroutine. The package that GetDecals
 * passes back goes to InstantiateAllDecals, which places each decal through InstantiateDecal. The
 * end callback runs on an early exit, or after the package has been handled.
 */
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.Managers.AssetBundleManagment.DecalsAssetBundlePackages;
using PirateKings.Framework.Services;
using PirateKingsConfigurationEditor;
using UnityEngine;
// ReSharper disable StringLiteralTypo

public static class ExternalDecalManager {
  public static IEnumerator LoadDecals(System.Action endCallback) {
    var loginResponse = LoginResponseContainer.LoginResponse;
    // Without a login response or a bundle name there is nothing to load, so the callback runs at
    // once and the coroutine ends.
    if(loginResponse == null)
    {
      endCallback.SafeInvoke();
      yield break;
    }
    
    string decalAssetName = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.DECAL_BUNDLE_NAME, null);
    if (string.IsNullOrEmpty(decalAssetName))
    {
      endCallback.SafeInvoke();
      yield break;
    }

    string rawDecalVersion = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.DECAL_BUNDLE_VERSION, "1");
    int decalVersion;
    // A version that fails to parse falls back to 1, so "abc" gives 1; a missing parameter also
    // ends up as 1 through the "1" default.
    if (!int.TryParse(rawDecalVersion, out decalVersion))
    {
      decalVersion = 1;
    }
      
    ICoroutineService coroutineService = JellyServiceLocator.CoroutineService;
    ResourceManager resourceManager = JellyServiceLocator.ResourceManager;
    // Yielding the started coroutine keeps LoadDecals running until GetDecals has finished.
    yield return coroutineService.StartCoroutine(resourceManager.GetDecals(decalAssetName, decalVersion, package =>
    {
      InstantiateAllDecals(package);
      endCallback.SafeInvoke();
    }));
  }

  static void InstantiateAllDecals(DecalsBundlePackage decals) {
    // A null package places nothing, but the lambda in LoadDecals still invokes the end callback
    // afterwards.
    if (decals == null) {
      return;
    }
    InstantiateDecal(decals.IslandDecal, JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.transform);
    InstantiateDecal(decals.CameraDecal, JellySingletonHolder<CameraManager, CameraManager>.Instance.MainCamera.transform);
    InstantiateDecal(decals.ButtonDecal, JellySingletonHolder<IWheel, Wheel>.Instance.WheelButton.transform.parent);
    InstantiateDecal(decals.WheelDecal, JellySingletonHolder<IWheel, Wheel>.Instance.WheelMesh.transform.parent);
    InstantiateDecal(decals.DailyDecal, JellySingletonHolder<DailySpin, DailySpin>.Instance.transform.parent);
  }

  static void InstantiateDecal(GameObject decalPrefab, Transform container) {
    // A decal is skipped when its prefab or its container is missing, so the others are still
    // placed.
    if (container == null || decalPrefab == null) {
      return;
    }
    var decal = (GameObject)GameObject.Instantiate(decalPrefab);
    // After parenting, the decal is moved to the container's origin with no local rotation, so it
    // sits exactly on that object.
    decal.transform.parent = container.transform;
    decal.transform.localRotation = Quaternion.identity;
    decal.transform.localPosition = Vector3.zero;
  }
}

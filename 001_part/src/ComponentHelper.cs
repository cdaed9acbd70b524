/*
 * Holds static delegate slots through which this code reaches audio binding, hit checks, camera
 * shake, height lookup, caching and asset loading. Only LoadAsset has a default; every other slot
 * starts null.
 */
using System;
using UnityEngine;

public class ComponentHelper {
	public delegate void delLoadAsset(string asset, delOnObjectLoaded cb, object userData);

	public delegate void delOnObjectLoaded(string name, UnityEngine.Object obj, object userData);

	public delegate UnityEngine.Object delGetObjFromCache(string strName);

	public delegate void delAddAssetToAlwaysCache(string strName);

	public delegate bool delIsHit(float fHitRatio);

	public delegate float delGetHeight(float fX, float fZ);

	public delegate void delShakeCameraY();

	public delegate AudioSource delBindAudio(GameObject kRoot, AudioClip kClip, bool bLoop);

	public static delAddAssetToAlwaysCache AddAssetToAlwaysCache = null;

	/// <summary>
	/// Turns a path into a Resources.Load key by cutting from the last dot and removing every
	/// "Resources/" substring. For example, "Resources/Fx/Hit.prefab" becomes "Fx/Hit". The
	/// callback still gets the unchanged path.
	/// </summary>
	public static void DefaultLoadAsset(string asset, delOnObjectLoaded cb, object userData)
	{
		string a = asset;
		int num = asset.LastIndexOf('.');
		if (num >= 0)
		{
			a = a.Substring(0, num);
		}
		a = a.Replace("Resources/", "");
		cb(asset, Resources.Load(a), userData);
	}

	public static delIsHit IsHit = null;

	public static delBindAudio BindAudio = null;

	public static delShakeCameraY ShakeCameraY = null;

	public static delGetObjFromCache GetObjFromCache;

	public static delGetHeight GetHeight = null;

	public static delLoadAsset LoadAsset = DefaultLoadAsset;
}

/*
 * Spawns timed effect objects from a table of triggers tied to the owner's animations. Init
 * resolves each trigger's clip and bone and passes the trigger to a registration callback.
 * PlayEffect creates an effect and places it at the bone or the owner. It hands weapon trails to a
 * callback and attaches a DestroyByTimeComponent, whose end callbacks release the trails and drop
 * the object from tracking. Each frame, Update copies the owner's clip speed to every tracked
 * effect, so effects speed up, slow down or pause with the owner.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EffectTrigger
{
	[AnimationNameProperty] public string animationName = null;
	[EffectNameProperty] public string effectName = null;
	[AudioNameProperty] public string audioName = null;
	[BoneNameProperty] public string boneName = null;

	public float Frame = 0.0f;
	public float LifeTime = 2.0f;
	public float PlayEffectProbability = 1.0f;
	public float PlayAudioProbability = 1.0f;
	public bool InWorld = false;
	public bool ShakeCamera = false;
	public bool LocalPlayerEffect = false;
	public bool InterrputEnable = true;
	public bool PauseEnable = true;

	public float WeaponDesiredTime = 1.0f;
	public float WeaponTrailWidth = 1.0f;

	/// <summary>
	/// Set by Init from the owner's Animation. UpdateSpeed reads its name to follow that clip's
	/// playback speed.
	/// </summary>
	public AnimationClip SimulateAnimation { get; set; }

	public Object Effect { get; set; }
	public AudioClip Audio { get; set; }
	public Transform Bone { get; set; }
};

public class EffectOptionComponent : MonoBehaviour
{
	public class DestroyArgs
	{
		public WeaponTrail[] mkWeaponTrails;
	}

	public class EffectInfo
	{
		public EffectTrigger mkEffectTrigger;
		public GameObject mkObject;
		public Animation[] mkAllAnimations;
		public EffectInfo(EffectTrigger kEffectTrigger, GameObject kObject)
		{
			mkEffectTrigger = kEffectTrigger;
			mkObject = kObject;
			mkAllAnimations = mkObject.GetComponentsInChildren<Animation>();
		}
	}

	public delegate void delDoTrail(WeaponTrail trail);
	delDoTrail mkAddTrail;
	/// <summary>
	/// Write-only hooks: the add hook receives each WeaponTrail of a new effect, and the remove
	/// hook receives each one when that effect is destroyed.
	/// </summary>
	public delDoTrail AddTrailCB { set { mkAddTrail = value; } }
	delDoTrail mkRemoveTrail;
	public delDoTrail RemoveTrailCB { set { mkRemoveTrail = value; } }

	public delegate void dekRegisterTrigger(EffectTrigger kTrigger);
	dekRegisterTrigger mkRegisterTrigger;
	public dekRegisterTrigger RegisterTriggerCB { set { mkRegisterTrigger = value; } }

	/// <summary>
	/// Live effects keyed by their GameObject. Entries leave when their DestroyByTimeComponent
	/// destroys them or when ClearOldEffects interrupts them.
	/// </summary>
	Dictionary<GameObject, EffectInfo> mkEffectObjects = new Dictionary<GameObject, EffectInfo>();
	bool mbIsShowAllEffects = true;

	// Effect
	public EffectTrigger[] EffectTriggerSet;
	protected bool mbIsLocalPlayer;
	bool mbIsPause = false;

	void Awake()
	{
	}

	/// <summary>
	/// Does nothing unless both the trigger table and the registration callback are set. Triggers
	/// with an empty animation name are never registered.
	/// </summary>
	public void Init()
	{
		if (EffectTriggerSet != null && mkRegisterTrigger != null)
		{
			foreach (EffectTrigger info in EffectTriggerSet)
			{
				string strAnimName = info.animationName;
				if (strAnimName != null && strAnimName.Length > 0)
				{
					info.SimulateAnimation = transform.animation.GetClip(strAnimName);
					
					// Bone
					string strBoneName = info.boneName;
					if (strBoneName != null && strBoneName.Length > 0)
					{
						// Drops everything up to and including the first '/', so "Root/Spine/Hand"
						// becomes "Spine/Hand" and is searched relative to this transform. A name
						// without '/' is kept whole, because IndexOf then returns -1.
						string strPath = strBoneName.Remove(0, strBoneName.IndexOf('/') + 1);
						info.Bone = transform.Find(strPath);
					}
					if (info != null)
					{
						mkRegisterTrigger(info);
					}
				}
			}
		}
	}


	public void SetIsLocalPlayer(bool bIsLocalPlayer) { mbIsLocalPlayer = bIsLocalPlayer; }

	/// <summary>
	/// The animation event's int parameter is the trigger's index in EffectTriggerSet.
	/// </summary>
	void AnimationCallBack(AnimationEvent kEvent)
	{
		int iIndex = kEvent.intParameter;
		PlayEffect(iIndex);
	}

	public void OnFrameHit(System.Object kObject)
	{
		EffectTrigger kEffectTrigger = kObject as EffectTrigger;
		PlayEffect(kEffectTrigger);
	}

	bool IsSelfAnimation(AnimationState kTargetState)
	{
		foreach (AnimationState state in animation)
		{
			if (state == kTargetState) return true;
		}
		return false;
	}

	public void PlayEffect(int iIndex)
	{
		EffectTrigger kEffectTrigger = EffectTriggerSet[iIndex];
		PlayEffect(kEffectTrigger);
	}

	public void PlayEffect(EffectTrigger kEffectTrigger)
	{
		// A disabled component plays nothing. A LocalPlayerEffect trigger plays only after
		// SetIsLocalPlayer(true).
		if (!this.enabled || kEffectTrigger.LocalPlayerEffect && !mbIsLocalPlayer)
		{
			return;
		}

		GameObject kObject;
		if (kEffectTrigger.Effect == null || !ComponentHelper.IsHit(kEffectTrigger.PlayEffectProbability))
		{
			// An empty placeholder still goes through placement, timing, audio and camera shake,
			// so the sound can play without a visual.
			kObject = new GameObject();
		}
		else
		{
			kObject = Object.Instantiate(kEffectTrigger.Effect) as GameObject;
		}

		if (kEffectTrigger.InWorld)
		{
			if (kEffectTrigger.Bone == null)
			{
				kObject.transform.position = transform.position;
				kObject.transform.rotation = transform.rotation;
			}
			else
			{
				// Parents to the bone briefly to copy its pose, then detaches, so the effect stays
				// where it spawned instead of following the bone.
				kObject.transform.parent = kEffectTrigger.Bone.transform;
				kObject.transform.localPosition = Vector3.zero;
				kObject.transform.localRotation = Quaternion.identity;
				kObject.transform.localScale = Vector3.one;
				kObject.transform.parent = null;
			}
		}
		else
		{
			// An attached effect follows the bone, so this branch needs a resolved Bone.
			kObject.transform.parent = kEffectTrigger.Bone.transform;
			kObject.transform.localPosition = Vector3.zero;
			kObject.transform.localRotation = Quaternion.identity;
			kObject.transform.localScale = Vector3.one;
		}

		DestroyArgs kDestroyArgs = new DestroyArgs();
		{
			kDestroyArgs.mkWeaponTrails = kObject.GetComponentsInChildren<WeaponTrail>();
			if (mkAddTrail != null)
			{
				foreach (WeaponTrail trail in kDestroyArgs.mkWeaponTrails)
				{
					trail.desiredTime = kEffectTrigger.WeaponDesiredTime;
					trail.height = kEffectTrigger.WeaponTrailWidth;
					mkAddTrail(trail);
				}
			}
		}

		DestroyByTimeComponent kDestroyByTimeComponent = kObject.AddComponent<DestroyByTimeComponent>();
		kDestroyByTimeComponent.TimeCount = kEffectTrigger.LifeTime;
		// End callbacks run in the order they are added: trails are released first, then the
		// object leaves the tracked dictionary.
		kDestroyByTimeComponent.AddEndCallBack(new DestroyByTimeComponent.EndCallBackInfo(OnEffectDestroy, kDestroyArgs));
		{
			EffectInfo kInfo = new EffectInfo(kEffectTrigger, kObject);
			mkEffectObjects.Add(kObject, kInfo);
			kDestroyByTimeComponent.AddEndCallBack(new DestroyByTimeComponent.EndCallBackInfo(EffectDestroyCallBack, kObject));

			// speed
			UpdateSpeed(kEffectTrigger, kInfo);

			// Audio has its own probability roll, separate from the effect roll.
			if (kEffectTrigger.Audio != null && ComponentHelper.IsHit(kEffectTrigger.PlayAudioProbability))
			{
				ComponentHelper.BindAudio(kObject, kEffectTrigger.Audio, false);
			}

			if (kEffectTrigger.ShakeCamera)
			{
				ComponentHelper.ShakeCameraY();
			}
		}
	}

	void OnDestroy() 
	{
		ClearOldEffects();
	}

	void Update()
	{
		foreach (KeyValuePair<GameObject, EffectInfo> kPair in mkEffectObjects)
		{
			UpdateSpeed(kPair.Value.mkEffectTrigger, kPair.Value);
		}
	}

	/// <summary>
	/// Sets every animation state of one effect to the owner's current speed for the trigger's
	/// clip, or to 0 while paused if the trigger allows pausing. When the owner's speed is 0, the
	/// effect keeps its last speeds.
	/// </summary>
	void UpdateSpeed(EffectTrigger kInfo, EffectInfo kEffectInfo)
	{
		float speed = 1.0f;
		if (mbIsPause && kInfo.PauseEnable)
		{
			speed = 0.0f;
		}
		else
		{
			speed = animation[kInfo.SimulateAnimation.name].speed;
			if (speed == 0.0f)
			{
				return;
			}
		}

		foreach (Animation animation in kEffectInfo.mkAllAnimations)
		{
			foreach (AnimationState state in animation)
			{
				state.speed = speed;
			}
		}
	}

	/// <summary>
	/// Pausing also disables the countdown of each pausable effect, so it cannot expire while
	/// paused. Non-pausable effects keep running and expiring.
	/// </summary>
	public void PauseEffects(bool bPause)
	{
		mbIsPause = bPause;
		foreach (KeyValuePair<GameObject, EffectInfo> kPair in mkEffectObjects)
		{
			if (kPair.Value.mkEffectTrigger.PauseEnable)
			{
				DestroyByTimeComponent kComp = kPair.Key.GetComponent<DestroyByTimeComponent>();
				kComp.enabled = !bPause;
			}
		}
	}

	void EffectDestroyCallBack(System.Object kObject)
	{
		GameObject kGameObject = kObject as GameObject;
		mkEffectObjects.Remove(kGameObject);
	}

	void OnEffectDestroy(System.Object kObject)
	{
		DestroyArgs kDestroyArgs = kObject as DestroyArgs;
		if (mkRemoveTrail != null)
		{
			foreach (WeaponTrail trail in kDestroyArgs.mkWeaponTrails)
			{
				mkRemoveTrail(trail);
			}
		}
	}

	public bool IsShowAllEffects { get { return mbIsShowAllEffects; } }
	/// <summary>
	/// Toggles only the effects already tracked. Effects spawned later start active whatever this
	/// flag says.
	/// </summary>
	public void ShowAllEffects(bool bEffect)
	{
		mbIsShowAllEffects = bEffect;
		foreach (EffectInfo kInfo in mkEffectObjects.Values)
		{
			kInfo.mkObject.SetActive(bEffect);
		}
	}

	List<GameObject> mkDestroyList = new List<GameObject>();
	/// <summary>
	/// Destroys each tracked effect whose trigger allows interruption. Keys are collected first
	/// because a dictionary cannot change while it is enumerated. The destroyed objects' own
	/// callbacks later try to remove keys that are already gone.
	/// </summary>
	public void ClearOldEffects()
	{
		foreach (KeyValuePair<GameObject, EffectInfo> kPair in mkEffectObjects)
		{
			if (kPair.Value.mkEffectTrigger.InterrputEnable)
			{
				mkDestroyList.Add(kPair.Key);
				Destroy(kPair.Value.mkObject);
			}
		}

		foreach (GameObject kObject in mkDestroyList)
		{
			mkEffectObjects.Remove(kObject);
		}

		mkDestroyList.Clear();
	}
}

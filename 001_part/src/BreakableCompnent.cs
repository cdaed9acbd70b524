/*
 * Switches an object from intact to broken. Awake hides the listed objects and disables the listed
 * scripts. Break then shows those objects, turns off this object's collider, plays the animation
 * and attaches each break sound through ComponentHelper.BindAudio. It finishes by enabling the
 * scripts and setting IsBroken. BreakableID reads the linked PortalColliderComponent's TargetID.
 */
using UnityEngine;

[AddComponentMenu("CustomComponent/Breakable Component")]
public class BreakableCompnent : MonoBehaviour {
	public uint BreakableID{
		get{
			if (IDSrc == null)
			{
				return 0;
			}
			return IDSrc.TargetID;
		}
	}

	public bool IsBroken{
		get{
			return mbIsBroken;
		}
	}

	public GameObject[]			BreakActiveObjects;

	public PortalColliderComponent	IDSrc;

	public Animation			BreakAnimation;

	public AudioClip[]			BreakSound;

	public MonoBehaviour[]		BreakEnableScript;

	private bool				mbIsBroken = false;

	// Use this for initialization
	void Awake () 
	{
		SetGameObjectsVisiable(false);

		SetMonoScreipEnable(false);
	}
	
	public void Break () 
	{
		SetGameObjectsVisiable(true);

		if (collider != null) 
		{
			collider.enabled = false;
		}

		if (BreakAnimation != null) 
		{
			BreakAnimation.Play();
		}

		if (BreakSound != null)
		{
			foreach (AudioClip clip in BreakSound)
			{
				if (clip != null)
				{
					// BindAudio is a static delegate that starts null, so it has to be assigned
					// before Break runs with any sound set, or the call throws. The false is
					// passed as bLoop.
					ComponentHelper.BindAudio(gameObject, clip,false);
				}
			}
		}

		SetMonoScreipEnable(true);

		mbIsBroken = true;
	}
	
	void  SetGameObjectsVisiable(bool bActive)
	{
		if (BreakActiveObjects != null)
		{
			foreach (GameObject aObj in BreakActiveObjects) 
			{
				if (aObj != null)
				{
					aObj.SetActive(bActive);
				}
			}
		}
	}

	void SetMonoScreipEnable(bool bEnable)
	{
		if (BreakEnableScript != null)
		{
			foreach (MonoBehaviour aMono in BreakEnableScript)
			{
				if (aMono != null)
				{
					aMono.enabled = bEnable;
				}
			}
		}
	}
}

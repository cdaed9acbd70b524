/*
 * A trigger volume that reacts only to colliders on the Player layer, either on entry or on every
 * stay step, as trigerType selects. It passes the collider to mkTriggerCB one frame later through
 * a coroutine. With mbColOnce set, it disables its own collider on the first hit.
 */
using UnityEngine;
using System.Collections;


public class PortalColliderComponent : MonoBehaviour {
	public enum TriggerType{
		TRIGGER_ENTER	= 0,
		TRIGGER_STAY	= 1,
	}

	public delegate void delTriggleCallback(PortalColliderComponent kCaller,Collider kOther);

	public uint				TargetID;

	public object			mkArgs;

	public TriggerType		trigerType = TriggerType.TRIGGER_ENTER;

	public bool 			mbColOnce;

	public delTriggleCallback	mkTriggerCB = null;
	// Use this for initialization
	void Awake () {
		// Putting the volume on Ignore Raycast keeps raycasts from hitting it, while trigger
		// events still fire.
		gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	// is entered collider
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject == null || other.gameObject.layer != LayerMask.NameToLayer("Player"))
		{
			return;
		}

		if(trigerType == TriggerType.TRIGGER_ENTER)
		{
			if(mbColOnce == true)
			{
				collider.enabled = false;
			}
			// Each qualifying contact starts its own coroutine, so several contacts in one frame
			// give several callbacks on the next frame.
			StartCoroutine(DelayExecute(other));
		}
	}

	void OnTriggerStay(Collider other)
	{
		if(other.gameObject == null || other.gameObject.layer != LayerMask.NameToLayer("Player"))
		{
			return;
		}

		if(trigerType == TriggerType.TRIGGER_STAY)
		{
			if(mbColOnce == true)
			{
				collider.enabled = false;
			}
			StartCoroutine(DelayExecute(other));
		}
	}

	IEnumerator DelayExecute(Collider other)
	{
		yield return null;	//后面行为可能要移动对象位置  所以要等到下一个逻辑帧执行
		if (mkTriggerCB != null)
		{
			mkTriggerCB(this,other);
		}
	}
}

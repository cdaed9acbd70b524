/*
 * Once, from Start, waits DelayTime seconds in a coroutine and then sets Target's enabled flag to
 * SetEnable. A null Target is skipped.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("CustomComponent/Behaviour Delay Enable")]
public class BehaviourDelayEnableComponent : MonoBehaviour
{
	public Behaviour Target = null;
	public float	 DelayTime = 0.0f;
	public bool		 SetEnable = false;

	void Start ()
	{
		StartCoroutine(WatiForDelayTime());
	}

	IEnumerator WatiForDelayTime()
	{
		yield return new WaitForSeconds(DelayTime);
		if (Target != null)
		{
			Target.enabled = SetEnable;
		}
	}
}

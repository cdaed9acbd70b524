/*
 * Counts TimeCount down each frame and destroys its own GameObject once the count reaches zero or
 * below. When the object is destroyed, the registered callbacks run in the order they were added,
 * each with its stored argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyByTimeComponent : MonoBehaviour
{
	public delegate void EndCallBack(System.Object kObject);

	public class EndCallBackInfo
	{
		public EndCallBack mkCallBack;
		public System.Object mkArgs;
		public EndCallBackInfo(EndCallBack kCallBack, System.Object kArgs)
		{
			mkCallBack = kCallBack;
			mkArgs = kArgs;
		}
	}

	public float TimeCount = 0.5f;
	List<EndCallBackInfo> mkEndCallBackInfos = new List<EndCallBackInfo>();

	public void AddEndCallBack(EndCallBackInfo kInfo)
	{
		mkEndCallBackInfos.Add(kInfo);
	}
	
	void Update()
	{
		TimeCount -= Time.deltaTime;
		if (TimeCount <= 0.0f)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		foreach (EndCallBackInfo kInfo in mkEndCallBackInfos)
		{
			kInfo.mkCallBack(kInfo.mkArgs);
		}
	}
}

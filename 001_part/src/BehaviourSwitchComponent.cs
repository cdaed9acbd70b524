/*
 * Applies a list of enable or disable settings to behaviours each time this component is enabled,
 * or whenever Do is called. Null entries and null targets are skipped.
 */
using UnityEngine;

[System.Serializable]
public class BehaviourSwitchData
{
	public Behaviour	Target = null;
	public bool			SetEnable = true;
};

[AddComponentMenu("CustomComponent/Behaviour Switch Component")]
public class BehaviourSwitchComponent : MonoBehaviour
{
	public BehaviourSwitchData[] DataList = null;
	// Use this for initialization
	void OnEnable()
	{
		Do();
	}

	public void Do()
	{
		foreach (BehaviourSwitchData kData in DataList)
		{
			if (kData != null && kData.Target != null)
			{
				kData.Target.enabled = kData.SetEnable;
			}
		}
	}

}

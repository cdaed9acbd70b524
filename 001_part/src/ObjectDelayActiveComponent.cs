/*
 * Adds frame time until DelayTime is reached, then sets Target to SetActive every frame. Reset
 * applies the opposite state and restarts the count.
 */
using UnityEngine;

[AddComponentMenu("CustomComponent/Object Delay Active Component")]
public class ObjectDelayActiveComponent : MonoBehaviour {
	public GameObject Target;

	public bool SetActive;

	public float DelayTime;

	private float mfElepaseTime = 0f;

	public void Reset()
	{
		Target.SetActive(!SetActive);
		mfElepaseTime = 0f;
	}

	void Update () {
		if (mfElepaseTime >= DelayTime)
		{
			Target.SetActive(SetActive);
			return;
		}
		else
		{
			mfElepaseTime += Time.deltaTime;
		}
	}
}

using UnityEngine;

[AddComponentMenu("CustomComponent/Collider Delay Enable Component")]
public class ColliderDelayEnableComponent : MonoBehaviour {
	public Vector3	ColliderCenter;
	public Vector3	ColliderSize = Vector3.one;

	public float	DelayTime;

	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// Counts DelayTime down, then adds a trigger box once and disables itself so no further
		// boxes are added.
		if (DelayTime <= 0)
		{
			//crate collider
			BoxCollider box = gameObject.AddComponent<BoxCollider>();

			box.center	= ColliderCenter;
			box.size	= ColliderSize;
			box.isTrigger = true;
			
			this.enabled = false;
		}
		else
		{
			DelayTime -= Time.deltaTime;
		}
	}
}

using UnityEngine;

public class WaterUVScroll : MonoBehaviour {
	public float ScrollSpeed = 0.1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		float offset = Time.time  * ScrollSpeed;
		// renderer.material gives this renderer its own material instance.
		Material targetMat = this.renderer.material;
		
		// Scroll rates differ. Main and foam move 0.5x and 0.25x in x, all at full speed in y.
		targetMat.SetTextureOffset ("_MainTex", new Vector2(offset * 0.5f,offset*1.0f));
		targetMat.SetTextureOffset ("_HeightTex", new Vector2(offset/2f,offset));
		targetMat.SetTextureOffset ("_FoamTex", new Vector2(offset/4,offset*1.0f));
	
	}
}

/*
 * Spawns a name-text prefab above the object in Awake, parents it and faces it the other way, and
 * lets SetName change its TextMesh.
 */
using UnityEngine;

public class TitleName : MonoBehaviour {
	private GameObject mNameObject;
	private TextMesh mTm;

	void Awake(){
		Object go = Resources.Load("Core/prefabs/Pre_Name");
		Vector3 pos = transform.position;
		BoxCollider box = GetComponent<BoxCollider>();
		// Requires a BoxCollider. The name is raised by the collider's local height plus 0.2.
		pos.y += box.size.y + 0.2f;
		
		mNameObject = (GameObject)GameObject.Instantiate(go, pos, Quaternion.identity);
		if(null != mNameObject){
			mNameObject.transform.parent = transform;
			mNameObject.transform.right = -Vector3.right;
			mTm = mNameObject.GetComponent<TextMesh>();
		}
	}
	
	public void SetName(string text){
		if(null != mTm){
			mTm.text = text;
		}
	}
	
	void Update(){
	}
}

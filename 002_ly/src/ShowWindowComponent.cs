/*
 * Delays showing or hiding GameObjects. Show stores a target active state and a countdown for each
 * object. Update subtracts each frame's time, calls SetActive once the countdown reaches zero, and
 * then drops the entry. Destroyed objects are dropped without being touched, a new Show for the
 * same object replaces its pending entry, and Stop cancels it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShowWindowComponent : MonoBehaviour 
{
	private Dictionary<GameObject,WindowStatus> mWindowDelayer;
	private List<GameObject> removeKeys;
	
	class WindowStatus{
		public bool isShow;
		public float delayTime;
		public WindowStatus(){
			isShow = false;
			delayTime = 0;
		}
		
		public WindowStatus(bool show, float time){
			isShow = show;
			delayTime = time;
		}
	}
	
	void Awake(){
		mWindowDelayer = new Dictionary<GameObject,WindowStatus>();
		removeKeys = new List<GameObject>();
	}
	
	void Update (){
		removeKeys.Clear();
		
		foreach(GameObject obj in mWindowDelayer.Keys){
			if(null != obj){
				WindowStatus ws = mWindowDelayer[obj];
				ws.delayTime -= Time.deltaTime;
				if(ws.delayTime <= 0){
					obj.SetActive(ws.isShow);
					removeKeys.Add(obj);
				}
			}else{
				removeKeys.Add(obj);
			}
		}
		
		// Entries are removed in a second pass because the dictionary cannot be changed while its
		// keys are being enumerated.
		foreach(GameObject obj in removeKeys){
			mWindowDelayer.Remove(obj);
		}
	}
	
	/// <summary>
	/// 显示窗口.
	/// </summary>
	public void Show(GameObject obj, bool isShow, float delayTime){
		if(null != obj){
			WindowStatus ws = new WindowStatus(isShow, delayTime);
			mWindowDelayer[obj] = ws;
		}
	}
	
	/// <summary>
	/// 停止正在执行的显示操作
	/// </summary>
	public void Stop(GameObject obj){
		if(mWindowDelayer.ContainsKey(obj)){
			mWindowDelayer.Remove(obj);
		}
	}
}

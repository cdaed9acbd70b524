/*
 * Offline test that keeps a chosen clip playing through an AnimationController on the same object,
 * adding the controller if absent, and drives the time scale from AnimationSpeed. In net mode it
 * logs an error naming the root object and removes itself.
 */
using ly;
using UnityEngine;

/// <summary>
/// 测试动画播放
/// </summary>
[AddComponentMenu("Test/Play Animation Test")]
public class TestPlayAnimation : MonoBehaviour 
{
	private AnimationController mkCtrl = null;
	
	public AnimationClip PlayAnimation = null;
	
	public float AnimationSpeed = 1.0f;
	
	public bool IsAutoPlay = true;
	
	private void Awake()
	{
		if(Game.GetInstance().IsNetMode())
		{
			Debug.LogError(string.Format("[{0}]中包含脚本[TestPlayAnimation]", 
			               transform.root.name));
			GameObject.Destroy(this);
			return;
		}
		
		mkCtrl = GetComponent<AnimationController>();
		if(null == mkCtrl)
		{
			mkCtrl = gameObject.AddComponent<AnimationController>();
		}
		if (null == PlayAnimation)
		{
			PlayAnimation = animation.clip;
		}
	}
	
	private void Start()
	{
	}
	
	private void Update()
	{
		mkCtrl.SetDeltaTime(Time.deltaTime);
		// Time.timeScale is global, so this speed affects every time-scaled system in the scene,
		// not just this object.
		if (Time.timeScale != AnimationSpeed)
		{
			Time.timeScale = AnimationSpeed;
		}
	}
	
	private void LateUpdate()
	{
		AnimationState kState = mkCtrl.GetCurrentAnimation();
		string kStateName = string.Empty;
		if (kState != null)
		{
			kStateName = kState.name;
		}
		if (PlayAnimation != null && PlayAnimation.name != kStateName)
		{
			kState = animation[PlayAnimation.name];
			if (kState != null)
			{
				mkCtrl.PlayAnimation(kState);
			}
		}
		// With IsAutoPlay, the state is restarted once it stops playing, so the clip repeats.
		if (kState != null && IsAutoPlay)
		{
			if (!mkCtrl.IsPlaying(kState))
			{
				mkCtrl.PlayAnimation(kState);
			}
		}
	}
	
	private void OnDestroy()
	{
		if (null != mkCtrl)
		{
			GameObject.Destroy(mkCtrl);
		}
	}
}

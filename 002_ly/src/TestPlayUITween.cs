/*
 * Restarts the required UITweener from its beginning on the first frame after Start, then disables
 * itself; re-enabling replays it.
 */
using ly;
using UnityEngine;

/// <summary>
/// 测试播放UITween
/// </summary>
[RequireComponent (typeof(UITweener))]
[AddComponentMenu("Test/Play UITween")]
public class TestPlayUITween : MonoBehaviour 
{
	private UITweener mkUITweener = null;
		
	private void Start()
	{
		mkUITweener = GetComponent<UITweener>();
	}
	
	private void Update()
	{
		mkUITweener.Reset();
		mkUITweener.Play(true);
		enabled = false;
	}
}

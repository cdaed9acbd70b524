/*
 * Plays random secondary wait clips between loops of a primary wait clip on the legacy Animation
 * component. Start collects clips named DBActor.SECWAIT_NAME plus an index below
 * DBActor.MAX_SECWAIT_COUNT. It removes the script when there is no Animation, when the game is in
 * an instance, or when no such clip exists. Update counts time, and when an Actor is attached it
 * counts only while that Actor is waiting. Once the primary clip is playing and the timer passes a
 * random delay, it crossfades to a random secondary clip. That clip's end callback crossfades back
 * to the primary clip and restarts the timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ly
{
	/// <summary>
	/// 所有角色都可以加这个脚本，随机播放待机动作。
	/// 记得美术的待机动画不要Loop
	/// </summary>
	public class RandomWaitAnimation : MonoBehaviour
	{
		/// <summary>
		/// 主待机动作
		/// </summary>
		public string PrimaryWait = "wait";
		/// <summary>
		/// 播放完一次，随机播放一个副待机动作后，回到主待机前的等待随机时间最短值
		/// </summary>
		private float mWaitSeconds = 0f;
		/// <summary>
		/// Because mWaitSeconds starts at 0, the first secondary clip can play as soon as the
		/// primary clip is playing; after that, each delay is drawn between these two bounds.
		/// </summary>
		private float mWaitSecondsMin = 10f;
		private float mWaitSecondsMax = 15f;
		/// <summary>
		/// 播放待机动作等待时间单计时器
		/// </summary>
		private float mTime = 0f;
		/// <summary>
		/// 缓存Actor 
		/// </summary>
		private Actor actor;
		/// <summary>
		/// 除主待机外的副待机动作名
		/// </summary>
		private List<string> mSecondaryWaits = new List<string>();
		/// <summary>
		/// 当前播放的副待机动作名
		/// </summary>
		private string mCurWaitAnimationName = "";
		/// <summary>
		/// animation controller
		/// </summary>
		private AnimationController ac = null;
		/// <summary>
		/// All animations fade
		/// </summary>
		private float fadeTime = 0.02f;
		/// <summary>
		/// 有时副待机动作播放到一半会卡住，需要重新播放
		/// 非Actor的建筑可以设false
		/// </summary>
        public bool CheckActor = true;



		public void Awake()
		{
		}
		
		public void Start()
		{
			if (null == animation
                || Game.GetInstance().IsInInstance())
			{
				Destroy(this);
				return;
			}
			string strSecondaryWaitkPrefix = DBActor.SECWAIT_NAME;
            if (CheckActor)
            {
                actor = GetComponent<Actor>();
            }
			
			for (int i = 0; i < DBActor.MAX_SECWAIT_COUNT; ++i)
			{
				AnimationClip clip = animation.GetClip(strSecondaryWaitkPrefix + i);
				if (null != clip)
				{
					mSecondaryWaits.Add(clip.name);
				}
			}
			
			if (mSecondaryWaits.Count == 0)
			{
				Destroy(this);
				return;
			}
			
			ac = gameObject.GetComponent<AnimationController>();
			if (null == ac)
			{
				ac = gameObject.AddComponent<AnimationController>();
			}
			
			// Starts the primary clip here only when no Actor is attached.
			if (null == actor && null != animation.GetClip(PrimaryWait))
			{
                ac.CrossfadeAnimation(animation[PrimaryWait], fadeTime);
			}
		}
		
		public void Update()
		{
			if (null != actor)
			{
				if (actor.IsWaiting()) 
				{
					mTime += Time.deltaTime;
					if (ac.IsPlaying(PrimaryWait) && mTime >= mWaitSeconds)
					{
						RandomSecondaryWait();
					}
				}
				else 	
				{
					// Leaving the wait state resets the timer, so a full delay must pass after the
					// Actor starts waiting again.
					mTime = 0f;
					mCurWaitAnimationName = "";
				}
			}
			else
			{
				mTime += Time.deltaTime;
				if (ac.IsPlaying(PrimaryWait) && mTime >= mWaitSeconds)
				{
					RandomSecondaryWait();
				}
			}
		}
		
		protected void RandomSecondaryWait()
		{
			if (mSecondaryWaits.Count == 0)
			{
				return;
			}
			mTime = 0f;
			mWaitSeconds = veltalix.Maths.Random_.Range(mWaitSecondsMin, mWaitSecondsMax);
			
			int iIndex = veltalix.Maths.Random_.Range(0, mSecondaryWaits.Count - 1);	
			mCurWaitAnimationName = mSecondaryWaits[iIndex];
            ac.CrossfadeAnimation(animation[mCurWaitAnimationName], fadeTime);
			ac.RegisterPlayEnd(AnimationTrigger_actor, null);
		}
		
		protected void CrossFadePrimaryWait()
		{
            ac.CrossfadeAnimation(animation[PrimaryWait], fadeTime);
		}
		
		protected void AnimationTrigger_actor(object arg)
		{
			mTime = 0f;
			CrossFadePrimaryWait();
		}
	}
}

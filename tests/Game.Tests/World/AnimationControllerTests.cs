using Game.Tests.Part001;
using UnityEngine;
using Xunit;

namespace Game.Tests.World
{
	/// <summary>AnimationController, as actors use it: their Update hands it each frame's time.</summary>
	public class AnimationControllerTests : EngineTest
	{
		AnimationState mState;
		AnimationController mCtrl;
		EffectOptionComponent mEffects;

		void Model(WrapMode wrap)
		{
			GameObject go = new GameObject("model");
			Animation anim = go.AddComponent<Animation>();
			AnimationClip clip = new AnimationClip();
			clip.name = "attack";
			clip.length = 1f;
			anim.AddClip(clip, "attack");
			mState = anim["attack"];
			mState.wrapMode = wrap;
			mEffects = go.AddComponent<EffectOptionComponent>();
			EffectTrigger trigger = new EffectTrigger();
			trigger.animationName = "attack";
			trigger.Frame = 15f;
			trigger.InWorld = true;
			mEffects.EffectTriggerSet = new EffectTrigger[] { trigger };
			mCtrl = go.AddComponent<AnimationController>();
			mCtrl.Init();
		}

		static int Effects()
		{
			return Object.FindObjectsOfType<DestroyByTimeComponent>().Length;
		}

		[Fact]
		public void TriggerFiresAtItsFrameAndTheEndCallbackOnceAtTheEnd()
		{
			Model(WrapMode.Once);
			int ends = 0;
			mCtrl.PlayAnimation(mState);
			mCtrl.RegisterPlayEnd(o => ends++, null);

			mCtrl.SetDeltaTime(0.4f);
			Assert.Equal(0, Effects());
			mCtrl.Pause(true);
			mCtrl.SetDeltaTime(0.4f);
			Assert.Equal(0.4f, mState.time, 4);
			mCtrl.Pause(false);
			// Frame 15 at 30 frames a second is 0.5 s.
			mCtrl.SetDeltaTime(0.2f);
			Assert.Equal(1, Effects());
			Assert.True(mCtrl.IsPlaying("attack"));

			mCtrl.SetDeltaTime(0.5f);
			Assert.False(mCtrl.IsPlaying("attack"));
			Assert.Equal(1, ends);
			mCtrl.SetDeltaTime(0.5f);
			Assert.Equal(1, ends);
			Assert.Equal(1, Effects());
		}

		[Fact]
		public void LoopingStateWrapsFiresItsTriggerEachRoundAndNeverEnds()
		{
			Model(WrapMode.Loop);
			bool ended = false;
			mCtrl.PlayAnimation(mState);
			mCtrl.RegisterPlayEnd(o => ended = true, null);

			for (int i = 0; i < 5; i++)
			{
				mCtrl.SetDeltaTime(0.45f);
			}
			Assert.Equal(0.25f, mState.time, 4);
			Assert.Equal(2, Effects());
			Assert.True(mCtrl.IsPlaying());
			Assert.False(ended);
		}
	}
}

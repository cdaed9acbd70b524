using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part001
{
	[Collection("Engine")]
	public class EffectComponentTests : EngineTest
	{
		GameObject mOwner, mHand, mSlash;
		Animation mOwnerAnim;
		EffectOptionComponent mEffects;
		List<EffectTrigger> mRegistered = new List<EffectTrigger>();
		ComponentHelper.delIsHit mOldIsHit = ComponentHelper.IsHit;

		static Animation WithClip(GameObject go, string name)
		{
			Animation anim = go.AddComponent<Animation>();
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.length = 1f;
			anim.AddClip(clip, name);
			return anim;
		}

		/// <summary>A model with an "attack" clip and a hand bone, and an effect prefab with an animation of its own.</summary>
		public EffectComponentTests()
		{
			ComponentHelper.IsHit = p => true;
			mOwner = new GameObject("owner");
			mOwnerAnim = WithClip(mOwner, "attack");
			GameObject bip = new GameObject("Bip");
			bip.transform.parent = mOwner.transform;
			mHand = new GameObject("Hand");
			mHand.transform.parent = bip.transform;
			mHand.transform.localPosition = new Vector3(0f, 1f, 0.5f);
			mSlash = new GameObject("slash");
			WithClip(mSlash, "swing");
			mEffects = mOwner.AddComponent<EffectOptionComponent>();
			mEffects.RegisterTriggerCB = t => mRegistered.Add(t);
		}

		public override void Dispose()
		{
			ComponentHelper.IsHit = mOldIsHit;
			base.Dispose();
		}

		EffectTrigger Trigger(bool inWorld, bool interruptible)
		{
			return new EffectTrigger { animationName = "attack", boneName = "owner/Bip/Hand", LifeTime = 0.5f, Effect = mSlash, InWorld = inWorld, InterrputEnable = interruptible };
		}

		[Fact]
		public void EffectOnABoneRunsAtTheOwnersClipSpeedPausesAndGoesAfterItsLifeTime()
		{
			EffectTrigger trigger = Trigger(false, true);
			mEffects.EffectTriggerSet = new[] { trigger, new EffectTrigger() };
			mEffects.Init();
			Assert.Equal(new[] { trigger }, mRegistered);
			Assert.Same(mHand.transform, trigger.Bone);
			Assert.Same(mOwnerAnim.GetClip("attack"), trigger.SimulateAnimation);

			mOwnerAnim["attack"].speed = 2f;
			mEffects.PlayEffect(0);
			GameObject fx = Assert.Single(mHand.transform.GetComponentsInChildren<Animation>()).gameObject;
			Assert.Equal("slash(Clone)", fx.name);
			Assert.Equal(mHand.transform.position, fx.transform.position);
			Assert.Equal(2f, fx.animation["swing"].speed);

			mEffects.PauseEffects(true);
			StandIn.Step(30);
			Assert.True(fx != null);
			Assert.Equal(0f, fx.animation["swing"].speed);

			mEffects.PauseEffects(false);
			mOwnerAnim["attack"].speed = 0.5f;
			StandIn.Step(1);
			Assert.Equal(0.5f, fx.animation["swing"].speed);
			StandIn.Step(16);
			Assert.True(fx == null);
		}

		[Fact]
		public void WorldEffectStaysWhereTheBoneWasAndOnlyInterruptibleOnesGoWithTheOwner()
		{
			mEffects.EffectTriggerSet = new[] { Trigger(true, true), Trigger(true, false) };
			mEffects.Init();
			mEffects.PlayEffect(0);
			mEffects.PlayEffect(1);
			List<GameObject> spawned = new List<GameObject>(GameObject.FindObjectsOfType<GameObject>()).FindAll(g => g.name == "slash(Clone)");
			Assert.Equal(2, spawned.Count);
			Assert.All(spawned, g => Assert.Null(g.transform.parent));
			Assert.All(spawned, g => Assert.Equal(new Vector3(0f, 1f, 0.5f), g.transform.position));

			Object.Destroy(mOwner);
			StandIn.Step(2);
			Assert.Same(spawned[1], Assert.Single(spawned.FindAll(g => g != null)));
		}
	}
}

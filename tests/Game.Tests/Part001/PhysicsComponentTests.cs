using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part001
{
	[Collection("Engine")]
	public class PhysicsComponentTests : EngineTest
	{
		[Fact]
		public void ColliderDelayEnableAddsOneTriggerBoxAfterTheDelay()
		{
			GameObject go = new GameObject("trap");
			ColliderDelayEnableComponent delay = go.AddComponent<ColliderDelayEnableComponent>();
			delay.DelayTime = 0.2f;
			delay.ColliderCenter = new Vector3(0f, 1f, 0f);
			delay.ColliderSize = new Vector3(2f, 2f, 2f);

			StandIn.Step(5);
			Assert.Null(go.GetComponent<BoxCollider>());

			StandIn.Step(10);
			BoxCollider box = Assert.Single(go.GetComponents<BoxCollider>());
			Assert.True(box.isTrigger);
			Assert.Equal(new Vector3(0f, 1f, 0f), box.center);
			Assert.Equal(new Vector3(2f, 2f, 2f), box.size);
			Assert.False(delay.enabled);
		}

		[Fact]
		public void BreakableHidesItsPartsUntilBrokenThenShowsThemAndPlaysItsSounds()
		{
			// as a scene holds it: the prop is set up, then wakes when its object turns active
			GameObject prop = new GameObject("crate");
			prop.SetActive(false);
			Collider box = prop.AddComponent<BoxCollider>();
			GameObject pieces = new GameObject("pieces");
			AutoTransfromComponent script = new GameObject("script").AddComponent<AutoTransfromComponent>();
			Animation anim = prop.AddComponent<Animation>();
			AnimationClip clip = new AnimationClip();
			clip.length = 1f;
			anim.AddClip(clip, "break");
			BreakableCompnent breakable = prop.AddComponent<BreakableCompnent>();
			breakable.BreakActiveObjects = new GameObject[] { pieces, null };
			breakable.BreakEnableScript = new MonoBehaviour[] { script };
			breakable.BreakAnimation = anim;
			AudioClip sound = new AudioClip();
			breakable.BreakSound = new AudioClip[] { sound, null };
			List<AudioClip> played = new List<AudioClip>();
			ComponentHelper.delBindAudio old = ComponentHelper.BindAudio;
			ComponentHelper.BindAudio = (root, c, loop) =>
			{
				Assert.Same(prop, root);
				played.Add(c);
				return null;
			};
			try
			{
				prop.SetActive(true);
				Assert.False(pieces.activeSelf);
				Assert.False(script.enabled);
				Assert.False(breakable.IsBroken);

				breakable.Break();
				Assert.True(pieces.activeSelf);
				Assert.True(script.enabled);
				Assert.False(box.enabled);
				Assert.True(anim.IsPlaying("break"));
				Assert.Equal(new[] { sound }, played);
				Assert.True(breakable.IsBroken);
			}
			finally
			{
				ComponentHelper.BindAudio = old;
			}
		}

		[Fact]
		public void RagdollDropsTheTaggedWeaponsAfterAMomentAndRecoverPutsThemBack()
		{
			GameObject actor = new GameObject("actor");
			actor.SetActive(false);
			actor.layer = LayerMask.NameToLayer("Player");
			GameObject hips = new GameObject("hips");
			hips.transform.parent = actor.transform;
			Rigidbody root = hips.AddComponent<Rigidbody>();
			hips.AddComponent<BoxCollider>();
			GameObject hand = new GameObject("hand");
			hand.transform.parent = hips.transform;
			GameObject sword = new GameObject("sword");
			sword.tag = "Weapon";
			sword.transform.parent = hand.transform;
			sword.transform.localPosition = new Vector3(0f, 1f, 0f);
			Collider swordBox = sword.AddComponent<BoxCollider>();
			Rigidbody swordBody = sword.AddComponent<Rigidbody>();
			GameObject ring = new GameObject("ring");
			ring.transform.parent = hand.transform;
			CharacterJointConfigComponent ragdoll = actor.AddComponent<CharacterJointConfigComponent>();
			ragdoll.RootRigidbody = root;
			ragdoll.WeaponSearchNode = new Transform[] { hand.transform };

			actor.SetActive(true);
			Assert.True(root.isKinematic);
			Assert.False(root.useGravity);
			Assert.False(swordBox.enabled);
			Assert.True(swordBody.isKinematic);
			Assert.Equal(actor.layer, sword.layer);

			ragdoll.EnableCharacterJoints(true);
			Assert.False(root.isKinematic);
			Assert.Equal(LayerMask.NameToLayer("PhysicsBone"), hips.layer);
			StandIn.Step(3);
			Assert.Same(hand.transform, sword.transform.parent);

			StandIn.Step(5);
			Assert.Same(actor.transform, sword.transform.parent);
			Assert.Same(hand.transform, ring.transform.parent);
			Assert.True(swordBox.enabled);
			Assert.False(swordBody.isKinematic);
			Assert.Equal(LayerMask.NameToLayer("PhysicsBone"), sword.layer);

			hips.transform.localPosition = new Vector3(0f, -2f, 0f);
			sword.transform.position = new Vector3(5f, 0f, 0f);
			ragdoll.RecoverPosAndRot();
			Assert.Equal(Vector3.zero, hips.transform.localPosition);
			Assert.Same(hand.transform, sword.transform.parent);
			Assert.Equal(new Vector3(0f, 1f, 0f), sword.transform.localPosition);
		}
	}
}

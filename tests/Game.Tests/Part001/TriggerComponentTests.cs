using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Part001
{
	[Collection("Engine")]
	public class TriggerComponentTests : EngineTest
	{
		static Collider Body(string name, string layer)
		{
			GameObject go = new GameObject(name);
			go.layer = LayerMask.NameToLayer(layer);
			return go.AddComponent<BoxCollider>();
		}

		[Fact]
		public void PortalCallsBackOnTheFrameAfterAPlayerEntersAndOnlyOnceWhenAskedTo()
		{
			GameObject zone = new GameObject("portal");
			Collider box = zone.AddComponent<BoxCollider>();
			PortalColliderComponent portal = zone.AddComponent<PortalColliderComponent>();
			Assert.Equal(LayerMask.NameToLayer("Ignore Raycast"), zone.layer);
			portal.mbColOnce = true;
			List<Collider> entered = new List<Collider>();
			portal.mkTriggerCB = (caller, other) =>
			{
				Assert.Same(portal, caller);
				entered.Add(other);
			};

			// what the physics engine sends when a body enters the trigger
			zone.SendMessage("OnTriggerEnter", Body("monster", "Monster"));
			zone.SendMessage("OnTriggerStay", Body("player", "Player"));
			StandIn.Step(2);
			Assert.Empty(entered);
			Assert.True(box.enabled);

			Collider player = Body("player", "Player");
			zone.SendMessage("OnTriggerEnter", player);
			Assert.False(box.enabled);
			Assert.Empty(entered);
			StandIn.Step(1);
			Assert.Equal(new[] { player }, entered);
		}

		[Fact]
		public void DefaultLoadAssetLoadsByTheResourcesNameAndCallsBackWithTheGivenName()
		{
			string gotName = null;
			Object gotAsset = null;
			object gotData = null;
			ComponentHelper.DefaultLoadAsset("Resources/fx/box.prefab", (name, obj, data) =>
			{
				gotName = name;
				gotAsset = obj;
				gotData = data;
			}, 42);

			Assert.Equal("Resources/fx/box.prefab", gotName);
			Assert.Equal(42, gotData);
			Assert.Same(Resources.Load("fx/box"), gotAsset);
		}
	}
}

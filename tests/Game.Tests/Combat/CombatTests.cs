using System.Linq;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;
using zenvodor.protocol;

namespace Game.Tests.Combat
{
	/// <summary>Jobs 16–19 and 23: moving and attacking, other players entering and leaving the view, a portal's
	/// level limit and map change, entering an instance, another player's panel.</summary>
	[Collection("Engine")]
	public class CombatTests : Server.ServerTest
	{
		GameServer.Character mHero;

		/// <summary>The seeded character logged in with the start in net mode, standing in its map.</summary>
		void EnterWorld(short level)
		{
			mHero = Seed("tester", "Hero", level);
			LogIn("tester", "--mode", "Editor,Net");
			PickFirstCharacter();
		}

		static ly.Game Game()
		{
			return ly.Game.GetInstance();
		}

		GameServer.Combat.Unit Held
		{
			get { return GameServer.Combat.Of(mHero); }
		}

		/// <summary>What the engine does when the local player (its prefab on the Player layer) walks into a portal.</summary>
		static void WalkInto(uint target, int levelLimit)
		{
			Actor me = Game().GetLocalPlayer();
			me.gameObject.layer = LayerMask.NameToLayer("Player");
			Object.FindObjectsOfType<PortalColliderComponent>()
				.Single(p => p.TargetID == target && ((PortalArgs)p.mkArgs).PortalData.level_limit == levelLimit)
				.SendMessage("OnTriggerEnter", me.GetComponent<Collider>());
		}

		[Fact]
		public void APortalRefusesALowCharacterAndTakesOneHighEnoughToTheNextMap()
		{
			EnterWorld(12);
			WalkInto(1002, 30);
			Until(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text == "角色等级未达到30级，暂时不能进入"), "the level limit message");
			Assert.Equal(1001u, mHero.Scene);

			WalkInto(1002, 1);
			Until(() => Game().CurSceneTypeID == 1002 && Game().GetLocalPlayer() != null, "the next map");
			Assert.Equal(1002u, mHero.Scene);
		}

		/// <summary>The goal window's "go" runs the player to the instance portal; there the instance map opens, and its
		/// first hole's description enters it.</summary>
		void EnterInstance()
		{
			((UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow")).GotoInstPortal();
			Until(() => Held.Moves == 1, "the move");
			Assert.Equal(100, Held.Pos.x);
			WalkInto(0, 1);
			Until(() => Shown("UIInstanceMapWindow"), "the instance map");
			Run("click Hole0");
			Assert.True(Shown("UIInstDescWindow"));
			Run("click EnterInstBtn");
			Until(() => Game().GetFSM().GetCurState() is PlayingInstanceState && Shown("UIInstanceWindow"), "the instance");
			Assert.Equal(20001u, mHero.Scene);
		}

		[Fact]
		public void AnInstanceIsEnteredFromItsPortalAndTheKeysMoveAndAttackInIt()
		{
			EnterWorld(12);
			EnterInstance();
			Actor me = Game().GetLocalPlayer();
			float x = 0;
			int moves = Held.Moves;
			// (the keys answer once the instance's ready countdown is over)
			Until(() => { x = me.Trans.position.x; Run("key D 5"); return Held.Moves > moves; }, "the walk");
			Until(() => Held.Pos.x == (int)(me.Trans.position.x * 100), "the walk's stop");
			Assert.True(me.Trans.position.x < x);
			// the attack axis ("Command0", a key of the project's input settings) held for a few frames
			Input.SetAxis("Command0", 1);
			Start.Frames(5);
			Input.SetAxis("Command0", 0);
			Until(() => Held.Skills > 0, "the skill start");
			Assert.Equal(201001u, Held.LastSkill);
		}

		[Fact]
		public void TheInstancesExitButtonTakesThePlayerBackToItsMap()
		{
			EnterWorld(12);
			EnterInstance();
			Run("click ExitInstanceBtn");
			Run("click OkBtn");
			Until(() => Game().GetFSM().GetCurState() is PlayingMapState && Shown("UIMainmapWindow"), "the map");
			Assert.Equal(1001u, mHero.Scene);
		}

		/// <summary>A second player's client, reduced to the requests that bring its character into its scene.</summary>
		class Peer : Net.NetClient.IListener
		{
			public readonly Net.NetClient Net = new Net.NetClient();
			public bool Connected;

			public void OnConnect() { Connected = true; }
			public void OnDisconnect(int e) { }
			public void OnDataReply(byte[] data) { }

			public void Send(byte[] data)
			{
				Net.SendData(data);
				Net.Update();
			}
		}

		[Fact]
		public void AnotherPlayerIsSeenEnteringAndLeavingTheMap()
		{
			GameServer.Character rival = Server.Store.AddCharacter(Server.Store.AddAccount("rival", null, null), "Rival", 3);
			rival.Flags = 1;
			EnterWorld(12);
			Peer peer = new Peer();
			peer.Net.mListener = peer;
			peer.Net.Start("127.0.0.1", Server.Port);
			Until(() => { peer.Net.Update(); return peer.Connected; }, "the second connection");
			foreach (string data in new[] { "rival", AssetManager.GetMD5("secret") })
				peer.Send(new zenvodor.protocol.c2fep.ReqLogin { Data = data }.ToBin());
			peer.Send(new c2ws.ReqEnterGame { obj_idx = rival.Id }.ToBin());
			peer.Send(new PackBaseCTS(c2ws.kMSGIDX_ENTER_SCENE).ToBin());
			peer.Send(new PackBaseCTS(c2ss.kMSGIDX_SCENE_RES_LOADED).ToBin());

			zenvodor.app.unit.UnitID id = GameServer.Combat.IdOf(rival);
			Until(() => Game().MainInterface.GetActor(id) != null, "the other player");
			Assert.Equal("Rival", Game().MainInterface.GetActor(id).UserName);

			peer.Send(new c2ss.ReqTransfer { dst_scene_type_idx = 1002 }.ToBin());
			Until(() => Game().MainInterface.GetActor(id) == null, "the other player gone");
			peer.Net.Stop();
		}

		[Fact]
		public void AnotherPlayersPanelShowsTheirCharacter()
		{
			GameServer.Character rival = Server.Store.AddCharacter(Server.Store.AddAccount("rival", null, null), "Rival", 3);
			rival.Level = 20;
			EnterWorld(12);
			ItemManager.SendReqOtherPlayerInfo("Rival");
			Until(() => Shown("UIActorMainWindow"), "the other player's panel");
			zenvodor.app.unit.ActorInfo shown = ItemManager.GetInstance().GetFriendInfo(rival.Id);
			Assert.Equal("Rival", shown.name);
			Assert.Equal(20, shown.level);
		}
	}
}

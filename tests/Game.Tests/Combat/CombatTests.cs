using System.Reflection;
using System.Linq;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;
using Quest = GameServer.Quest;
using zenvodor.protocol;

namespace Game.Tests.Combat
{
	/// <summary>Moving (by taps on maps, by keys in instances) and attacking, other players entering and
	/// leaving the view, a portal's level limit and map change, the prologue's portal to the town, entering an instance, fighting it to its end (reward, exp, relive, bought time, exit; lost and left, the grow-up window), auto-clearing
	/// it, the quest chase and NPC talk, another player's panel.</summary>
	[Collection("Engine")]
	public class CombatTests : Server.ServerTest
	{
		GameServer.Character mHero;

		public CombatTests()
		{
			ResetQuestManagers();
		}

		/// <summary>The quest and NPC managers are made once a run (the quest manager with its order tables) and
		/// subscribe to that run's game: an earlier test's are dropped, without their finalizers, which would
		/// unsubscribe from this test's game.</summary>
		internal static void ResetQuestManagers()
		{
			System.GC.SuppressFinalize(TaskManager.mInstance ?? new object());
			System.GC.SuppressFinalize(NpcManager.mInstance ?? new object());
			TaskManager.mInstance = null;
			NpcManager.mInstance = null;
			foreach (string order in new[] { "mTaskOrder", "mTaskChaseOrder" })
				((System.Collections.IDictionary)typeof(TaskManager).GetField(order, System.Reflection.BindingFlags.Static
					| System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
		}

		/// <summary>The seeded character logged in with the start in net mode, standing in its map; the stand-in's
		/// record of its finished instance slots (map 1) is set first.</summary>
		void EnterWorld(short level, params int[] finished)
		{
			mHero = Seed("tester", "Hero", level);
			foreach (int slot in finished)
				GameServer.Instance.HookOf(mHero).Finished[1, slot] = 1;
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

		/// <summary>A tap on the portal to that map (of that level limit): the player walks into it.</summary>
		void WalkInto(uint target, int levelLimit)
		{
			Tap(Object.FindObjectsOfType<PortalColliderComponent>()
				.Single(p => p.TargetID == target && ((PortalArgs)p.mkArgs).PortalData.level_limit == levelLimit).transform.position);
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

		[Fact]
		public void ANewCharactersQuestChaseLeadsOutOfThePrologueThroughItsPortalToTheNpcInTown()
		{
			mHero = Seed("tester", "Hero", 1);
			mHero.Flags = 0;   // (as created: never in the world yet)
			LogIn("tester", "--mode", "Editor,Net");
			PickFirstCharacter();
			Assert.Equal(1014u, Game().CurSceneTypeID);
			Until(() => Says("初到青石镇"), "the first quest");
			Run("click TaskChaseBtn");
			Until(() => Shown("UINpcTaskWindow"), "the NPC of the quest");
			Assert.Equal(1001u, Game().CurSceneTypeID);
			Assert.Equal(1001u, mHero.Scene);
		}

		/// <summary>The player walks into the instance portal; there the instance map opens, and a hole shows its
		/// instance's description.</summary>
		void OpenInstance(int hole)
		{
			WalkInto(0, 1);
			Until(() => Shown("UIInstanceMapWindow"), "the instance map");
			Run("click Hole" + hole);
			Assert.True(Shown("UIInstDescWindow"));
		}

		/// <summary>The description of the map's first (or another) hole enters its instance, for the stamina it names.</summary>
		void EnterInstance(int hole = 0, uint instance = 20001)
		{
			OpenInstance(hole);
			Assert.Equal("10", Label("PowerCostLabel"));
			Run("click EnterInstBtn");
			// the character stands in the instance a frame or more after its window shows, when the server's unit comes
			Until(() => Game().GetFSM().GetCurState() is PlayingInstanceState && Shown("UIInstanceWindow") && Game().GetLocalPlayer() != null, "the instance");
			Assert.Equal(instance, mHero.Scene);
			Assert.Equal(90, GameServer.Items.Of(mHero).Vp);
		}

		[Fact]
		public void TapsWalkThePlayerOverTheGroundIntoTheInstanceAndTheKeysMoveAndAttackInIt()
		{
			EnterWorld(12);
			Vector3 spot = new Vector3(3, 0, 1);
			Tap(spot);
			Until(() => Held.Moves == 1 && Vector3.Distance(Game().GetLocalPlayer().Trans.position, spot) < 0.01f, "the walk to the spot");
			EnterInstance();
			Actor me = Game().GetLocalPlayer();
			float x = 0;
			int moves = Held.Moves;
			// (the keys answer once the instance's ready countdown is over)
			Until(() => { x = me.Trans.position.x; Run("key D 5"); return Held.Moves > moves; }, "the walk");
			Until(() => Held.Pos.x == (int)(me.Trans.position.x * 100), "the walk's stop");
			Assert.True(me.Trans.position.x < x);
			// the jump axis ("Command1", K) alone jumps; K then the attack axis ("Command0", J) held for a few frames attacks
			Run("key K");
			Until(() => me.IsJumping() && me.Trans.position.y > 0, "the jump");
			Until(() => me.IsGrounded() && !me.IsJumping() && !me.IsPlayingGrounded(), "the landing");
			Run("key K");
			Run("key J 5");
			Until(() => Held.Skills > 0, "the skill start");
			Assert.Equal(201001u, Held.LastSkill);
		}

		/// <summary>Fights the instance's monsters with the keys (J attacks) at a player's pace (the monsters strike at the
		/// wall clock's): walks up to the nearest one, turns to it and attacks, until every monster is dead.</summary>
		void FightToTheEnd()
		{
			Until(() => Game().MainInterface.ActorSet.Values.OfType<Monster>().Any(), "the monsters");
			Until(() =>
			{
				Actor me = Game().GetLocalPlayer();
				Assert.False(me.IsDead(), "the player fell");
				Actor foe = Game().MainInterface.ActorSet.Values.OfType<Monster>().Where(m => !m.IsDead())
					.OrderBy(m => Mathf.Abs(m.Trans.position.x - me.Trans.position.x)).FirstOrDefault();
				if (foe == null)
					return true;
				float dx = foe.Trans.position.x - me.Trans.position.x;
				Run("key " + (dx > 0 ? "A" : "D") + (Mathf.Abs(dx) > 1.5f ? " 5" : ""));
				Run("key J 3");
				Start.Frames(10);
				System.Threading.Thread.Sleep(500);
				return false;
			}, "the monsters dead");
		}

		/// <summary>The developer console's instance command takes the character from its map into that instance.</summary>
		void EnterByConsole(uint instance)
		{
			Run("console instance " + instance);
			Until(() => Game().GetFSM().GetCurState() is PlayingInstanceState && Shown("UIInstanceWindow"), "the instance");
			Assert.Equal(instance, mHero.Scene);
		}

		/// <summary>Walks in between the instance's two monsters and stays there, without fighting back, until their blows
		/// (the stand-in's pace: about half a minute of the wall clock) have killed the player.</summary>
		void FallToTheMonsters()
		{
			Until(() => Game().MainInterface.ActorSet.Values.OfType<Monster>().Count() == 2, "the monsters");
			Actor me = Game().GetLocalPlayer();
			float between = Game().MainInterface.ActorSet.Values.OfType<Monster>().Average(m => m.Trans.position.x);
			Until(() =>
			{
				System.Threading.Thread.Sleep(80);
				if (me.Trans.position.x < between - 0.2f)
					Run("key A 3");
				return me.IsDead();
			}, "the fall");
		}

		[Fact]
		public void AnInstanceFoughtToItsEndShowsTheRewardDrawsAnItemAndOpensTheNextInstance()
		{
			EnterWorld(1);
			EnterInstance();
			FightToTheEnd();
			Until(() => Shown("UIInstRewardWindow") && Object.FindObjectsOfType<UILabel>().Any(l => l.name == "ExpLabel" && l.text == "100"), "the reward");
			Until(() => DBActor.LocalActorInfo.exp == 100 && DBActor.LocalActorInfo.silver == 5050, "the exp and silver");
			Assert.Equal(2, mHero.Level);
			Assert.NotEqual("00:00:00", Label("InstTimeLabel"));   // the fight's time
			int iron = ItemManager.GetInstance().GetItemCount(30001);
			Run("click InstLotteryBtn");
			Until(() => Says("获得: "), "the drawn item");
			Until(() => ItemManager.GetInstance().GetItemCount(30001) == iron + 1, "the drawn item in the bag");
			Run("click ExitInstBtn");
			Until(() => Game().GetFSM().GetCurState() is PlayingMapState, "the map");
			Assert.True(TaskManager.GetInstance().InstHasFinish(1, 1));
			Assert.True(TaskManager.GetInstance().InsCanDo(1, 2));
		}

		[Fact]
		public void AFallenPlayerIsRelivedFromTheFailWindow()
		{
			EnterWorld(1);
			EnterByConsole(20001);
			FallToTheMonsters();
			Until(() => Says("10绑定金币[-]立即复活"), "the relive offer");
			Run("click ReliveBtn");
			Until(() => !Game().GetLocalPlayer().IsDead() && !Shown("UIInstRewardWindow"), "the relive");
			Until(() => Game().GetLocalPlayer().IsInvincible, "the relive protection");
			Until(() => DBActor.LocalActorInfo.bind_gold == 90, "the relive's price");
		}

		[Fact]
		public void AnInstanceLostAndLeftOpensTheGrowUpWindow()
		{
			EnterWorld(12);   // (the window is for a level above 8)
			EnterByConsole(20001);
			FallToTheMonsters();
			Until(() => Says("10绑定金币[-]立即复活"), "the fail window");
			Run("click UIRoot(Clone)/Camera/UIInstRewardWindow/Reason/Dead/ExitInstBtn");
			Run("click OkBtn");
			Until(() => Shown("UIGrowUpWindow"), "the grow-up window");
			Assert.True(Says("分享有礼"));
			Run("click BagItem1");
			Until(() => Shown("UIShareWindow"), "the share window");
		}

		[Fact]
		public void ATimedInstanceRunsOutAndBoughtTimeResumesIt()
		{
			EnterWorld(12);
			EnterByConsole(20002);
			Until(() => Says("10绑定金币[-]购买3分钟时间"), "the time over");
			Run("click BuyTimeBtn");
			Until(() => !Shown("UIInstRewardWindow") && Game().GetFSM().GetCurState() is PlayingInstanceState, "the resumed instance");
			Assert.Equal(90, GameServer.Items.Of(mHero).BindGold);
			Start.Frames(90);
			Assert.False(Shown("UIInstRewardWindow"));
		}

		[Fact]
		public void AFinishedInstanceIsAutoClearedAndSpedUpToItsResults()
		{
			EnterWorld(12, 1);
			OpenInstance(0);
			Run("click HookInstBtn");
			Assert.True(Shown("UIInstanceHookWindow"));
			Run("click BtnSpdup");
			Until(() => Says("加速"), "the auto-clear");
			Assert.Equal(20001u, GameServer.Instance.HookOf(mHero).Instance);
			Until(() => DBActor.LocalActorInfo.vp == 95, "the run's stamina");
			// left to run out its minute (the stand-in's time a run), the run gives its result and the auto-clear ends
			System.Threading.Thread.Sleep(60000);
			Until(() => Says("第1次") && Says("人物+100") && DBActor.LocalActorInfo.silver == 5050, "the run's result");
			Until(() => Says("开始挂机"), "the end of the run out auto-clear");
			Run("click BtnSpdup");
			Until(() => Says("加速") && DBActor.LocalActorInfo.vp == 90, "the second auto-clear");
			Run("click BtnSpdup");
			Assert.Contains("1绑定金币", Notice());
			Run("click OkBtn");
			Until(() => Says("人物+100") && DBActor.LocalActorInfo.silver == 5100, "the results");
			Until(() => DBActor.LocalActorInfo.bind_gold == 99, "the speed-up's price");
			Until(() => Says("开始挂机"), "the end of the auto-clear");
		}

		[Fact]
		public void TheInstancesExitButtonTakesThePlayerBackToItsMap()
		{
			EnterWorld(12);
			EnterByConsole(20001);
			Run("click ExitInstanceBtn");
			Run("click OkBtn");
			Until(() => Game().GetFSM().GetCurState() is PlayingMapState && Shown("UIMainmapWindow"), "the map");
			Assert.Equal(1001u, mHero.Scene);
		}

		/// <summary>The main map's quest chase runs the player to the quest's NPC; its window lists the quest, and its
		/// talk picks it.</summary>
		void TalkToTheQuestNpc(string status, string quest = "初到青石镇")
		{
			Run("click TaskChaseBtn");
			Until(() => Says("【主线】" + quest + "（" + status + "）"), "the NPC's quest");
			Run("click UIRoot(Clone)/Camera/UINpcTaskWindow/Task_0/TaskBtn");
			Assert.True(Shown("UINpcSelectedTaskWindow"));
		}

		[Fact]
		public void TheQuestChaseLeadsToTheNpcWhoseTalkAcceptsAndCommitsTheQuest()
		{
			EnterWorld(1);
			Until(() => Says("初到青石镇"), "the quest to chase");
			TalkToTheQuestNpc("可接");
			Assert.True(Says("欢迎来到青石镇。"));
			Run("click AcceptTaskBtn");
			Until(() => Quest.Of(mHero).Active.ContainsKey(1) && TaskManager.GetInstance().ActiveTasks.ContainsKey(1), "the accepted quest");
			TalkToTheQuestNpc("完成");
			Run("click FinishTaskBtn");
			Until(() => DBActor.LocalActorInfo.level == 2, "the next level");
			// the level-up aura (LocalPlayer.OnLevelup), a table row of its own
			Assert.True(Game().GetLocalPlayer().AuraCtrl.IsAuraEffective(47));
			Until(() => Says("恭喜升级！"), "the level-up notice");
			Until(() => Says("清剿山贼"), "the next quest");
			Assert.Equal(new ushort[] { 1 }, Quest.Of(mHero).Finished);
			Assert.Equal(2, mHero.Level);
			// the next asks for four 木桩怪 of 20001, which holds two: it is done after two wins
			TalkToTheQuestNpc("可接", "清剿山贼");
			Run("click AcceptTaskBtn");
			for (int win = 1; win <= 2; win++)
			{
				EnterByConsole(20001);
				FightToTheEnd();
				Until(() => Shown("UIInstRewardWindow"), "the reward");
				Run("click InstLotteryBtn");
				Run("click ExitInstBtn");
				Until(() => Game().GetFSM().GetCurState() is PlayingMapState && Shown("UIMainmapWindow"), "the map");
				Until(() => TaskManager.GetInstance().ActiveTasks[2].GetTaskFinishDesc().Contains("(" + 2 * win + "/4)"), "the count");
			}
			TalkToTheQuestNpc("完成", "清剿山贼");
			Run("click FinishTaskBtn");
			Until(() => Quest.Of(mHero).Finished.Contains(2) && !TaskManager.GetInstance().ActiveTasks.ContainsKey(2), "the quest handed in");
			Until(() => Says("【主线】清剿山贼（可接）"), "the last main quest offered again");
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

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AnotherPlayerIsSeenEnteringAndLeavingTheMap(bool disconnects)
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

			if (disconnects)
				peer.Net.Stop();
			else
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
			Assert.Equal(50, shown.magic_attack);   // a mage's of Actor.csv, as its own details give it
		}
	}
}

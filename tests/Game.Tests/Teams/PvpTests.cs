using System.Linq;
using System.Reflection;
using GameServer;
using ly;
using Xunit;

namespace Game.Tests.Teams
{
	/// <summary>The battles that the team, arena and guild-war windows start, against the server stand-in.</summary>
	[Collection("Engine")]
	public class PvpTests : Pets.MainMapTest
	{
		const string UI = "UIRoot(Clone)/Camera/";

		// The arena manager and the character's detail listeners belong to the game of an earlier run (see TeamsTests).
		public PvpTests()
		{
			FieldInfo one = typeof(UIArenaMgr).GetFields(BindingFlags.Static | BindingFlags.NonPublic).First(f => f.FieldType == typeof(UIArenaMgr));
			if (one.GetValue(null) != null)
				System.GC.SuppressFinalize(one.GetValue(null));
			one.SetValue(null, null);
			typeof(DBActor).GetField("OnPlayerInfoCallback", BindingFlags.Static | BindingFlags.Public).SetValue(null, null);
			// as is the guild war's battle window left open (see GuildTests)
			typeof(ly.ui.UIGuildWarBattleWindow).GetField("SIsWindowOpen", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		}

		// A 1v1 match with a second player who queued is played in the PvP state; leaving it gives it up, and its
		// result leads back out.
		[Fact]
		public void A1v1MatchIsPlayedGivenUpAndLeft()
		{
			EnterWorld(28);
			using OtherPlayer other = new OtherPlayer(Server, Seed("other", "Bear", 28));
			Character bear = other.Character;
			other.Send(new zenvodor.protocol.c2ss.ReqPVPGroupJoin { pvp_type = 0 }.ToBin());
			Until(() => { lock (Server.Store) return Arena.Queues(Server.Store)[0].Contains(bear); }, "the other player queued");
			Join1v1();
			Until(() => ly.Game.GetInstance().GetFSM().GetCurState() is PlayingGVGState && ly.Game.GetInstance().MainInterface.PlayerSet.Values.OfType<Robot>().Any(r => r.UID.obj_idx == bear.Id), "the match with its rival");
			// the rival keeps the placeholder aura that Robot adds (aura.csv's 100000001, of type 0)
			Assert.True(ly.Game.GetInstance().MainInterface.PlayerSet.Values.OfType<Robot>().Single(r => r.UID.obj_idx == bear.Id).AuraCtrl.IsAuraEffective(0));
			Until(() => ly.Game.GetInstance().GetFSM().GetCurState().GetChild().GetID() == (uint)PlayingState.eInPlaying, "the fight");
			Run("click ExitInstanceBtn");
			Run("click OkBtn");
			Until(() => Shown("UIArenaRewardWindow") && DBActor.GetInstance().LastBattleResult != null, "the result");
			Assert.Equal(0, DBActor.GetInstance().LastBattleResult.result);
			lock (Server.Store)
				Assert.Equal(0, Pvp.Of(Hero).Winner);
			Run("click ExitInstBtn");
			Until(() => ly.Game.GetInstance().GetFSM().GetCurState() is PlayingFakeSceneState && ly.Game.GetInstance().CurSceneTypeID == UIArenaMgr.GetInstance().FakeSceneID, "the arena's scene");
			lock (Server.Store)
				Assert.Equal(UIArenaMgr.GetInstance().FakeSceneID, Hero.Scene);
		}

		// The invader's battle for a held fief is played against its defender in the PvP state.
		[Fact]
		public void AGuildWarInvasionIsPlayedAgainstTheDefender()
		{
			Character boss = Seed("other", "Boss", 35);
			GameServer.Guild.Add(Server.Store, "Alpha", boss).Fiefs.Add(1);
			GuildWarManager.SLastSelectID = 0;
			EnterWorld(35, c => GameServer.Guild.Add(Server.Store, "Knights", c));
			Run("click TeamBtn");
			Until(() => Shown("UIGuildWindow"), "the guild window");
			Run("click " + UI + "UIGuildWindow/Panel/PanelBaseInfo/PanelButtons/2ButtonActivity");
			Run("click " + UI + "UIGuildActivityWindow/Panel/PanelItemTable/Table/Item1/ButtonGo");
			Until(() => Shown("UIGuildWarWindow"), "the guild war");
			Run("click " + UI + "UIGuildWarWindow/PanelRoot/Panels/RightShift/IBShift");
			Until(() => Says("Alpha的军团领地"), "the fief's holder");
			Run("click " + UI + "UIGuildWarWindow/PanelRoot/Panels/DragPanel/ScrollPanel/DomainPanel1/Template1(Clone)/InvasionIBRoot/IBJoinToInvasion");
			// joining asks for a paid revive until the character's battle info, with its lives, has come
			Until(() => Shown("UIGuildWarBattleWindow") && Says("Boss") && Says("0胜0负"), "the defender");
			Run("click " + UI + "UIGuildWarWindow/UIGuildWarBattleWindow/Panel/BattleInfo/BottomRoot/IBJoinInvasion");
			Until(() => ly.Game.GetInstance().GetFSM().GetCurState() is PlayingGVGState && ly.Game.GetInstance().GetFSM().GetCurState().GetChild().GetID() == (uint)PlayingState.eInPlaying, "the battle");
			Assert.Equal((byte)zenvodor.app.scene.InstanceRuleType.IRT_GUILD_WAR, ly.Game.GetInstance().CurInstanceType);
			Assert.Contains(ly.Game.GetInstance().MainInterface.PlayerSet.Values.OfType<Robot>(), r => r.UID.obj_idx == boss.Id);
		}
	}
}

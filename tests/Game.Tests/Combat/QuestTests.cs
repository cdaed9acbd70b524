using System.Linq;
using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Combat
{
	/// <summary>The quests of the quest window: a daily quest accepted, abandoned, finished
	/// at a price (counted once among the dailies), committed for its reward, and offered again by a paid refresh.</summary>
	[Collection("Engine")]
	public class QuestTests : Server.ServerTest
	{
		public QuestTests()
		{
			CombatTests.ResetQuestManagers();
		}

		/// <summary>The path of the daily tab's row button with that label.</summary>
		static string Button(string label)
		{
			Transform t = Object.FindObjectsOfType<UILabel>().Single(l => l.name == "Label" && l.text == label
				&& l.transform.parent.parent.name.StartsWith("Task0(")).transform.parent;
			string path = t.name;
			for (Transform p = t.parent; p != null; p = p.parent)
				path = p.name + "/" + path;
			return path;
		}

		void Press(string label, string next)
		{
			Run("click " + Button(label));
			Until(() => Object.FindObjectsOfType<UILabel>().Any(l => l.name == "Label" && l.text == next), next);
		}

		[Fact]
		public void ADailyQuestIsAcceptedAbandonedFinishedAtAPriceCommittedAndOfferedAgain()
		{
			GameServer.Character hero = Seed("tester", "Hero", 25);
			LogIn("tester", "--mode", "Editor,Net");
			PickFirstCharacter();
			Run("click UIRoot(Clone)/Camera/UIMainmapWindow/TaskBtn");
			// the window lists the first checked of its tabs: the open one is tapped off, the daily one on
			Run("click ActiveChkbox");
			Run("click ScheduleChkbox");
			Until(() => Says("【日常】日常：木桩练习"), "the daily quest");
			Press("接受任务", "放弃任务");
			Press("放弃任务", "接受任务");
			Press("接受任务", "立即完成");
			Run("click " + Button("立即完成"));
			Assert.Contains("20", Notice());
			Run("click OkBtn");
			Until(() => Says("完成任务"), "the finished quest");
			Assert.Equal("9/10", Label("RemainCountLabel"));   // a finished daily is counted once
			Assert.Equal(80, DBActor.LocalActorInfo.bind_gold);   // the 20 gold, from the bound gold first
			Run("click " + Button("完成任务"));
			Until(() => !Says("【日常】"), "the committed quest");
			Assert.Equal("9/10", Label("RemainCountLabel"));
			Assert.Contains((ushort)101, GameServer.Quest.Of(hero).Finished);
			Until(() => DBActor.LocalActorInfo.gold == 1050, "the reward's 50 gold");
			Run("click RefreshBtn");
			Assert.Contains("刷新日常任务", Notice());
			Run("click OkBtn");
			Until(() => Says("接受任务"), "the daily quest offered again");
			Assert.Equal(70, DBActor.LocalActorInfo.bind_gold);
			Assert.Equal(70, GameServer.Items.Of(hero).BindGold);
			// with too little money, the paid finish is refused and says so
			GameServer.Items.Of(hero).Gold = 0;
			GameServer.Items.Of(hero).BindGold = 8;
			Press("接受任务", "立即完成");
			Run("click " + Button("立即完成"));
			Run("click OkBtn");
			Until(() => Says("金币不足。"), "the refusal");
			Assert.Equal(1, GameServer.Quest.Of(hero).Active[101]);
			// with ten dailies finished (played), an eleventh is refused with the accept-fail reply and stays offered
			Press("放弃任务", "接受任务");
			GameServer.Quest.Of(hero).DailiesFinished = 10;
			bool refused = false;
			ly.Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_QUEST_ACCEPT_FAIL, (p, d) => refused = true);
			Run("click " + Button("接受任务"));
			Until(() => refused, "accept-fail reply");
			Assert.Contains((ushort)101, GameServer.Quest.Of(hero).CanAccept);
		}
	}
}

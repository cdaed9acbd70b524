using System;
using System.Reflection;
using ly;
using UnityEngine;
using Xunit;
using zenvodor.app.unit;

namespace Game.Tests.World
{
	/// <summary>
	/// The world's actors, made the way the program makes them: the start (PlayerStart) builds the
	/// scene, whose Main boots the game offline, and Main creates the local player and the monsters.
	/// The game's singletons are made afresh for each test, as each run of the program makes them.
	/// </summary>
	[Collection("Engine")]
	public class ActorTests : IDisposable
	{
		static uint sNextObjIdx = 1000;
		readonly PlayerStart mStart;

		public ActorTests()
		{
			StandIn.Reset();
			ResetSingletons();
			mStart = new PlayerStart();
			// Actors are made once the first scene is up and shows the login window.
			for (int i = 0; i < 100 && !LoginShown(); i++)
			{
				mStart.Frames(1);
			}
			Assert.True(LoginShown());
		}

		static bool LoginShown()
		{
			ly.ui.UIBaseWindow w = ly.ui.UIManager.GetInstance().GetWindow("UILoginWindow");
			return w != null && w.UIObject != null && w.UIObject.activeInHierarchy;
		}

		public void Dispose()
		{
			StandIn.Reset();
			ResetSingletons();
		}

		static void ResetSingletons()
		{
			foreach (var f in new[] { (typeof(ly.Game), "msInstance"), (typeof(ly.ui.UIManager), "mInstance"), (typeof(PortalClient), "msInstance") })
			{
				f.Item1.GetField(f.Item2, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			}
			DBActor.LocalActorInfo = null;
		}

		/// <summary>As Main's "localplayer" console command: a player unit of type 101 at pos.</summary>
		LocalPlayer CreateLocalPlayer(Vector3 pos)
		{
			ly.Game game = ly.Game.GetInstance();
			ly.Game.UnitCacheInfo unit = new ly.Game.UnitCacheInfo();
			unit.UnitID = game.LocalPlayerID;
			unit.UnitID.type = 0;
			unit.CacheType = ly.Game.UnitCacheInfo.EType.ET_Create;
			unit.PosBorn = pos;
			unit.AOIPlayer.type_idx = 101;
			LocalPlayer lp = mStart.Main.CreateLocalPlayer(unit, Quaternion.identity).GetComponent<LocalPlayer>();
			mStart.Frames(1);
			return lp;
		}

		Monster CreateMonster(Vector3 pos)
		{
			ly.Game.UnitCacheInfo unit = new ly.Game.UnitCacheInfo();
			unit.UnitID.type = 1;
			unit.UnitID.obj_idx = sNextObjIdx++;
			unit.CacheType = ly.Game.UnitCacheInfo.EType.ET_Create;
			unit.PosBorn = pos;
			unit.AOIMonster.type_idx = 10001;
			Assert.True(mStart.Main.CreateLocalMonster(unit, Quaternion.identity, true));
			mStart.Frames(1);
			return mStart.Main.GetActor(unit.UnitID) as Monster;
		}

		static uint MonsterState(Monster monster)
		{
			object ai = typeof(Monster).GetField("mAI", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monster);
			fsm.Machine machine = (fsm.Machine)typeof(MonsterAI).GetField("mMachine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai);
			return machine.GetCurState().GetID();
		}

		[Fact]
		public void LocalPlayerRunsToATargetOverFramesAndStopsThere()
		{
			LocalPlayer lp = CreateLocalPlayer(new Vector3(10f, -20f, 10f));
			// Type 101 runs at 1 unit a second (Actor.csv).
			Vector3 dst = new Vector3(12f, -20f, 10.5f);

			Assert.True(lp.MoveCtrl.TryRunTo(dst));
			mStart.Frames(3);
			Vector3 half = lp.transform.position;
			Assert.True(lp.IsRunning());
			Assert.InRange(half.x, 10.01f, 11.99f);

			mStart.Frames(120);
			Vector3 end = lp.transform.position;
			Assert.Equal(12f, end.x, 3);
			Assert.Equal(10.5f, end.z, 3);
			Assert.False(lp.IsRunning());
			mStart.Frames(10);
			Assert.Equal(end, lp.transform.position);
		}

		[Fact]
		public void MonsterWaitsUntilAPlayerIsAroundThenLeavesWaiting()
		{
			Monster monster = CreateMonster(new Vector3(20f, -20f, 10f));
			mStart.Frames(30);
			Assert.Equal((uint)MonsterAI.EMonsterState.GS_Wait, MonsterState(monster));

			CreateLocalPlayer(new Vector3(22f, -20f, 10f));
			for (int i = 0; i < 10 && MonsterState(monster) == (uint)MonsterAI.EMonsterState.GS_Wait; i++)
			{
				mStart.Frames(1);
			}
			Assert.NotEqual((uint)MonsterAI.EMonsterState.GS_Wait, MonsterState(monster));
		}

		[Fact]
		public void AuraBuffsAddToTheBaseStatAndOnlySomeStatsStopAtZero()
		{
			LocalPlayer lp = CreateLocalPlayer(new Vector3(30f, -20f, 10f));
			PlayerBattleAttr attr = new PlayerBattleAttr();
			attr.critical = 30;
			attr.stunt_attack = 200;
			lp.SetActorAttribute(attr);

			// A flat bonus is scaled by the percentage too: (200 + 10) * 0.75 = 157.
			lp.SetAuraModValue(AuraMods.AURA_MOD_STUNT_ATTACK, AuraModType.TOTAL_VALUE, 10f);
			lp.SetAuraModValue(AuraMods.AURA_MOD_STUNT_ATTACK, AuraModType.TOTAL_PCT, -25f);
			Assert.Equal(157, (int)lp.ActorAttribute.stunt_attack);
			lp.SetAuraModValue(AuraMods.AURA_MOD_STUNT_ATTACK, AuraModType.TOTAL_VALUE, -300f);
			Assert.Equal(-75, (int)lp.ActorAttribute.stunt_attack);

			lp.SetAuraModValue(AuraMods.AURA_MOD_CRITICAL, AuraModType.TOTAL_VALUE, -50f);
			Assert.Equal(0, (int)lp.ActorAttribute.critical);
			Assert.Equal(30, (int)lp.ActorAttributeOriginal.critical);
		}

		[Fact]
		public void ADefendBackHitPushesAnIdlePlayerBackThenLetsItStandAgain()
		{
			LocalPlayer lp = CreateLocalPlayer(new Vector3(50f, -20f, 10f));
			Assert.True(lp.IsWaiting());
			Skill.Damage dam = new Skill.Damage();
			dam.BeattackState = Skill.Damage.EBeattackState.BS_DefendBack;
			dam.BeatDir = 1;
			dam.BulletInfo = new DBBulletSev.BulletInfo { DefenceBackSpeed = 2f, DefenceBackTime = 0.5f };

			lp.Beattacked(dam);
			Assert.True(lp.IsInDefendBack);
			mStart.Frames(30);
			Assert.False(lp.IsInDefendBack);
			Assert.True(lp.IsWaiting());
			// pushed along the beat direction for the defence time: 2 * 0.5
			Assert.Equal(51f, lp.transform.position.x, 1);
		}

		[Fact]
		public void DamageStopsHitPointsAtZeroAndNegativeDamageHeals()
		{
			LocalPlayer lp = CreateLocalPlayer(new Vector3(40f, -20f, 10f));
			lp.ActorAttribute.hp = 20;

			lp.DoDamage(-15, 0f);
			Assert.Equal(35, (int)lp.ActorAttribute.hp);
			lp.DoDamage(50, 0f);
			Assert.Equal(0, (int)lp.ActorAttribute.hp);
		}
	}
}

/*
 * Drives the arena challenge screen: it shows the local player's stats, a grid of opponents, the
 * latest battle reports and the arena reward box, all read from the UIArenaMgr singleton. InitUI
 * and InitEvent wire the controls and subscriptions, UnInitEvent undoes them, and ResetUI redraws
 * from cached data before requesting a fresh opponent list and report list. Client events redraw
 * each section only while the window is shown. Clicking an opponent may pass through a
 * paid-challenge check, then sends a battle-start request and stores a matching unit description.
 * That description is held until the server's game-start reply, which hands it to UIArenaMgr and
 * advances the game state machine.
 */
using System;
using System.Collections.Generic;
using Net;
using zenvodor.app.arena;
using zenvodor.app.unit;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using UnityEngine;

namespace ly.ui
{
	public class UIChallengeWindow : UIBaseWindow
	{
		public UIChallengeWindow()
		{
			mPrefabName = "UIChallengeWindow";
		}

		protected override void InitUI()
		{
			base.InitUI();

			mPlayerInfoTrans = FindChild("PlayerInfo").transform;
			mPlayerName = mPlayerInfoTrans.FindChild("PlayerName").GetComponent<UILabel>();
			mPlayerLevel = mPlayerInfoTrans.FindChild("PlayerLevel").GetComponent<UILabel>();
			mPlayerRank = mPlayerInfoTrans.FindChild("PlayerRank").GetComponent<UILabel>();
			mPlayerWinTimes = mPlayerInfoTrans.FindChild("PlayerWinTimes").GetComponent<UILabel>();
			mPlayerChallengeTimes = mPlayerInfoTrans.FindChild("PlayerChallengeTimes").GetComponent<UILabel>();
			mPlayerPowerValue = mPlayerInfoTrans.FindChild("PlayerPowerValue").GetComponent<UILabel>();
			mPlayerImg = mPlayerInfoTrans.FindChild("PlayerImg").GetComponent<UITexture>();

			GameObject obj = FindChild("CloseBtn");
			mCloseBtn = obj.GetComponent<UIImageButton>();
			obj	= FindChild("GetRewardBtn");
			mGetRewardBtn = obj.GetComponent<UIImageButton>();

			mEnemyInfoTrans = FindChild("ChallengeGrid").transform;
			mBattleArchiveTrans = FindChild("BattleArchiveGrid").transform;

			mRewardStuff = FindChild("RewardStuff").GetComponent<UILabel>();
			mRewardHonor = FindChild("RewardHonor").GetComponent<UILabel>();
			mRewardTime = FindChild("RewardTime").GetComponent<UILabel>();

			// Each opponent slot's button carries its child index as Param. That same index later
			// selects the RobotInfo entry and is sent as char_pos, so the hierarchy order of
			// ChallengeGrid children must match the server's opponent order.
			int enemy_num = mEnemyInfoTrans.GetChildCount();
			UIButton btn;
			for (int i = 0; i < enemy_num; i++)
			{
				btn = mEnemyInfoTrans.GetChild(i).GetComponent<UIButton>();
				btn.Param = i;
				btn.mOnClickBtnEx = OnClickEnemyItem;
			}
		}

		protected override void UnInitUI()
		{
			base.UnInitUI();
		}

		protected override void InitEvent()
		{
			base.InitEvent();

			mCloseBtn.mOnClickBtn = OnClickCloseBtn;
			mGetRewardBtn.mOnClickBtn = OnClickGetRewardBtn;

			Game.GetInstance().SubscribeNetNotify((ushort)SS2C_CMSGID.kMSGIDX_REP_PVD_GAME_START, HandleServerData);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CHALLENGEINFOUPDATE, OnChallengeInfoUpdate);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_LOTTERYBOXUPDATE, OnLotteryBoxUpdate);
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_BATTLEARCHIVEUPDATE, OnBattleArchiveUpdate);
		}

		protected override void UnInitEvent()
		{
			base.UnInitEvent();

			// These removals mirror the subscriptions in InitEvent one for one, so each handler is
			// attached at most once per init/uninit cycle.
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CHALLENGEINFOUPDATE, OnChallengeInfoUpdate);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_LOTTERYBOXUPDATE, OnLotteryBoxUpdate);
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_BATTLEARCHIVEUPDATE, OnBattleArchiveUpdate);

			Game.GetInstance().UnsubscribeNetNotify((ushort)SS2C_CMSGID.kMSGIDX_REP_PVD_GAME_START, HandleServerData);

			mCloseBtn.mOnClickBtn = null;
			mGetRewardBtn.mOnClickBtn = null;
		}

		protected override void ResetUI()
		{
			base.ResetUI();

			Actor player = Game.GetInstance().GetLocalPlayer();
			if (player != null)
			{
				SetPlayerInfo(player);
			}

			// Both sections are first drawn from whatever UIArenaMgr already holds; the requests
			// below ask the server for fresh lists, and the update handlers redraw when new data
			// arrives.
			ShowReportInfo();
			ShowRewardInfo();

			// 请求显示角色
			ReqArenaCharList msg1 = new ReqArenaCharList();
			NetClient.GetInstance().SendData(msg1.ToBin());
			// 请求战报
			ReqPVPReportList msg2 = new ReqPVPReportList();
			NetClient.GetInstance().SendData(msg2.ToBin());
		}

		protected override void ResetVar()
		{
			base.ResetVar();

			// Clearing the pending selection here stops a choice from an earlier showing from
			// reaching UIArenaMgr on a later game-start reply.
			mSelectedUnitInfo = null;
		}

		protected override void HideUI()
		{
			base.HideUI();

			// Gives the manager null in place of the timer label, the same call ShowRewardInfo
			// makes when no reward info exists.
			UIArenaMgr.GetInstance().SetRewardTime(null);
		}

		private void SetPlayerInfo(Actor player)
		{
			mPlayerName.text			= player.UserName;
			mPlayerLevel.text			= string.Format("Lv{0}", player.Level);
			mPlayerRank.text			= player.ActorAttribute.rank.ToString();
			mPlayerWinTimes.text		= player.ActorAttribute.continue_win.ToString();
			mPlayerChallengeTimes.text	= player.ActorAttribute.challenge_times.ToString();
			mPlayerPowerValue.text		= player.ActorAttribute.power_value.ToString();
			
			string icon_name	= UIManager.GetPlayerIcon(player.TypeIdx, 1);
			ItemManager.GetInstance().GetItemIcon(mPlayerImg, icon_name);
		}

		/// <summary>
		/// The index is checked only against the upper bound of RobotInfo; when RobotInfo is null
		/// or the index is too large, no request is sent and the pending selection keeps its old
		/// value.
		/// </summary>
		private void SelectEnemy(int i)
		{
			ArenaObjectInfo[] robot_info = UIArenaMgr.GetInstance().RobotInfo;
			if (robot_info != null && i < robot_info.Length)
			{
				ReqArenaBattleStart msg = new ReqArenaBattleStart();
				msg.char_pos = (UInt16)i;
				NetClient.GetInstance().SendData(msg.ToBin());

				ArenaObjectInfo info = robot_info[i];
				Game.UnitCacheInfo unit_info = new Game.UnitCacheInfo();
				if (info.is_trainer)				// 训练师
				{
					unit_info.UnitID.type			= (byte)zenvodor.app.MSG.UNIT_TYPE.UT_MONSTER;
					unit_info.UnitID.obj_idx		= info.obj_idx;
					// Casting to byte keeps only the low 8 bits of obj_idx, so an obj_idx of 300
					// gives a HoleIndex of 44.
					unit_info.HoleIndex				= (byte)info.obj_idx;
					unit_info.AOIMonster.type_idx	= info.type_idx;
				}
				else								// 玩家(目前的逻辑是do_mercenary和竞技场的匹配到的为玩家)
				{
					unit_info.UnitID.type			= (byte)zenvodor.app.MSG.UNIT_TYPE.UT_PLAYER;
					unit_info.UnitID.obj_idx		= info.obj_idx;
					unit_info.HoleIndex				= (byte)info.obj_idx;
					unit_info.AOIPlayer.name		= info.name;
					unit_info.AOIPlayer.type_idx	= info.type_idx;
				}

				// The latest selection is kept until the battle-start reply arrives, as its request
				// was the last one sent.
				mSelectedUnitInfo = unit_info;
			}
		}

		private void ShowReportInfo()
		{
			// When there are no more than six reports, the manager's own list is displayed
			// directly and is not copied.
			List<RepNoticePVPReportListElem> battle_records			= UIArenaMgr.GetInstance().BattleReportList;
			List<RepNoticePVPReportListElem> show_battle_records	= battle_records;
			int records = battle_records.Count;
			if (records > 6)													// 只显示最后6条记录
			{
				show_battle_records = new List<RepNoticePVPReportListElem>();
				for (int i = 0; i < 6; ++i)
				{
					// With 10 reports, records - 6 + i runs from 4 to 9, so the six newest reports
					// are kept in their original order.
					show_battle_records.Add(battle_records[records - 6 + i]);
				}
			}

			// The local player's id is passed to GetReportDesc so that each description can be
			// worded from that player's side.
			uint player_id		= Game.GetInstance().LocalPlayerID.obj_idx;

			records				= show_battle_records.Count;
			int grid_num		= mBattleArchiveTrans.GetChildCount();
			List<Transform> sort_trans = new List<Transform>();
			for (int i = 0; i < grid_num; ++i)
			{
				Transform trans = mBattleArchiveTrans.GetChild(i);
				sort_trans.Add(trans);
			}
			// Slots are filled in the order given by UIGrid.SortByName rather than hierarchy
			// order. The first report therefore goes to the first slot by name.
			sort_trans.Sort(UIGrid.SortByName);

			int report_index	= 0;
			// Slots beyond the report count are hidden. If there are more reports than slots, the
			// extra reports are not shown.
			foreach (Transform trans in sort_trans)
			{
				if (report_index < records)
				{
					trans.gameObject.SetActive(true);

					RepNoticePVPReportListElem report		= show_battle_records[report_index];
					UILabel l								= trans.GetComponentInChildren<UILabel>();
					l.text									= report.GetReportDesc(player_id);
				}
				else
				{
					trans.gameObject.SetActive(false);
				}

				++report_index;
			}
		}

		private void ShowRewardInfo()
		{
			ReqLotteryBoxUpdate rewardInfo	= UIArenaMgr.GetInstance().RewardInfo;
			if (rewardInfo != null)
			{
				int status					= rewardInfo.status;
				// A status of 0 hides the claim button and shows zero honor and stuff. Any other
				// value shows the box's amounts and lets the player claim them.
				if (status == 0)
				{
					mGetRewardBtn.gameObject.SetActive(false);
					mRewardHonor.text		= "0";
					mRewardStuff.text		= "0";
				}
				else
				{
					mGetRewardBtn.gameObject.SetActive(true);
					mRewardHonor.text		= rewardInfo.honor.ToString();
					mRewardStuff.text		= rewardInfo.stuff.ToString();
				}

				// The timer text is reset to a zero placeholder, and the label is then handed to
				// the manager along with the reward info.
				mRewardTime.text			= "00分00秒";
				UIArenaMgr.GetInstance().SetRewardTime(mRewardTime);
			}
			else
			{
				mGetRewardBtn.gameObject.SetActive(false);
				mRewardTime.text			= "00分00秒";
				mRewardHonor.text			= "0";
				mRewardStuff.text			= "0";

				UIArenaMgr.GetInstance().SetRewardTime(null);
			}
		}

		private void OnClickCloseBtn()
		{
			// Leaves the arena for the last city, entering at that city's portal hole through a
			// portal with ID 0. If the city has no portal, the click does nothing.
			uint city_id				= Game.GetInstance().LastCityID;
			DBMap db_map				= DBManager.GetInstance().GetDB<DBMap>();
			DBMap.City current_city		= db_map.GetCity(city_id);
			DBMap.PortalData city_portal		= current_city.GetCityPortal();
			if (city_portal != null)
			{
				DBMap.PortalData portal	= new DBMap.PortalData();
				portal.ID				= 0;
				portal.goto_hole		= city_portal.ID;

				Game.GetInstance().SwitchMap(city_id, portal);
			}
		}

		private void OnClickEnemyItem(UIButton btn)
		{
			Actor player = Game.GetInstance().GetLocalPlayer();
			if (player == null)
			{
				return;
			}

			int param = (int)btn.Param;
			//重置次数的判断
			if (player.ActorAttribute.challenge_times <= 0)
			{
				DBCSV moneyTreeTable = DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
				int maxPayNum = int.Parse(moneyTreeTable.Table.Select(DBActor.LocalActorInfo.vip_level.ToString(), "arena_buy_total_times"));
				if (player.ActorAttribute.pay_challenge_times < maxPayNum)
				{
					string str = string.Format("今天的免费挑战已经超过次数限制，是否支付[ff9900]{0}[-]金币继续挑战?", (player.ActorAttribute.pay_challenge_times + 1) * 2);
					// The enemy index goes to the dialog as its parameter so that OnOK can
					// continue the same selection after the player confirms.
					UIManager.GetInstance().ShowNoticeDlg(str, OnOK, null, param);
					return;
				}
				else
				{
					UIManager.GetInstance().ShowNoticeDlg("今日挑战次数已满\n(升级VIP可获得额外次数)");
					return;
				}
			}

			SelectEnemy(param);
		}

		private void OnOK(object param)
		{
			// Unboxes the index that OnClickEnemyItem passed to the notice dialog; the battle
			// request is sent only after this confirmation.
			int i = (int)param;
			SelectEnemy(i);
		}

		private void OnClickGetRewardBtn()
		{
			zenvodor.protocol.c2ss.ReqOpenBox msg	= new zenvodor.protocol.c2ss.ReqOpenBox();
			msg.loot_type						= 1;				// 竞技场宝箱(0：zh_a1宝藏, 1:zh_a2宝藏)
			NetClient.GetInstance().SendData(msg.ToBin());
		}

		private void OnChallengeInfoUpdate(CEventBaseArgs data)
		{
			if (!IsShow)
			{
				return;
			}

			// Fills opponent slots in index order and stops at whichever runs out first, the
			// opponent list or the grid's children. Slots past the opponent count keep their
			// earlier contents.
			ArenaObjectInfo[] robot_info	= UIArenaMgr.GetInstance().RobotInfo;
			int childs						= mEnemyInfoTrans.childCount;
			int robot_num					= robot_info.GetLength(0);
			for (int i = 0; i < robot_num; ++i)
			{
				if (i >= childs)
				{
					return;
				}

				ArenaObjectInfo info		= robot_info[i];
				Transform child				= mEnemyInfoTrans.GetChild(i);
				child.FindChild("EnemyName").GetComponent<UILabel>().text			= info.name;
				child.FindChild("EnemyLevel").GetComponent<UILabel>().text			= string.Format("Lv{0}", info.level);
				child.FindChild("EnemyRank").GetComponent<UILabel>().text			= info.rank_no.ToString();
				child.FindChild("EnemyPowerValue").GetComponent<UILabel>().text		= string.Format("战力 {0}", info.power_value);
		
				UITexture enemy_icon = child.FindChild("EnemyImg").GetComponent<UITexture>();
				// Trainers whose type_idx is below 100 share one fixed portrait. Every other
				// opponent gets a portrait chosen by its vocation.
				if (info.is_trainer && info.type_idx < 100)
				{
					ItemManager.GetInstance().GetItemIcon(enemy_icon, "duihuarenwu4");
				}
				else
				{
					// The vocation_type cell for the opponent's type_idx is parsed as a byte and
					// defaults to 1, so vocation 3 gives the icon "ren3_half" and an unparsable
					// cell gives "ren1_half".
					string type_str = DBActor.GetInstance().Table.Select(info.type_idx.ToString(), "vocation_type");
					Byte type		= 1;
					if (!Byte.TryParse(type_str, out type))
					{
						type = 1;
					}

					string icon_name = string.Format("ren{0}_half", type);
					if (icon_name != "")
					{
						ItemManager.GetInstance().GetItemIcon(enemy_icon, icon_name);
					}
				}
			}
		}

		private void OnActorInfoUpdate(CEventBaseArgs data)
		{
			// Redraws the player panel with whichever actor the event carries, and only while the
			// window is shown.
			CEventActorArgs args	= (CEventActorArgs)data;
			Actor player			= args.Act;
			if (player == null)
			{
				return;
			}

			if (IsShow)
			{
				SetPlayerInfo(player);
			}
		}

		private void OnLotteryBoxUpdate(CEventBaseArgs data)
		{
			if (!IsShow)
			{
				return;
			}

			ShowRewardInfo();
		}

		private void OnBattleArchiveUpdate(CEventBaseArgs data)
		{
			if (!IsShow)
			{
				return;
			}

			ShowReportInfo();
		}

		/// <summary>
		/// Only the game-start reply is subscribed, so that is the only protocol this switch
		/// handles.
		/// </summary>
		private void HandleServerData(ushort protocol, byte[] data)
		{
			ByteArray stream = new ByteArray(data);

			switch (protocol)
			{
				case (ushort)SS2C_CMSGID.kMSGIDX_REP_PVD_GAME_START:
					{
						Game.GetInstance().Log(">>>kMSGIDX_REP_PVD_GAME_START");
						RepPVEGameStart msg					= new RepPVEGameStart();
						msg.FromBin(stream);

						// The local player's unit type is set to player both in the game's stored
						// id and on the actor's own id.
						Game.GetInstance().LocalPlayerID.type = (byte)zenvodor.app.MSG.UNIT_TYPE.UT_PLAYER;
						Game.GetInstance().GetLocalPlayer().mUintID.type = (byte)zenvodor.app.MSG.UNIT_TYPE.UT_PLAYER;

						int i								= 0;
						foreach (PlayerAttr attr in msg.players)
						{
							// A player entry with a nonzero creater_idx takes that value as its
							// obj_idx. The counter i follows the foreach position so that
							// msg.players[i] refers to the same entry.
							if (attr.creater_idx != 0)
							{
								attr.UID.obj_idx			= attr.creater_idx;
								msg.players[i].UID.obj_idx	= attr.creater_idx;
							}
							++i;
						}

						// 存储数据
						UIArenaMgr.GetInstance().ArenaPlayersData = msg.players;
						// The pending selection from SelectEnemy is handed over and then cleared
						// before the state machine moves into the PvE-ready scene, so it is used
						// at most once.
						UIArenaMgr.GetInstance().mRobotUnitInfo = mSelectedUnitInfo;
						mSelectedUnitInfo = null;
						Game.GetInstance().GetFSM().React((uint)zenvodor.app.MSG.EVENT.EVENT_DO_SCENE_PVE_READY);
					}
					break;
			}
		}

		#region 成员变量

		private UIImageButton					mCloseBtn;
		private UILabel							mPlayerName;
		private UILabel							mPlayerLevel;
		private UILabel							mPlayerRank;
		private UILabel							mPlayerWinTimes;
		private UILabel							mPlayerChallengeTimes;
		private UILabel							mPlayerPowerValue;
		private UITexture						mPlayerImg;
		private UIImageButton					mGetRewardBtn;

		private UILabel							mRewardStuff;
		private UILabel							mRewardHonor;
		private UILabel							mRewardTime;

		private Transform						mPlayerInfoTrans;
		private Transform						mEnemyInfoTrans;
		private Transform						mBattleArchiveTrans;

		/// <summary>
		/// Set by SelectEnemy when a battle-start request is sent, and consumed and cleared by the
		/// game-start reply or by ResetVar.
		/// </summary>
		private Game.UnitCacheInfo				mSelectedUnitInfo;
		#endregion

	}
}

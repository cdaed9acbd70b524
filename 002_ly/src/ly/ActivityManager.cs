/*
 * Keeps the client's view of server-run activities by subscribing to two activity-status
 * notifications and decoding each into a NotifyActivityStat. For most types it stores the latest
 * message per activity type, and the getters read from that store. Two drink-VP activity types are
 * not stored: their start or stop instead adds or removes a gift entry under key 32001 in
 * RewardManager's item table and fires the reward-button callback. RequestEnterActivity checks the
 * player's level against the activity table, remembers the requested type for GetCurActivity and
 * sends a join request. Clear drops all recorded state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ly
{
	using Net;
	using zenvodor.app.activity;
	using static zenvodor.protocol.ws2c;
	using zenvodor.app.unit;
	using static zenvodor.protocol.c2ss;
	
	/// <summary>
	/// 活动管理器
	/// </summary>
	public class ActivityManager
	{
		/// <summary>Which list the activity window shows: the entries of style 1 or of style 2.</summary>
		public enum EClickStyle
		{
			ActivityBtn = 1,
			CompetitiveBtn = 2,
		}

		/// <summary>NotifyActivityStat.activity_stat.</summary>
		public enum EActStat
		{
			ING = ActivityStat.ACTIVITY_STAT_START,
			FINISHED = ActivityStat.ACTIVITY_STAT_STOP,
		}

		public delegate void	deleOnActivityChange(ushort id);
		public delegate void	deleOnRewardWinVPButton(ushort activityid, bool start_end);

		/// <summary>
		/// Invoked after every processed status notification, drink-VP types included, with the
		/// notified activity type.
		/// </summary>
		public deleOnActivityChange OnActivityChangeCallback;
		/// <summary>
		/// Invoked with true when a drink-VP activity starts and its gift entry is added, and with
		/// false whenever one stops.
		/// </summary>
		public deleOnRewardWinVPButton OnRewardWinVPButtonCallback;
		
		private static ActivityManager instance = null;
		
		/// <summary>
		/// Latest status message per activity type; each new notification for a type replaces the
		/// previous one.
		/// </summary>
		private Dictionary<ushort, NotifyActivityStat>	mItems;
		
		private DBActivity		mDB;
		
		/// <summary>
		/// Type passed to the last RequestEnterActivity that passed its checks; 0 means none, which
		/// GetCurActivity treats as no current activity.
		/// </summary>
		private ushort			mCurType;
		
		private ActivityManager()
		{
			mItems	= new Dictionary<ushort, NotifyActivityStat>();
			
			mDB		= DBManager.GetInstance().GetDB<DBActivity>();
		}
		
		public static ActivityManager GetInstance()
		{
			if (instance == null)
			{
				instance = new ActivityManager();
			}
			
			return instance;
		}
		
		public void Clear()
		{
			mItems.Clear();
			mCurType	= 0;
		}
		
		public void RegisterAllMessage()
		{
			Game.GetInstance().SubscribeNetNotify((ushort)GameDefine_Globals.WS2C_NOTIFY_ACTIVITY_STAT, new Game.DataReplyDelegate(
				HandleServerData));
			Game.GetInstance().SubscribeNetNotify((ushort)GameDefine_Globals.WSS2C_NOTIFY_ACTIVITY_STAT, new Game.DataReplyDelegate(
				HandleServerData));
		}
		
		public void UnRegisterAllMessage()
		{
			// A freshly built delegate still removes the earlier subscription, because C#
			// delegates compare equal when their target and method match.
			Game.GetInstance().UnsubscribeNetNotify((ushort)GameDefine_Globals.WS2C_NOTIFY_ACTIVITY_STAT, new Game.DataReplyDelegate(
				HandleServerData));
			Game.GetInstance().UnsubscribeNetNotify((ushort)GameDefine_Globals.WSS2C_NOTIFY_ACTIVITY_STAT, new Game.DataReplyDelegate(
				HandleServerData));
		}

		public void RequestEnterActivity(zenvodor.app.activity.ActivityType type)
		{
			// A type with no table row is ignored without any message to the player.
			ActivityInfo info	= GetActivityInfo((ushort)type);
			if (null == info)
			{
				return;
			}
			
			if (DBActor.LocalActorInfo.level < info.needLevel)
			{
				string text	= string.Format("{0}活动{1}级开放", info.name, info.needLevel);
				ui.UINotifyMessageManager.GetInstance().ShowMessage(text);
				return;
			}
			
			// Recorded before the request is sent, so GetCurActivity follows this type once a
			// status notification for it has been stored.
			mCurType		= (ushort)type;
			
			ReqJoinActivity msg		= new ReqJoinActivity();
			msg.activity_type	= (ushort)type;
			Net.NetClient.GetInstance().SendData(msg.ToBin());
			
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ENTER_ACTIVITY, new CEventUintArgs((uint)type));

            ui.UIManager.GetInstance().UIMain.ShowWaitScreen(true);
		}

		public bool HasActivity()
		{
			// True when any stored activity has status 1; drink-VP activities never count, since
			// they are never stored here.
			foreach (NotifyActivityStat stat in mItems.Values)
			{
				if (stat.activity_stat == 1)
				{
					return true;
				}
			}

			return false;
		}
		
		public ActivityInfo GetActivityInfo(ushort type)
		{
			return mDB.GetActivityInfoByType(type);
		}
		
		public NotifyActivityStat GetActivityState(ushort type)
		{
			if (mItems.ContainsKey(type))
			{
				return mItems[type];
			}
			
			return null;
		}
		
		public NotifyActivityStat GetActivityStateByID(uint id)
		{
			ActivityInfo info	= GetActivityInfoByID(id);
			if (null != info)
			{
				return GetActivityState(info.type);
			}
			
			return null;
		}
		
		public ActivityInfo GetActivityInfoByID(uint id)
		{
			return mDB.GetActivityInfoByID(id);
		}
		
		public NotifyActivityStat GetCurActivity()
		{
			if (mCurType != 0 && mItems.ContainsKey(mCurType))
			{
				return mItems[mCurType];
			}
			
			return null;
		}
		
		#region handlers
		
		protected void HandleServerData(ushort protocol, byte[] data)
		{
			ByteArray buffer = new ByteArray(data);
			switch (protocol)
			{
			// Both notification IDs are decoded as the same message and share one processing path.
			case (ushort)GameDefine_Globals.WS2C_NOTIFY_ACTIVITY_STAT:
			case (ushort)GameDefine_Globals.WSS2C_NOTIFY_ACTIVITY_STAT:
				ProcessNotifyActivityStat(buffer);
				break;
			}
		}

		// 通知活动状态变化
		protected void ProcessNotifyActivityStat(ByteArray bin)
		{
			NotifyActivityStat msg		= new NotifyActivityStat();
			msg.FromBin(bin);

			// For the first drink-VP type, status 1 adds a gift entry only while bit 0x00100000 of
			// the reward flags is clear, and status 2 removes it. The second type below uses bit
			// 0x00200000 but the same key 32001, and both store the activity type in gift_amount.
			if(msg.activity_type == (ushort)ActivityType.ACTIVITY_TYPE_DRINK_VP_FIRST)
			{
				if(msg.activity_stat == 1)
				{
					if((RewardManager.GetInstance().GetFlags() & 0x00100000u) ==0)
					{
						GiftPackageInfo package = new GiftPackageInfo ();
						package.type_idx = 32001;
						package.gift_amount = (byte)(msg.activity_type);
						RewardManager.GetInstance ().mItems [package.type_idx] = package;
						if(OnRewardWinVPButtonCallback!=null)
						{
							OnRewardWinVPButtonCallback((ushort)(msg.activity_type),true);
						}
					}
				}
				else if(msg.activity_stat == 2)
				{
					if(RewardManager.GetInstance ().mItems .ContainsKey(32001))
					{
						RewardManager.GetInstance ().mItems .Remove(32001);
					}
					if(OnRewardWinVPButtonCallback!=null)
					{
						OnRewardWinVPButtonCallback((ushort)(msg.activity_type),false);
					}
				}
				// Gift listeners are notified for any status of this type, including when the flag
				// check skipped the add.
				if(RewardManager.GetInstance().OnNotifyGiftChangeCallback != null)
				{
					RewardManager.GetInstance().OnNotifyGiftChangeCallback();
				}
			} 
			else if(msg.activity_type == (ushort)ActivityType.ACTIVITY_TYPE_DRINK_VP_SECOND)
			{
				if(msg.activity_stat == 1)
				{
					if((RewardManager.GetInstance().GetFlags() & 0x00200000u) ==0)
					{
						GiftPackageInfo package = new GiftPackageInfo ();
						package.type_idx = 32001;
						package.gift_amount = (byte)(msg.activity_type);
						RewardManager.GetInstance ().mItems [package.type_idx] = package;
						if(OnRewardWinVPButtonCallback!=null)
						{
							OnRewardWinVPButtonCallback((ushort)(msg.activity_type),true);
						}
					}
				}
				else if(msg.activity_stat == 2)
				{
					if(RewardManager.GetInstance ().mItems .ContainsKey(32001))
					{
						RewardManager.GetInstance ().mItems .Remove(32001);
					}
					if(OnRewardWinVPButtonCallback!=null)
					{
						OnRewardWinVPButtonCallback((ushort)(msg.activity_type),false);
					}
				}
				if(RewardManager.GetInstance().OnNotifyGiftChangeCallback != null)
				{
					RewardManager.GetInstance().OnNotifyGiftChangeCallback();
				}
			} 
			else
			{
				// Every other type is stored, overwriting any earlier status for the same type.
				if (mItems.ContainsKey(msg.activity_type))
				{
					mItems[msg.activity_type]	= msg;
				}
				else
				{
					mItems.Add(msg.activity_type, msg);
				}
			}


			if (OnActivityChangeCallback != null)
			{
				OnActivityChangeCallback((ushort)(msg.activity_type));
			}
		}
		
		#endregion
	}
}

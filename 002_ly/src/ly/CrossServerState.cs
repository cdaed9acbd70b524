/*
 * Keeps a local copy of the latest cross-war data pushed by the server: score info, hall time and
 * war status. It only does this while it is the current level state. Enter subscribes one handler
 * to three notification IDs, and Exit removes them. Each message is decoded into its cached field,
 * and then the same local-info event fires so listeners can re-read the field, the properties or
 * mCurScoreInfo. Other code reaches the instance through GetState.
 */
using static zenvodor.protocol.ss2c;
using UnityEngine;


namespace ly
{
	public class CrossServerState : PlayingFakeSceneState
	{
		public const int CrossFakeSceneID = 1008;	//战地
		public const int CrossHallOfFrame = 1009;	//名人堂

		public enum ECamp
		{
			EC_Ice = 0,
			EC_Fire = 1,
		}

		//本地放一份同步的数据
		public NotifyCrossWarScoreInfoUpdate	mCurScoreInfo = new NotifyCrossWarScoreInfoUpdate();
		/// <summary>
		/// Taken from NotifyHallTime.second; the log in HandleServerData treats it as seconds.
		/// </summary>
		private uint							mHallTime;
		private zenvodor.app.cross_war.CrossWarStatus mCrossWarStatus;

		/// <summary>
		/// Returns null when a different level is current, and also when the current state has this
		/// ID but is not a CrossServerState, since the cast uses as.
		/// </summary>
		public static CrossServerState GetState()
		{
			fsm.Machine.State s = Game.GetInstance().GetFSM().GetCurState();
			if (s.GetID() == (uint)ELevel.EL_CrossServer)
			{
				return s as CrossServerState;
			}
			return null;
		}

		public uint HallTime
		{
			get { return mHallTime; }
			set { mHallTime = value; }
		}

		public zenvodor.app.cross_war.CrossWarStatus SubState
		{
			get { return mCrossWarStatus; }
		}

		public CrossServerState(fsm.Machine machine)
			: base((uint)ELevel.EL_CrossServer, machine)
		{
		
		}
		
		public CrossServerState(fsm.Machine machine, fsm.Machine.State owner)
			: base((uint)ELevel.EL_CrossServer, machine, owner)
		{
		
		}
		
		public override void Enter()
		{
			base.Enter();
			Game.GetInstance().SubscribeNetNotify((ushort)SPItemMsgDef.kNotifyCrossWarScoreInfoUpdate, HandleServerData);
			Game.GetInstance().SubscribeNetNotify((ushort)SPItemMsgDef.kNotifyHallTimeID, HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)SPItemMsgDef.kNotifyCrossWarStateChange, HandleServerData);
		}

		public override void Exit()
		{
			base.Exit();
			// Mirrors the three subscriptions in Enter so the handler stops caching once the state
			// is left.
			Game.GetInstance().UnsubscribeNetNotify((ushort)SPItemMsgDef.kNotifyCrossWarScoreInfoUpdate, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)SPItemMsgDef.kNotifyHallTimeID, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify((ushort)SPItemMsgDef.kNotifyCrossWarStateChange, HandleServerData);
		}


		/// <summary>
		/// One handler serves all three IDs; the protocol value picks which message type to decode,
		/// and any other ID is ignored after the stream is built.
		/// </summary>
		private void HandleServerData(ushort protocol, byte[] data)
		{
			Net.ByteArray kStream = new Net.ByteArray(data);

			switch (protocol)
			{
                case (ushort)SPItemMsgDef.kNotifyCrossWarScoreInfoUpdate:
				{
					mCurScoreInfo.FromBin(kStream);
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSS_LOCAL_INFO_UPDATE, null);
				}
				break;
                case (ushort)SPItemMsgDef.kNotifyHallTimeID:
				{
					var msg = new NotifyHallTime();
					msg.FromBin(kStream);
					mHallTime = msg.second;
                    Debug.Log("Handle msg: KMSGIDX_NOTIFY_HALL_TIME, time:" + msg.second + "s");
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSS_LOCAL_INFO_UPDATE, null);
					break;
				}
                case (ushort)SPItemMsgDef.kNotifyCrossWarStateChange:
				{
                    var msg = new NotifyCrossWarStateChange();
                    msg.FromBin(kStream);
                    mCrossWarStatus = (zenvodor.app.cross_war.CrossWarStatus)msg.cross_war_state;
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSS_LOCAL_INFO_UPDATE, null);
				}
				break;
			}
		}
	}
}

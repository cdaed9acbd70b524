/*
 * Measures network latency by sending a ping request every DeltaTime seconds from Update and
 * halving the elapsed time when the reply arrives. The one-way delay is stored in seconds and
 * reported to the server in milliseconds. Change notifications from the server carry a per-unit
 * delay in milliseconds; it is stored in seconds keyed by UnitID, and a client event is fired. The
 * single lazily created instance subscribes HandleServerData to both reply ids during
 * construction. Update must be called each frame for pings to be sent.
 */
using System.Collections.Generic;
using UnityEngine;
using zenvodor.app.unit;
using Net;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

namespace ly
{
	public class PingTime
	{
		#region 单件实例
		private static PingTime msInstance;

        public static PingTime GetInstance()
		{
			if(msInstance == null)
			{
				msInstance = new PingTime();
			}
			return msInstance;
		}
		#endregion

		#region 成员变量

		protected float mDelayTime			; // 延迟时间
		protected float mDeltaTime			; // 采样延迟时间
		protected float mTriggerTime		;
		protected float mGameTime			;
		protected float mClientBeginPingTime; // 当前ping 的时间
		protected float mErrorTime			;//可容忍时间

		protected Dictionary<UnitID, float> mDelayTimeMap = null; //所有玩家的网络延迟时间

		#endregion

		#region 属性接口

		public float GameTime
		{
			get{ return mGameTime; }
		}

		public float DelayTime
		{
			get{ return mDelayTime; }
		}

		public float DeltaTime
		{
            get { return mDeltaTime; }
            set { mDeltaTime = value; }
		}
		public float GetPlayerDelayTime(UnitID uid)
		{
			float delyTime = 0.0f;
			// Returns -1 for a unit with no reported delay, so a missing entry is distinct from a
			// zero delay. This overload returns seconds.
			if (!this.mDelayTimeMap.TryGetValue (uid, out delyTime))
                return -1.0f;
            return (delyTime);
		}

		public float GetPlayerDelayTime(uint	objIdx)
		{
			float delyTime = -1.0f;
			// Scans the keys linearly and takes the first unit whose obj_idx matches, converting
			// back to milliseconds: 0.08 s stored gives 80. Returns -1 if nothing matches.
			foreach (var id in mDelayTimeMap.Keys)
			{
				if (id.obj_idx == objIdx)
				{
					delyTime = this.mDelayTimeMap[id]*1000.0f;
					break;
				}
			}
			return (delyTime);
		}
		#endregion

	 
		#region 构造函数
		private PingTime()
		{
			mDeltaTime = 5.0f;
			mErrorTime = 0.005f;

 
			mDelayTimeMap = new Dictionary<UnitID, float> ();


			Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PING_TIME, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PING_TIME_CHANGE_NOTIFY, HandleServerData);
			Init();
		}
		#endregion


		#region 主流程接口
		private void Init()
		{
			mDelayTime = 0.0f;
			mDeltaTime = 5.0f;

			mTriggerTime = 0.0f;
			mGameTime = 0.0f;

			mClientBeginPingTime = 0.0f;
		}

		public void Update()
		{
			float curTime      = Time.time;
			mGameTime	= curTime;
			// mTriggerTime starts at 0, so the first Update pings immediately and later pings
			// follow every mDeltaTime seconds (5 by default).
			if(curTime >= mTriggerTime)
			{
				mTriggerTime  = curTime + mDeltaTime;
				OnPing();
			}
		}
		#endregion

		#region Private

		// 发送ping包
		private void OnPing()
		{
			// mGameTime was set to Time.time by Update just before this call.
			mClientBeginPingTime = mGameTime;
             
			ReqPingTime req = new ReqPingTime();
            Net.NetClient.GetInstance().SendData (req.ToBin());
		}

		private void OnPingChanged(float delay)
		{
            ReqPingTimeChangeNotify req = new ReqPingTimeChangeNotify();
			// Converts seconds to truncated whole milliseconds, e.g. 0.0427 becomes 42.
			req.ping_val = (uint)(delay * 1000.0f);
            Net.NetClient.GetInstance().SendData (req.ToBin());
		}
		#endregion

		#region 网络
		public  void HandleServerData(ushort protocol, byte[] data)
		{
			ByteArray buf = new ByteArray(data);

			switch (protocol)
			{
			case kMSGIDX_REP_PING_TIME:
				{
					// Half the round trip: a ping sent at 10.00 and answered at 10.12 gives 0.06.
					float delay = (Time.time - this.mClientBeginPingTime)*0.5f;
                    //本地网络时延
					mDelayTime	= delay;
					OnPingChanged(delay);
				}
				break;
			case kMSGIDX_REP_PING_TIME_CHANGE_NOTIFY:
				{
					RepPingTimeChangeNotify rsp = new RepPingTimeChangeNotify ();
					rsp.FromBin (buf);
					// Overwrites any earlier value for the unit; 60 ms is stored as 0.06.
					this.mDelayTimeMap[rsp.unit_idx] = ((float)rsp.ping_val/1000.0f);
					ClientEventMgr.GetInstance ().FireEvent (ClientEvent.CE_PINGTIME_NOTIFY, new CEventBaseArgs ());
				}
				break;
			default:
			{
				break;
			}
			}
		}
		#endregion
	}	
}

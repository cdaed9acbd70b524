/*
 * Keeps the latest online and maximum PVP group member counts pushed by the server and calls one
 * optional callback when they arrive. The constructor subscribes to the count notification and the
 * finalizer unsubscribes. InitInstance creates the single instance that GetInstance returns.
 */
namespace ly
{
	public class FreeWarManager
	{
		public delegate void deleMemberCount();
		public static FreeWarManager mkInstance;
		public byte mMemberCount = 0;	//当前在线人数
		public byte mMaxMemberCount = 0; //当前分组最大人数

		/// <summary>
		/// Called after both counts are stored, so the handler can read mMemberCount and
		/// mMaxMemberCount directly.
		/// </summary>
		public deleMemberCount OnMemberCountCallback;

		public static void InitInstance()
		{
			mkInstance = new FreeWarManager();
			mkInstance.Init();

		}

		public static FreeWarManager GetInstance()
		{
			return mkInstance;
		}

		private FreeWarManager()
		{
		    //本服务器所有玩家的在线人数信息
			Game.GetInstance().SubscribeNetNotify((ushort)zenvodor.protocol.net.MessageID.S2C_NOTIFY_PVP_GROUP_MEMBER_COUNT,
				HandleServerData);
		}

		~FreeWarManager()
		{
			Game.GetInstance().UnsubscribeNetNotify((ushort)zenvodor.protocol.net.MessageID.S2C_NOTIFY_PVP_GROUP_MEMBER_COUNT,
				HandleServerData);
		}

		private void HandleServerData(ushort protocol, byte[] data)
		{
			Net.ByteArray ba = new Net.ByteArray(data);
			switch (protocol)
			{
				case (ushort)zenvodor.protocol.net.MessageID.S2C_NOTIFY_PVP_GROUP_MEMBER_COUNT:
					zenvodor.protocol.ss2c.NotifyPvpGroupMemberCount msgCount =
						new zenvodor.protocol.ss2c.NotifyPvpGroupMemberCount();
					msgCount.FromBin(ba);
					// Both counts are bytes taken straight from the message, replacing the
					// previous values.
					mMemberCount = msgCount.member_count;
					mMaxMemberCount = msgCount.max_member_count;

					//on show on panel
					if (OnMemberCountCallback != null)
					{
						OnMemberCountCallback();
					}
					break;
				default:
					break;
			}
		}

		private void Init()
		{

		}

		public void Reset()
		{

		}
	}
	
}

/*
 * Keeps the client's copy of the hall's GVE group list and of the local player's current team,
 * updates both from server messages, and announces each change through ClientEventMgr. A lazily
 * created singleton subscribes one handler, HandleServerData, to seven message IDs in its
 * constructor. That handler decodes each payload and then does one of three things: rebuilds the
 * group dictionary keyed by table number, edits that dictionary, or edits the TeamInfo slot array.
 * RequestRoomList must run before incremental group updates are applied, because it sets the flag
 * those cases check. UI code reads the results through GVEGroup and CurTeamInfo after the matching
 * client event fires.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using zenvodor.app.groupdef;

namespace ly
{
	/// <summary>
	/// Snapshot of the current team. It starts with ushort.MaxValue as the team ID, uint.MaxValue
	/// as the leader index and four slots, and the member-list notification overwrites all three.
	/// </summary>
	public class TeamInfo
	{
		public ushort curTeamID;
		public uint group_leader_idx;
		public MemberInfo[] member_info;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TeamInfo()
		{
			curTeamID = 65535;
			group_leader_idx = uint.MaxValue;
			member_info = new MemberInfo[4];
		}
	}

	public class UIHallMgr
	{
		private static UIHallMgr mInstance = null;
		/// <summary>
		/// Set by RequestRoomList and cleared by Reset. While it is false, group update and remove
		/// notifications are decoded but dropped.
		/// </summary>
		private bool mHasRequested;
		/// <summary>
		/// Groups keyed by table_number. The list reply swaps in a new dictionary instead of
		/// clearing this one, so a reference taken from GVEGroup earlier stops seeing changes.
		/// </summary>
		private Dictionary<ushort, RoomGVEGroupInfoForClient> mGVEGroup;
		private int mEnterRoomId = -1;
		private TeamInfo mCurTeamInfo;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static UIHallMgr GetInstance()
		{
			// The instance is created on the first call, and its constructor subscribes to the
			// network messages, so nothing is handled before the first GetInstance.
			if (mInstance == null)
			{
				mInstance = new UIHallMgr();
			}
			return mInstance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset()
		{
			// Restores the same state as the constructor but keeps the network subscriptions, so
			// the single instance stays wired after a reset.
			mGVEGroup = new Dictionary<ushort, RoomGVEGroupInfoForClient>();
			mHasRequested = false;
			mEnterRoomId = -1;
			mCurTeamInfo = new TeamInfo();
		}
		
		public uint FakeSceneID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return 4444;}
		}

		public int EnterRoomId
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mEnterRoomId; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { mEnterRoomId = value; }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UIHallMgr()
		{
			// All seven messages go to one handler, which picks the case by protocol ID. The
			// destructor removes the same seven.
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_ROOM_GVE_GROUP_LIST, HandleServerData);
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_UPDATE_GVE_GROUP, HandleServerData);
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_REMOVE_GVE_GROUP, HandleServerData);
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_UPDATE, HandleServerData);
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LIST, HandleServerData);
			Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LEAVE, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_GVE_SLOT_UPDATE, HandleServerData);

            mGVEGroup = new Dictionary<ushort, RoomGVEGroupInfoForClient>();
			mHasRequested = false;
			mEnterRoomId = -1;
			mCurTeamInfo = new TeamInfo();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~UIHallMgr ()
		{
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_ROOM_GVE_GROUP_LIST, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_UPDATE_GVE_GROUP, HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_REMOVE_GVE_GROUP, HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_UPDATE, HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LEAVE, HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LIST, HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_GVE_SLOT_UPDATE, HandleServerData);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RequestRoomList()
		{
			// Cleared before sending, so groups and team data from before the request cannot mix
			// with the reply.
			mGVEGroup.Clear();
			mCurTeamInfo = new TeamInfo();
			mHasRequested = true;
			ReqGVEGroupRoomList req = new ReqGVEGroupRoomList();
			NetClient.GetInstance().SendData(req.ToBin());
		}

		public Dictionary<ushort, RoomGVEGroupInfoForClient> GVEGroup
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mGVEGroup; }
        }

		public TeamInfo CurTeamInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return mCurTeamInfo; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleServerData(ushort protocol, byte[] data)
		{
			ByteArray ba = new ByteArray(data);
			switch (protocol)
			{
            case kMSGIDX_REP_ROOM_GVE_GROUP_LIST:
				{
					RepRoomGVEGroupList msg = new RepRoomGVEGroupList();
					msg.FromBin(ba);
					// Built fresh from the reply. If two entries share a table_number, the later
					// one in the list wins.
					mGVEGroup = new Dictionary<ushort, RoomGVEGroupInfoForClient>();
					for (int i = 0;i < msg.GroupInfoList.Count; i++)
					{
						RoomGVEGroupInfoForClient RoomGVEGroupInfo = msg.GroupInfoList[i];
						mGVEGroup[RoomGVEGroupInfo.table_number] = RoomGVEGroupInfo;
					}
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_HALL_TEAMLIST_CHANGE, new CEventBaseArgs());
				}
				break;
			case kMSGIDX_NOTIFY_UPDATE_GVE_GROUP:
				{
					NotifyUpdateGVEGroup msg = new NotifyUpdateGVEGroup();
					msg.FromBin(ba);
					// The payload is decoded even when the message is then dropped.
					if (!mHasRequested)
						return;
					mGVEGroup[msg.gve_group.table_number] = msg.gve_group;
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_HALL_TEAMLIST_CHANGE, new CEventBaseArgs());
				}
				break;

			case kMSGIDX_NOTIFY_REMOVE_GVE_GROUP:
				{
					NotifyRemoveGveGroup msg = new NotifyRemoveGveGroup();
					msg.FromBin(ba);
					if (!mHasRequested)
						return;
					// A remove for an unknown table does nothing and fires no event.
					if (mGVEGroup.ContainsKey(msg.table_number))
					{
						mGVEGroup.Remove(msg.table_number);
						ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_HALL_TEAMLIST_CHANGE, new CEventBaseArgs());
					}
					
				}
				break;
            case kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LIST:
				{
					NotifyGveGroupMemberList msg = new NotifyGveGroupMemberList();
					msg.FromBin(ba);
					mCurTeamInfo.curTeamID = msg.table_number;
					mCurTeamInfo.group_leader_idx = msg.group_leader_idx;
					// The whole array is replaced with the message's, so its length follows the
					// message rather than the four slots TeamInfo starts with.
					mCurTeamInfo.member_info = msg.member_info;
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GVE_TEAMINFO, new CEventBaseArgs());
				}
				break;
			case kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_UPDATE:
				{
					NotifyGveGroupMemberUpdate msg = new NotifyGveGroupMemberUpdate();
					msg.FromBin(ba);
					MemberInfo memberInfo = msg.member_info;
                    if (mCurTeamInfo != null)
                    {
                        MemberInfo[] curTeamMemberInfo = mCurTeamInfo.member_info;
                        byte slotIdx = memberInfo.slot_idx;
                        // slot_idx is a byte. Any value at or past the array length is ignored
                        // with no event; for example, 5 against four slots.
                        if (slotIdx < curTeamMemberInfo.GetLength(0))
                        {
                            curTeamMemberInfo[slotIdx] = memberInfo;
                            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GVE_TEAM_ADDMEMBER, new CEventBaseArgs());
                        }
                    }
				}
				break;
			case kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LEAVE:
				{
				    NotifyGveGroupMemberLeave msg = new NotifyGveGroupMemberLeave();
					msg.FromBin(ba);
				    if (mCurTeamInfo != null)
				    {
                        MemberInfo[] curTeamMemberInfo = mCurTeamInfo.member_info;
				        uint iObjIdx = msg.obj_idx;
				        // Every slot whose char_idx matches is reset, and one remove event fires
				        // per match.
				        for (int i = 0; i < curTeamMemberInfo.GetLength(0); ++i)
				        {
				            if (curTeamMemberInfo[i].char_idx == iObjIdx)
				            {
				                curTeamMemberInfo[i].Reset();
				                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GVE_TEAM_REMOVEMEMBER, new CEventBaseArgs());
				            }
				        }

				        // When the local player is the one leaving, only the kicked-away event
				        // follows. This break leaves the switch and skips the empty-team check
				        // below.
				        if (iObjIdx == Game.GetInstance().LocalPlayerID.obj_idx)
				        {
				            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GVE_BEKICKAWAY, new CEventBaseArgs());
				            break;
				        }

				        // A slot counts as occupied when its char_idx is nonzero. With none
				        // occupied, the team-destroy event fires.
				        int iMemberCount = 0;
				        for (int i = 0; i < curTeamMemberInfo.GetLength(0); ++i)
				        {
				            if (curTeamMemberInfo[i].char_idx != 0)
				                iMemberCount++;
				        }

				        if (iMemberCount == 0)
				        {
				            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GVE_TEAM_DESTROY,
				                                                   new CEventBaseArgs());
				        }
				    }
				}
				break;
			case kMSGIDX_NOTIFY_GVE_SLOT_UPDATE:
				{
					NotifyGveSlotUpdate msg = new NotifyGveSlotUpdate();
					msg.FromBin(ba);
					if (mCurTeamInfo != null)
					{
						// The slot is looked up directly by slot_index. Allowed-to-sit maps to
						// SS_SITTING, otherwise SS_GAMING, stored as a byte.
						if (msg.is_allow_sit)
						{
							mCurTeamInfo.member_info[msg.slot_index].slot_status = (byte)zenvodor.app.groupdef.SlotStatus.SS_SITTING;
						}
						else
						{
							mCurTeamInfo.member_info[msg.slot_index].slot_status = (byte)zenvodor.app.groupdef.SlotStatus.SS_GAMING;
						}
						ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GVE_TEAM_SITESTATE_UPDATE, new CEventBaseArgs());
					}
				}
				break;
			}
		}
	}
}

/*
 * Keeps the client's copy of the player's godhood state and moves it between the UI and the
 * server. That state covers 16 bag slots, 8 player and 8 pet equip slots, a 16-entry pray-zone
 * list, 5 god statuses and a base-info record. The static Send methods only serialize a request
 * and send it; local arrays change only when a server message comes in. HandleServerData must
 * first be subscribed through RegisterAllMessage. It decodes each message into the matching
 * Process method, which updates the arrays and then fires an optional callback so the UI can
 * redraw. Items are looked up by group through mGodhoodMaps, which holds the same arrays as the
 * slot fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Net;
using zenvodor.app.godhood;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

namespace ly
{
	public class GodhoodManager
	{
		/// <summary>
		/// UI slot element that adds a lock sprite; SetItemAt turns the sprite on or off from the
		/// item's lock status.
		/// </summary>
		public class ItemElem : ItemManager.ItemElem
		{
			public UISprite Lock;
		}

		public class GodhoodParam
		{
			public int param1;
			public int param2;
			public int param3;
			public int param4;
		}
		
		public static int CallSummonCost = 200; //召唤最低花费
		public static int AngerAdd = 50; //每次祈祷增加的怒气值
		public static int AngerCost = 100; //极速祈祷需要的怒气值
		public static int FastPrayNeedLevel = 40; //极速祈祷需要等级
		public static int FastPrayNeedVIP = 3;    //极速祈祷需要VIP等级
		/// <summary>
		/// SetItemAt assigns this as the effect's namePrefix for every occupied slot.
		/// </summary>
		public static string GodhoodEffectName = "godhood_effect_";

		//delegate
		public delegate void deleOnNotifyPrayGodhood(byte index);
		/// <summary>
		/// Each Process method calls its callback field after it has updated local state, so a
		/// handler reads fresh data; a null field is skipped. The fields belong to the instance, so
		/// Clear discards every attached handler and callers must reattach to GetInstance().
		/// </summary>
		public deleOnNotifyPrayGodhood OnNotifyPrayGodhoodCallback;
		
		public delegate void deleOnNotifyRemovePrayGodhood(byte index);
		public deleOnNotifyRemovePrayGodhood OnNotifyRemovePrayGodhoodCallback;
		
		public delegate void deleOnNotifyRemoveGodhood(byte group, byte index);
		public deleOnNotifyRemoveGodhood OnNotifyRemoveGodhoodCallback;
		
		public delegate void deleOnRepMoveGodhood(byte src_group, byte src_index, byte dst_group, byte dst_index);
		public deleOnRepMoveGodhood OnRepMoveGodhoodCallback;
		
		public delegate void deleOnNotifyUpdateGodStatus(byte god_index, byte active);
		public deleOnNotifyUpdateGodStatus   OnNotifyUpdateGodStatusCallback;
		
		public delegate void deleOnNotifyUpdateGodhoodXp(ushort vp_count);
		public deleOnNotifyUpdateGodhoodXp   OnNotifyUpdateGodhoodXpCallback;
		
		public delegate void deleOnNotifyUpdateGodhoodChip(uint chip_count);
		public deleOnNotifyUpdateGodhoodChip OnNotifyUpdateGodhoodChipCallback;
		
		public delegate void deleOnNotifyUnlockGodhoodBag(byte group, byte total_unlock_count);
		public deleOnNotifyUnlockGodhoodBag  OnNotifyUnlockGodhoodBagCallback;
		
		public delegate void deleOnNotifyUpdateGodhoodTotalExp(uint godhood_total_exp);
		public deleOnNotifyUpdateGodhoodTotalExp OnNotifyUpdateGodhoodTotalExpCallback;
		
		public delegate void deleOnNotifyCharGodhoodBaseInfo();
		public deleOnNotifyCharGodhoodBaseInfo OnNotifyCharGodhoodBaseInfoCallback;
		
		public delegate void deleOnNotifyGodStatusList();
		public deleOnNotifyGodStatusList     OnNotifyGodStatusListCallback;
		
		public delegate void deleOnNotifyPrayZoneGodhoodList();
		public deleOnNotifyPrayZoneGodhoodList OnNotifyPrayZoneGodhoodListCallback;
		
		public delegate void deleOnRepQueryGodhoodInfo(byte godhood_group);
		public deleOnRepQueryGodhoodInfo       OnRepQueryGodhoodInfoCallback;

		/// <summary>
		/// Lazily created on first GetInstance and swapped out by Clear; code that keeps a
		/// reference across Clear holds a stale manager.
		/// </summary>
		private static GodhoodManager instance = null;

		public static GodhoodManager GetInstance()
		{
			if (instance == null)
			{
				instance = new GodhoodManager();
			}
			return instance;
		}

		private DBGod        mDBGod;
		private DBGodHood    mDBGodHood;
		
		/// <summary>
		/// Slot arrays indexed by slot number; a null entry means the slot is empty.
		/// </summary>
		private GodhoodObjectInfo[] mGodhoodBag;
		private GodhoodObjectInfo[] mGodhoodPlayer;
		private GodhoodObjectInfo[] mGodhoodPet;
		/// <summary>
		/// Only the first mGodhoodCountInPrayZone entries are meaningful; the Process methods keep
		/// this list packed from index 0.
		/// </summary>
		private GodhoodTypeInfo[]   mGodhoodInPrayZone;
		private GodInfo[]           mGods;
		private int                 mGodhoodCountInPrayZone;
		/// <summary>
		/// Required level per equip slot index; the player and pet tables hold the same values.
		/// </summary>
		private int[] mPlayerUnLockLevels;
		private int[] mPetUnLockLevels;
		/// <summary>
		/// Entry k is the price of bag slot PrimaryUnLockCount + k; GetUnLockCost sums a run of
		/// these.
		/// </summary>
		private int[] mUnLockCost;
		private const byte PRIMARYITEMSLOTCOUNT = 8;
		/// <summary>
		/// Number of bag slots that come unlocked without paying; GetUnLockCost subtracts it to
		/// find the first priced table entry.
		/// </summary>
		public static byte PrimaryUnLockCount = PRIMARYITEMSLOTCOUNT; // 与配置表对应
		private Dictionary<string, Color> mGodhoodEffectColor;
		
		private GodhoodBaseInfo mGodhoodBaseInfo;
		
		/// <summary>
		/// Maps an EGodhoodStorageType byte to the same array objects as the three slot fields, so
		/// a write through either view changes both.
		/// </summary>
		private Dictionary<byte, GodhoodObjectInfo[]> mGodhoodMaps;

		/// <summary>
		/// Guards RegisterAllMessage and UnRegisterAllMessage so each instance subscribes and
		/// unsubscribes at most once.
		/// </summary>
		private bool mbRegisterAllMessage;

		private GodhoodManager()
		{
			mGodhoodBag = new GodhoodObjectInfo[16];
			mGodhoodPlayer = new GodhoodObjectInfo[8];
			mGodhoodPet = new GodhoodObjectInfo[8];
			mGodhoodInPrayZone = new GodhoodTypeInfo[16];
			// Each of the 5 entries gets a default GodInfo, so GetGodStatus returns objects before
			// the server's status list arrives.
			mGods = new zenvodor.app.godhood.GodInfo[5];
			mPlayerUnLockLevels = new int[] {20,20,30,40,50,60,70,80};
			mPetUnLockLevels = new int[] {20,20,30,40,50,60,70,80};
			mUnLockCost = new int[] {10, 10,  10, 10, 40, 40, 40, 40};

			// The tables are fetched once here; if either is null, the matching lookup methods
			// return null from then on.
			mDBGod = DBManager.GetInstance().GetDB<DBGod>();
			mDBGodHood = DBManager.GetInstance().GetDB<DBGodHood>();

			for (int i = 0; i < 16; ++i)
			{
				mGodhoodBag[i] = null;
			}
			
			for (int i = 0; i < 8; ++i)
			{
				mGodhoodPlayer[i] = null;
				mGodhoodPet[i]    = null;
			}
			
			for (int i = 0; i < 5; ++i )
			{
				mGods[i] = new zenvodor.app.godhood.GodInfo();
			}

			mGodhoodMaps = new Dictionary<byte, GodhoodObjectInfo[]>();
			mGodhoodMaps.Add((byte)EGodhoodStorageType.EGODHOODSTORAGE_PLAYER,mGodhoodPlayer);
			mGodhoodMaps.Add((byte)EGodhoodStorageType.EGODHOODSTORAGE_PET,mGodhoodPet);
			mGodhoodMaps.Add((byte)EGodhoodStorageType.EGODHOODSTORAGE_BAG,mGodhoodBag);
			
			//color
			mGodhoodEffectColor = new Dictionary<string, Color>();
			mGodhoodEffectColor.Add("green_",new Color(0.0f, 1.0f, 0.0f, 1.0f));
			mGodhoodEffectColor.Add("red_",new Color(0.83f, 0.07f, 1.0f, 1.0f));
			mGodhoodEffectColor.Add("blue_",new Color(0.17f, 0.48f, 1.0f, 1.0f));
			mGodhoodEffectColor.Add("orange_",new Color(0.81f, 0.53f, 0.13f, 1.0f));

			// Created so getters never return null before NotifyCharGodhoodBaseInfo replaces it
			// with the server's record.
			mGodhoodBaseInfo = new GodhoodBaseInfo();
		}

		public void Clear()
		{
			// Unsubscribes the old instance before it is dropped. The static handler then reaches
			// only the fresh instance, which registers itself again.
			UnRegisterAllMessage();

			instance = new GodhoodManager();

			instance.RegisterAllMessage();
		}

		public int GetUnLockCost(byte index)
		{
			// tb_index counts the slots from the first locked bag slot up to and including index.
			// For example, with godhood_slot_count 8 and index 9, tb_index is 2 and index_begin is
			// 0, so the result is 10 + 10 = 20. With godhood_slot_count 12 and index 13,
			// index_begin is 4 and the result is 40 + 40 = 80. If index is already unlocked,
			// tb_index is 0 or less and the loop adds nothing.
			int tb_index = index - mGodhoodBaseInfo.godhood_slot_count + 1;
			int index_begin = mGodhoodBaseInfo.godhood_slot_count - PrimaryUnLockCount;
			int ret = 0;
			for (int i = 0; i < tb_index; ++i)
			{
				ret += mUnLockCost[index_begin+i];
			}
			return ret;
		}

		/// <summary>
		/// Draws one slot from info: the quality-colored name, the icon, the lock sprite and the
		/// effect tint. Passing null clears the slot instead.
		/// </summary>
		public void SetItemAt(ItemElem elem, GodhoodObjectInfo info)
		{
			if (elem == null)
			{
				return;
			}

			if (info != null)
			{
				elem.udo.Param.id = info.type_idx;
				GodhoodTypeInfo godhoodType = GetInstance().GetGodhoodTypeInfo(info.type_idx);
				if (godhoodType != null)
				{
					elem.label.text = string.Format("{0}{1}[-]",ItemManager.GetInstance().GetItemNameColorByQuality(godhoodType.quality),
					                                              godhoodType.name);
					ItemManager.GetInstance().GetItemIcon(elem.tex, godhoodType.icon);
					// A lock value other than the two enum states leaves the sprite's current
					// visibility unchanged.
					if (info.locked == (byte)EGodhoodLockStatus.GODHOODUNLOCKED)
					{
						elem.Lock.gameObject.SetActive(false);
					}
					else if ((byte)EGodhoodLockStatus.GODHOODLOCKED == info.locked)
					{
						elem.Lock.gameObject.SetActive(true);
					}
				}

				// godhoodType may be null here if the type id is unknown in the table; the
				// effect color then falls back to white.
				if (null != elem.effect)
				{
					elem.effect.gameObject.SetActive(true);
					
					//set effect to the certain effectName
					elem.effect.namePrefix = GodhoodEffectName;
					
					//set sprite color;
					elem.us.color = godhoodType != null ? GetGodhoodEffectColor(godhoodType.effect_prefix) : Color.white;
				}
			}
			else
			{
				// The lock sprite is hidden, but the label and texture are only cleared when the
				// element's own Param.locked is false, so a UI-locked slot keeps its display.
				elem.udo.Param.id = 0;
				elem.Lock.gameObject.SetActive(false);
				if (!elem.udo.Param.locked)
				{
					elem.label.text = "";
					elem.tex.mainTexture = null;
				}
				if (null != elem.effect)
				{
					elem.effect.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// group must be one of the three storage types and index must lie within that group's
		/// array; there is no bounds or key check here.
		/// </summary>
		public void SetItemAt(ItemElem elem, byte group, byte index)
		{
			SetItemAt(elem, mGodhoodMaps[group][index]);
		}

		public int GetPlayerUnLockLevelBySlotIndex(byte index)
		{
			// Slots beyond the table report level 0, meaning no level requirement is recorded.
			if (index >= mPlayerUnLockLevels.Length)
			{
				return 0;
			}
			return mPlayerUnLockLevels[index];
		}

		public int GetPetUnLockLevelBySlotIndex(byte index)
		{
			if (index >= mPetUnLockLevels.Length)
			{
				return 0;
			}
			return mPetUnLockLevels[index];
		}

		/// <summary>
		/// Scans only slots that are both inside the array and unlocked per base info, and returns
		/// the first null. It returns 255 when none is free. For example, with 3 unlocked slots
		/// that are all filled, the result is 255 even though slots 3 to 7 are null.
		/// </summary>
		public byte GetPlayerEmptyIndex()
		{
			for (byte i = 0; i < mGodhoodPlayer.Length && i < mGodhoodBaseInfo.godhood_char_equip_slot_count; ++i)
			{
				if (mGodhoodPlayer[i] == null)
				{
					return i;
				}
			}
			return byte.MaxValue;
		}

		/// <summary>
		/// Same scan as GetPlayerEmptyIndex, bounded by the pet slot count; 255 means no free slot.
		/// </summary>
		public byte GetPetEmptyIndex()
		{
			for (byte i = 0; i < mGodhoodPet.Length && i < mGodhoodBaseInfo.godhood_pet_equip_slot_count; ++i)
			{
				if (mGodhoodPet[i] == null)
				{
					return i;
				}
			}
			return byte.MaxValue;
		}

		/// <summary>
		/// Same scan over the bag, bounded by godhood_slot_count; 255 means no free slot.
		/// </summary>
		public byte GetBagEmptyIndex()
		{
			for (byte i = 0; i < mGodhoodBag.Length && i < mGodhoodBaseInfo.godhood_slot_count; ++i)
			{
				if (mGodhoodBag[i] == null)
				{
					return i;
				}
			}
			return byte.MaxValue;
		}

		
		public int GetGodhoodCountInPrayZone()
		{
			return mGodhoodCountInPrayZone;
		}	
			
		/// <summary>
		/// Returns the live array, not a copy; entries at or beyond GetGodhoodCountInPrayZone are
		/// leftovers or null.
		/// </summary>
		public GodhoodTypeInfo[] GetGodhoodInPrayZone()
		{
			return mGodhoodInPrayZone;
		}
		
		public GodhoodTypeInfo GetGodhoodInPrayZoneByIndex(byte index)
		{
			if (index >= mGodhoodInPrayZone.Length)
			{
				return null;
			}
			return mGodhoodInPrayZone[index];
		}

		/// <summary>
		/// Returns the live slot array, so callers see later server updates and any writes they
		/// make. An unlisted type gives null.
		/// </summary>
		public GodhoodObjectInfo[] GetGroup(EGodhoodStorageType type)
		{
			if (mGodhoodMaps.ContainsKey((byte)type))
			{
				return mGodhoodMaps[(byte)type];
			}
			return null;
		}
		
		/// <summary>
		/// Returns null for an unknown group, an index past the array, or an empty slot, so callers
		/// can't tell these cases apart.
		/// </summary>
		public GodhoodObjectInfo GetGodhoodObjectInfo(EGodhoodStorageType type, byte index)
		{
			byte group = (byte)type;
			if (mGodhoodMaps.ContainsKey(group))
			{
				if (index >= mGodhoodMaps[group].Length)
				{
					return null;
				}
				return mGodhoodMaps[group][index];
			}
			return null;
		}

		public GodhoodBaseInfo GetGodhoodBaseInfo()
		{
			return mGodhoodBaseInfo;
		}
		
		public GodInfo[] GetGodStatus()
		{
			return mGods;
		}	
		
		public GodInfo GetGodStatus(byte index)
		{
			// 5 matches the size of mGods.
			if (index >= 5)
			{
				return null;
			}
			return mGods[index];
		}

		public GodInfoDB GetGodInfoDB(byte id)
		{
			if (mDBGod != null)
			{
				return mDBGod.GetGodInfoDB(id);
			}
			return null;
		}

		public GodhoodTypeInfo GetGodhoodTypeInfo(uint id)
		{
			if (mDBGodHood != null)
			{
				return mDBGodHood.GetGodhoodTypeInfo(id);
			}
			return null;
		}

		/// <summary>
		/// True only when godhood1's type has strictly higher quality. An unknown godhood1 type
		/// always loses, and an unknown godhood2 type loses to any known one. Equal quality gives
		/// false.
		/// </summary>
		public bool IsBetter(GodhoodObjectInfo godhood1, GodhoodObjectInfo godhood2)
		{
			uint type_id1 = godhood1.type_idx;
			uint type_id2 = godhood2.type_idx;
			GodhoodTypeInfo type1 = GetGodhoodTypeInfo(type_id1);
			GodhoodTypeInfo type2 = GetGodhoodTypeInfo(type_id2);
			if (type1 == null)
			{
				return false;
			}
			if (type2 == null)
			{
				return true;
			}
			if (type1.quality > type2.quality)
			{
				return true;
			}
			return false;
		}

		public Color GetGodhoodEffectColor(string name)
		{
			if ( mGodhoodEffectColor.ContainsKey(name) )
			{
				return mGodhoodEffectColor[name];
			}
			
			return Color.white;
		}

		public static bool IsShowNoticeWhenCallSummon = true;

		/// <summary>
		/// Like every Send method below, this changes no local state; the arrays change only when
		/// the server's notification arrives.
		/// </summary>
		public static void SendReqPrayGodhood(byte god_index)
		{
			ReqPrayGodhood obj = new ReqPrayGodhood();
			obj.god_index      = god_index;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqPickupGodhood(byte src_index)
		{
			ReqPickupGodhood obj = new ReqPickupGodhood();
			obj.src_index        = src_index;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}

		public static void SendReqPickupAllGodhood()
		{
			ReqPickupAllGodhood obj = new ReqPickupAllGodhood();
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqGodhoodSummon()
		{
			ReqGodhoodSummon obj = new ReqGodhoodSummon();
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqGodhoodMove(byte src_index, byte dst_index)
		{
			ReqGodhoodMove obj = new ReqGodhoodMove();
			obj.src_index      = src_index;
			obj.dst_index      = dst_index;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqGodhoodEquip(byte dst_group, byte dst_index, byte src_index)
		{
			ReqGodhoodEquip obj = new ReqGodhoodEquip();
			obj.dst_group       = dst_group;
			obj.dst_index       = dst_index;
			obj.src_index       = src_index;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
	
		public static void SendReqGodhoodUnEquip(byte src_group, byte src_index, byte dst_index)
		{
			ReqGodhoodUnEquip obj = new ReqGodhoodUnEquip();
			obj.src_group         = src_group;
			obj.src_index         = src_index;
			obj.dst_index         = dst_index;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqGodhoodAmalgamate(byte src_group, byte src_index, byte dst_group, byte dst_index)
		{
			ReqGodhoodAmalgamate obj = new ReqGodhoodAmalgamate();
			obj.src_group            = src_group;
			obj.src_index            = src_index;
			obj.dst_group            = dst_group;
			obj.dst_index            = dst_index;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqGodhoodAllAmalgamate()
		{
			ReqGodhoodAllAmalgamate obj = new ReqGodhoodAllAmalgamate();
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqGodhoodSell(byte slot_index)
		{
			ReqGodhoodSell obj = new ReqGodhoodSell();
			obj.slot_index     = slot_index;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqGodhoodUseXp(byte god_xp_index)
		{
			ReqGodhoodUseXp obj = new ReqGodhoodUseXp();
			obj.god_xp_index    = god_xp_index;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		/// <summary>
		/// The server answers with NotifyUnlockGodhoodBag carrying the new total, which
		/// ProcessNotifyUnlockGodhoodBag stores.
		/// </summary>
		public static void SendReqUnlockGodhoodBag(byte unlock_slot_count)
		{
			ReqUnlockGodhoodBag obj = new ReqUnlockGodhoodBag();
			obj.unlock_slot_count   = unlock_slot_count;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqChipExchangeGodhood(uint godhood_type_id)
		{
			ReqChipExchangeGodhood obj = new ReqChipExchangeGodhood();
			obj.godhood_type_idx       = godhood_type_id;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqChipFosterGodhood(byte dst_group, byte dst_index, uint chip_count)
		{
			ReqChipFosterGodhood obj = new ReqChipFosterGodhood();
			obj.dst_group            = dst_group;
			obj.dst_index            = dst_index;
			obj.chip_count           = chip_count;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqGodStatusList()
		{
			ReqGodStatusList obj = new ReqGodStatusList();
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}
		
		public static void SendReqPrayZoneGodhoodList()
		{
			ReqPrayZoneGodhoodList obj = new ReqPrayZoneGodhoodList();
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}

		public static void SendReqQueryGodhoodInfo(byte godhood_group)
		{
			ReqQueryGodhoodInfo obj = new ReqQueryGodhoodInfo();
			obj.godhood_group       = godhood_group;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}

		public static void SendReqLockGodhood(byte index, byte lockstatus)
		{
			ReqLockGodhood obj = new ReqLockGodhood();
			obj.godhood_index = index;
			obj.lock_type = lockstatus;
			
			NetClient.GetInstance().SendData(obj.ToBin());
		}

		/// <summary>
		/// The thirteen protocol ids here must match the cases in HandleServerData and the list in
		/// UnRegisterAllMessage; an id added in only one place is either never received or left
		/// subscribed.
		/// </summary>
		public void RegisterAllMessage()
		{
			if (mbRegisterAllMessage)
			{
				return;
			}
			mbRegisterAllMessage = true;
			
			Game.GetInstance().SubscribeNetNotify(NotifyPrayGodhood.PROTOCOL_ID,               HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyRemovePrayGodhood.PROTOCOL_ID,         HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyRemoveGodhood.PROTOCOL_ID,             HandleServerData);
			Game.GetInstance().SubscribeNetNotify(RepMoveGodhood.PROTOCOL_ID,                  HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyUpdateGodStatus.PROTOCOL_ID,           HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyUpdateGodhoodXp.PROTOCOL_ID,           HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyUpdateGodhoodChip.PROTOCOL_ID,         HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyUnlockGodhoodBag.PROTOCOL_ID,          HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyUpdateGodhoodTotalExp.PROTOCOL_ID,     HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyCharGodhoodBaseInfo.PROTOCOL_ID,       HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyGodStatusList.PROTOCOL_ID,             HandleServerData);
			Game.GetInstance().SubscribeNetNotify(NotifyPrayZoneGodhoodList.PROTOCOL_ID,       HandleServerData);
			Game.GetInstance().SubscribeNetNotify(RepQueryGodhoodInfo.PROTOCOL_ID,             HandleServerData);
		}
		
		public void UnRegisterAllMessage()
		{
			if( !mbRegisterAllMessage )
			{
				return;
			}
			mbRegisterAllMessage = false;
			
			Game.GetInstance().UnsubscribeNetNotify(NotifyPrayGodhood.PROTOCOL_ID,               HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyRemovePrayGodhood.PROTOCOL_ID,         HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyRemoveGodhood.PROTOCOL_ID,             HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(RepMoveGodhood.PROTOCOL_ID,                  HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyUpdateGodStatus.PROTOCOL_ID,           HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyUpdateGodhoodXp.PROTOCOL_ID,           HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyUpdateGodhoodChip.PROTOCOL_ID,         HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyUnlockGodhoodBag.PROTOCOL_ID,          HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyUpdateGodhoodTotalExp.PROTOCOL_ID,     HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyCharGodhoodBaseInfo.PROTOCOL_ID,       HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyGodStatusList.PROTOCOL_ID,             HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(NotifyPrayZoneGodhoodList.PROTOCOL_ID,       HandleServerData);
			Game.GetInstance().UnsubscribeNetNotify(RepQueryGodhoodInfo.PROTOCOL_ID,             HandleServerData);
		}

		/// <summary>
		/// Static so one delegate can be subscribed and unsubscribed. It resolves GetInstance on
		/// every message, so after Clear the data goes to the current manager. Ids not listed fall
		/// to the default case and are ignored.
		/// </summary>
		public static void HandleServerData(ushort protocol, byte[] data)
		{
			GodhoodManager instance = GodhoodManager.GetInstance();
			ByteArray bin = new ByteArray(data);
			
			switch (protocol)
			{
				case NotifyPrayGodhood.PROTOCOL_ID:
					instance.ProcessNotifyPrayGodhood(bin);
					break;
					
				case NotifyRemovePrayGodhood.PROTOCOL_ID:
					instance.ProcessNotifyRemovePrayGodhood(bin);
					break;
					
				case NotifyRemoveGodhood.PROTOCOL_ID:
					instance.ProcessNotifyRemoveGodhood(bin);
					break;
					
				case RepMoveGodhood.PROTOCOL_ID:
					instance.ProcessRepMoveGodhood(bin);
					break;
					
				case NotifyUpdateGodStatus.PROTOCOL_ID:
					instance.ProcessNotifyUpdateGodStatus(bin);
					break;
					
				case NotifyUpdateGodhoodXp.PROTOCOL_ID:
					instance.ProcessNotifyUpdateGodhoodVp(bin);
					break;
					
				case NotifyUpdateGodhoodChip.PROTOCOL_ID:
					instance.ProcessNotifyUpdateGodhoodChip(bin);
					break;
					
				case NotifyUnlockGodhoodBag.PROTOCOL_ID:
					instance.ProcessNotifyUnlockGodhoodBag(bin);
					break;
					
				case NotifyUpdateGodhoodTotalExp.PROTOCOL_ID:
					instance.ProcessNotifyUpdateGodhoodTotalExp(bin);
					break;
					
				case NotifyCharGodhoodBaseInfo.PROTOCOL_ID:
					instance.ProcessNotifyCharGodhoodBaseInfo(bin);
					break;
					
				case NotifyGodStatusList.PROTOCOL_ID:
					instance.ProcessNotifyGodStatusList(bin);
					break;
					
				case NotifyPrayZoneGodhoodList.PROTOCOL_ID:
					instance.ProcessNotifyPrayZoneGodhoodList(bin);
					break;
					
				case RepQueryGodhoodInfo.PROTOCOL_ID:
					instance.ProcessRepQueryGodhoodInfo(bin);
					break;
				
				default:
					break;
			}
			
		}
		
		/// <summary>
		/// Appends the prayed godhood at the current count and passes that position to the
		/// callback. The stored entry is null if the type id is missing from the table.
		/// </summary>
		protected void ProcessNotifyPrayGodhood(ByteArray bin)
		{
			NotifyPrayGodhood msg = new NotifyPrayGodhood();
			msg.FromBin(bin);

			GodhoodTypeInfo info = GetGodhoodTypeInfo(msg.godhood_type_id);
			int index = GetGodhoodCountInPrayZone();
			mGodhoodInPrayZone[index] = info;
			mGodhoodCountInPrayZone++;

			if (OnNotifyPrayGodhoodCallback != null)
			{
				OnNotifyPrayGodhoodCallback((byte)index);
			}
		}
		
		protected void ProcessNotifyRemovePrayGodhood(ByteArray bin)
		{
			NotifyRemovePrayGodhood msg = new NotifyRemovePrayGodhood();
			msg.FromBin(bin);
			
			// Removes one entry and shifts every later entry left by one, then clears the last
			// slot. For example, [A, B, C] with index 1 becomes [A, C, null] and the count drops
			// from 3 to 2.
			mGodhoodInPrayZone[msg.index] = null;
			byte index = msg.index;
			for ( ; index < mGodhoodInPrayZone.Length-1; index++)
			{
				mGodhoodInPrayZone[index] = mGodhoodInPrayZone[index+1];
			}
			mGodhoodInPrayZone[index] = null;
			mGodhoodCountInPrayZone--;

			if (OnNotifyRemovePrayGodhoodCallback != null)
			{
				// msg.index is passed rather than the local index, which the loop has moved to the
				// last slot.
				OnNotifyRemovePrayGodhoodCallback(msg.index);
			}
		}

		protected void ProcessNotifyRemoveGodhood(ByteArray bin)
		{
			NotifyRemoveGodhood msg = new NotifyRemoveGodhood();
			msg.FromBin(bin);

			// For an unknown group no slot is cleared, but the callback still fires with the raw
			// group and index.
			if (mGodhoodMaps.ContainsKey(msg.group))
			{
				mGodhoodMaps[msg.group][msg.index] = null;
			}

			if (OnNotifyRemoveGodhoodCallback != null)
			{
				OnNotifyRemoveGodhoodCallback(msg.group, msg.index);
			}
		}
		
		protected void ProcessRepMoveGodhood(ByteArray bin)
		{
			RepMoveGodhood msg = new RepMoveGodhood();
			msg.FromBin(bin);

			// Swaps the two slots, which also covers a plain move into an empty slot: the source
			// becomes null. Both groups must be keys of mGodhoodMaps.
			GodhoodObjectInfo tempInfo = mGodhoodMaps[msg.dst_group][msg.dst_index];
			mGodhoodMaps[msg.dst_group][msg.dst_index] = mGodhoodMaps[msg.src_group][msg.src_index];
			mGodhoodMaps[msg.src_group][msg.src_index] = tempInfo;

			if (OnRepMoveGodhoodCallback != null)
			{
				OnRepMoveGodhoodCallback(msg.src_group, msg.src_index, msg.dst_group, msg.dst_index);
			}
		}

		protected void ProcessNotifyUpdateGodStatus(ByteArray bin)
		{
			NotifyUpdateGodStatus msg = new NotifyUpdateGodStatus();
			msg.FromBin(bin);
			// Updates the existing GodInfo in place, so references taken earlier from GetGodStatus
			// see the change. god_index must be below 5.
			mGods[msg.god_index].active_status = msg.active;

			if (OnNotifyUpdateGodStatusCallback != null)
			{
				OnNotifyUpdateGodStatusCallback(msg.god_index, msg.active);
			}
		}
		
		/// <summary>
		/// Handles the NotifyUpdateGodhoodXp message despite the method's name, and stores the
		/// count in base info before notifying.
		/// </summary>
		protected void ProcessNotifyUpdateGodhoodVp(ByteArray bin)
		{
			NotifyUpdateGodhoodXp msg = new NotifyUpdateGodhoodXp();
			msg.FromBin(bin);

			mGodhoodBaseInfo.godhood_xp = msg.xp_count;
			
			if (OnNotifyUpdateGodhoodXpCallback != null)
			{
				OnNotifyUpdateGodhoodXpCallback((ushort)(msg.xp_count));
			}
		}
		
		protected void ProcessNotifyUpdateGodhoodChip(ByteArray bin)
		{
			NotifyUpdateGodhoodChip msg = new NotifyUpdateGodhoodChip();
			msg.FromBin(bin);
				
			mGodhoodBaseInfo.godhood_chip_count = msg.chip_count;

			if (OnNotifyUpdateGodhoodChipCallback != null)
			{
				OnNotifyUpdateGodhoodChipCallback(msg.chip_count);
			}
		}
		
		protected void ProcessNotifyUnlockGodhoodBag(ByteArray bin)
		{
			NotifyUnlockGodhoodBag msg = new NotifyUnlockGodhoodBag();
			msg.FromBin(bin);

			// total_unlock_count is the new absolute total, not an increment. These counts bound
			// the empty-slot scans and GetUnLockCost. For an unknown group no count changes, but
			// the callback still fires.
			if ((byte)EGodhoodStorageType.EGODHOODSTORAGE_BAG == msg.group)
			{
				mGodhoodBaseInfo.godhood_slot_count = msg.total_unlock_count;
			}
			else if ((byte)EGodhoodStorageType.EGODHOODSTORAGE_PLAYER == msg.group)
			{
				mGodhoodBaseInfo.godhood_char_equip_slot_count= msg.total_unlock_count;
			}
			else if ((byte)EGodhoodStorageType.EGODHOODSTORAGE_PET == msg.group)
			{
				mGodhoodBaseInfo.godhood_pet_equip_slot_count = msg.total_unlock_count;
			}

			if (OnNotifyUnlockGodhoodBagCallback != null)
			{
				OnNotifyUnlockGodhoodBagCallback(msg.group, msg.total_unlock_count);
			}
		}
		
		protected void ProcessNotifyUpdateGodhoodTotalExp(ByteArray bin)
		{
			NotifyUpdateGodhoodTotalExp msg = new NotifyUpdateGodhoodTotalExp();
			msg.FromBin(bin);

			mGodhoodBaseInfo.godhood_total_exp = msg.godhood_total_exp;

			if (OnNotifyUpdateGodhoodTotalExpCallback != null)
			{
				OnNotifyUpdateGodhoodTotalExpCallback(msg.godhood_total_exp);
			}
		}
		
		protected void ProcessNotifyCharGodhoodBaseInfo(ByteArray bin)
		{
			NotifyCharGodhoodBaseInfo msg = new NotifyCharGodhoodBaseInfo();
			msg.FromBin(bin);

			// Replaces the whole record, so a GodhoodBaseInfo reference obtained earlier now
			// points at the old object.
			mGodhoodBaseInfo = msg.info;

			if (OnNotifyCharGodhoodBaseInfoCallback != null)
			{
				OnNotifyCharGodhoodBaseInfoCallback();
			}
		}
		
		protected void ProcessNotifyGodStatusList(ByteArray bin)
		{
			NotifyGodStatusList msg = new NotifyGodStatusList();
			msg.FromBin(bin);

			// Replaces all 5 entries with the message's objects, unlike
			// ProcessNotifyUpdateGodStatus which edits in place; references to individual old
			// entries stop receiving updates.
			for (byte i = 0; i < 5; i++)
			{
				mGods[i] = msg.gods_info[i];
			}
			
			if (OnNotifyGodStatusListCallback != null)
			{
				OnNotifyGodStatusListCallback();
			}
		}
		
		protected void ProcessNotifyPrayZoneGodhoodList(ByteArray bin)
		{
			NotifyPrayZoneGodhoodList msg = new NotifyPrayZoneGodhoodList();
			msg.FromBin(bin);

			GodhoodTypeInfo info;
			byte ui_index;
			// Rewrites only the first godhood_count entries and then sets the count. For example,
			// going from 5 to 3 leaves entries 3 and 4 holding old data, now outside the count.
			for (ui_index = 0; ui_index < msg.godhood_count; ui_index++)
			{
				info = GetInstance().GetGodhoodTypeInfo(msg.pray_zone_godhoods[ui_index]);
				mGodhoodInPrayZone[ui_index] = info;
			}
			mGodhoodCountInPrayZone = msg.godhood_count;
			
			if (OnNotifyPrayZoneGodhoodListCallback != null)
			{
				OnNotifyPrayZoneGodhoodListCallback();
			}
		}
		
		protected void ProcessRepQueryGodhoodInfo(ByteArray bin)
		{
			RepQueryGodhoodInfo msg = new RepQueryGodhoodInfo();
			msg.FromBin(bin);

			// Writes each returned item at its own slot index. Slots the reply doesn't list keep
			// their previous contents and are not cleared. For an unknown group nothing is
			// written, but the callback still fires.
			GodhoodObjectInfo[] groupInfo = GetGroup((EGodhoodStorageType)msg.godhood_group);
			if (groupInfo != null)
			{
				for (ushort i = 0; i < msg.amount; i++)
				{
					groupInfo[msg.elems[i].godhood_index] = msg.elems[i].godhood_data;
				}
			}

			if (OnRepQueryGodhoodInfoCallback != null)
			{
				OnRepQueryGodhoodInfoCallback(msg.godhood_group);
			}
		}



	}

}

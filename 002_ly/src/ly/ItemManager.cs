/*
 * Keeps the client's copy of item storage up to date from server packets. Storage here means the
 * bag, character equipment, pet equipment and the equipment of another player being viewed, each
 * held as a fixed-size slot array. RegisterAllMessage subscribes the static HandleServerData,
 * which parses each packet and hands it to a Process method on the singleton. That method rewrites
 * slots, keeps the unit-id index mItems in step, raises the best-item dirty flags and then fires
 * the public callbacks. Request helpers build protocol messages and send them through NetClient.
 * Icon textures load once per name and are applied to every widget waiting on them, and
 * best-in-bag equipment is recomputed lazily from the dirty flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using zenvodor.app.item;
using zenvodor.app.unit;
using zenvodor.protocol;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using ly;
using ly.ui;
using Net;
using Quabeto;

namespace ly
{
    /// <summary>
    /// Lazy singleton reached through GetInstance. Clear drops the instance, so the next
    /// GetInstance builds a new one with empty slots, while static fields such as ShowActorPanel
    /// keep their values.
    /// </summary>
    public class ItemManager
    {
        public class PlayerParam
        {
            public uint id;
            public byte flag;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PlayerParam()
            {
                
            }
        }

        public const uint PageCount = 6;
        public const uint ItemCountPerPage = 16;
        /// <summary>
        /// Bag slot count: 6 pages of 16 cells gives 96, so bag slot n sits on page n / 16.
        /// </summary>
        public const uint BAG_VOLUME = PageCount * ItemCountPerPage;
        /// <summary>
        /// Sizes the player, pet and viewed-player equipment arrays. FindTheBestItemsInBag walks
        /// equipment slots up to PLAYER_CARRY_VOLUME for pets as well, which works because both
        /// sizes are 6.
        /// </summary>
        public const uint PLAYER_CARRY_VOLUME = 6;
        public const uint PET_CARRY_VOLUME = 6;
        // Pages of a paged item list (the gem list of UIDiamondWindow) and the cells of each page.
        public const int MAX_ITEM_GROUP_COUNT = (int)PageCount;
        public const int MAX_ITEM_PER_GROUP = 20;
        // The index GetPropIndex gives when the item is not in the group.
        public const ushort PROPIDX_INVALID = ushort.MaxValue;

        /// <summary>
        /// Sprite names for a cell background; SetItemAt puts ItemUnLockName on every occupied
        /// cell.
        /// </summary>
        public static string ItemLockName = "lock";
        public static string ItemUnLockName = "item_back";
        /// <summary>
        /// Prefix joined to an item's icon field by the GetItemIcon overloads before the icon is
        /// requested.
        /// </summary>
        public static string ItemIconPathRoot = "/UI/Textures/WeaponIcon/";
        /// <summary>
        /// Read by ProcessRepOtherPlayerInfo to decide whether the received player opens a panel.
        /// It is set on every SendReqOtherPlayerInfo call, so it reflects the latest request.
        /// </summary>
        public static bool ShowActorPanel = true;

        /// <summary>
        /// Sole instance, created on the first GetInstance and reset to null by Clear.
        /// </summary>
        private static ItemManager instance = null;

        /// <summary>
        /// Each callback is a single public delegate field. The Process methods call them only
        /// after updating the slot arrays and counts, so handlers read the new state.
        /// </summary>
        public deleOnPagePropChange OnPageProChangeCallback;
        public deleOnNotifyBagUnLock OnNotifyBagUnLockCallback;
        public deleOnRepItemMove OnRepItemMoveCallback;
        public deleOnRepItemExchangePos OnRepItemExchangePosCallback;
        public deleOnRepItemDelete OnRepItemDeleteCallback;
        public deleOnPropChange OnPropChange;
        public deleOnRepOtherPlayerInfo OnRepOtherPlayerInfoCallback;
        public deleOnCompoundResult OnCompoundResultCallback;
        /// <summary>
        /// Strengthen results reuse the compound delegate type and receive the result byte of
        /// NotifyStrengthenResult.
        /// </summary>
        public deleOnCompoundResult OnStrengthenResultCallback;
        public deleOnGetNewItem OnGetNewItemCallback;

        public delegate void deleOnPagePropChange(ItemStorageType group, ushort page);
        public delegate void deleOnNotifyBagUnLock(ItemStorageType group, ushort fromIndex, ushort toIndex);
        public delegate void deleOnRepItemMove(ItemStorageType src_group, ushort src_index, ItemStorageType dst_group, ushort dst_index);
        public delegate void deleOnRepItemExchangePos(ItemStorageType src_group, ushort src_index, ItemStorageType dst_group, ushort dst_index);
        public delegate void deleOnRepItemDelete(ItemStorageType group, ushort index);
        public delegate void deleOnPropChange();
        public delegate void deleOnRepOtherPlayerInfo(uint id);
        public delegate void deleOnCompoundResult(byte result);
        public delegate void deleOnGetNewItem();

        /// <summary>
        /// Slot arrays indexed by slot position, where null means an empty slot. The same array
        /// objects are stored in mGroups, so writes through either one reach the other.
        /// </summary>
        private ItemObjectInfo[] mBag = new ItemObjectInfo[BAG_VOLUME];
        private ItemObjectInfo[] mPlayerCarry = new ItemObjectInfo[PLAYER_CARRY_VOLUME];
        private ItemObjectInfo[] mPetCarry = new ItemObjectInfo[PET_CARRY_VOLUME];
        /// <summary>
        /// Filled only from RepOtherPlayerInfo and emptied by ClearFriendData; these items are
        /// never entered into mItems.
        /// </summary>
        private ItemObjectInfo[] mFriendCarry = new ItemObjectInfo[PLAYER_CARRY_VOLUME];
        /// <summary>
        /// Unlocked slot counts come from server notices. SendOrderBag and FindTheBestItemsInBag
        /// stop their bag scans at BagUnLockCount, and SendOrderBag sizes its scratch arrays by it,
        /// so the count must not exceed BAG_VOLUME.
        /// </summary>
        public ushort BagUnLockCount = 0;
        public ushort PlayerCarryUnLockCount = 0;
        public ushort PetCarryUnLockCount = 0;
        /// <summary>
        /// Maps each storage type to its slot array. The constructor adds four entries, and any
        /// other group value arriving in a packet fails the TryGetValue checks in the Process
        /// methods.
        /// </summary>
        private Dictionary<ItemStorageType, ItemObjectInfo[]> mGroups = new Dictionary<ItemStorageType, ItemObjectInfo[]>();
        /// <summary>
        /// Index from unit id to item. ProcessRepItemQueryItemInfoByPos writes it and
        /// ProcessRepItemDelete removes from it. Moves and exchanges keep the same object, so
        /// entries stay valid; GetItemCount and IsItemBetter read it.
        /// </summary>
        private Dictionary<UnitID, ItemObjectInfo> mItems = new Dictionary<UnitID, ItemObjectInfo>();
        /// <summary>
        /// Loaded icon textures keyed by the lowercased short name from GetIconName; entries stay
        /// until ClearIcons.
        /// </summary>
        private Dictionary<string, Texture> mIcons = new Dictionary<string, Texture>();
        /// <summary>
        /// New items keyed by destination slot index; a later item at the same slot replaces the
        /// earlier entry. Only ClearNewItems empties it.
        /// </summary>
        private Dictionary<ushort, ItemObjectInfo> mNewItems = new Dictionary<ushort, ItemObjectInfo>();
        /// <summary>
        /// The data tables are looked up once, when the instance is built. If a lookup fails the
        /// field stays null and the wrapper methods return null, 0 or an empty string.
        /// </summary>
        private DBItem mDBItem = DBManager.GetInstance().GetDB(typeof(DBItem).Name) as DBItem;
        private DBItemStrengthen mDBItemStrengthen = DBManager.GetInstance().GetDB(typeof(DBItemStrengthen).Name) as DBItemStrengthen;
        private DBItemCompound mDBItemCompound = DBManager.GetInstance().GetDB(typeof(DBItemCompound).Name) as DBItemCompound;
        private DBActor mDBActor = DBManager.GetInstance().GetDB(typeof(DBActor).Name) as DBActor;
        /// <summary>
        /// Dirty flags start true, so the first FindPlayerBestItems and FindPetBestItems calls
        /// compute. Item packets, character packets and pet info changes set them again.
        /// </summary>
        private bool mbPlayerItemChange = true;
        private bool mbPetItemChange = true;
        /// <summary>
        /// Stats of the player last received by ProcessRepOtherPlayerInfo; GetFriendInfo returns it
        /// only for a matching id.
        /// </summary>
        private ActorInfo mFriendInfo = new ActorInfo();  

        /// <summary>
        /// Per-slot costs summed by GetBagUnLockCost. Entry k is the cost of the slot at position
        /// 64 + k, because the sum starts at entry BagUnLockCount - 64.
        /// </summary>
        private int[] mUnLockBagCost = {
            4, 4, 4, 4, 4, 4, 4, 4,
            10, 10, 10, 10, 10, 10, 10, 10,
            20, 20, 20, 20, 20, 20, 20, 20,
            30, 30, 30, 30, 30, 30, 30, 30,
            50, 50, 50, 50, 50, 50, 50, 50,
            80, 80, 80, 80, 80, 80, 80, 80,
            100, 100, 100, 100, 100, 100, 100, 100,
            150, 150, 150, 150, 150, 150, 150, 150                  
            };
        private byte[] mPropMainTypeOrder = 
        { 
            (byte)eEquipSubType.EST_Weapon, 
            (byte)eEquipSubType.EST_Armor, 
            (byte)eEquipSubType.EST_Armet, 
            (byte)eEquipSubType.EST_Boot, 
            (byte)eEquipSubType.EST_Necklace, 
            (byte)eEquipSubType.EST_Ring_Right1, 
            (byte)eEquipSubType.EST_Ring_Right2 
        };

        /// <summary>
        /// Widgets of one item cell. The static Set methods check each field for null before use,
        /// so a cell can leave any of them unset.
        /// </summary>
        public class ItemElem
        {
            public Transform Root;
            public UIMyDragObject udo;
            public UISprite us;
            public UISpriteAnimation effect;
            public UITexture tex;
            public UILabel label;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ItemElem()
            {
                
            }
        }

        /// <summary>
        /// Labels for an item's text; SetItemLabelAt writes name and level and does not touch
        /// count.
        /// </summary>
        public class ItemLabel
        {
            public UILabel name;
            public UILabel level;
            public UILabel count;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ItemLabel()
            {
                
            }
        }

        /// <summary>
        /// True when the player's best-in-bag picks must be recomputed; FindPlayerBestItems clears
        /// it.
        /// </summary>
        public bool IsPlayerItemChange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mbPlayerItemChange; }
        }

        public bool IsPetItemChange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mbPetItemChange; }
        }

        /// <summary>
        /// Color tag prefixes indexed by item quality; SetItemLabelAt closes each with [-].
        /// Qualities past the end use entry 0.
        /// </summary>
        private string[] mNameColor = { "[ffffff]", "[ffffff]", "[00FF00]", "[00CCFF]", "[ff23fa]", "[FF6600]", "[FF0000]" };

        /// <summary>
        /// Default icon names looked up by GetDefaultIcon, which has no range check, so only
        /// indexes 0 to 5 are valid.
        /// </summary>
        private string[] mDefaultIcons = { "weapon", "armor", "armet", "boot", "necklace", "ring"};

        /// <summary>
        /// Indexed by a pay type byte; GetPayTypeSpriteName and GetPayTypeName return an empty
        /// string for types past the end.
        /// </summary>
        private static string[] mPayTypeSpriteName = { "", "金币", "金币-可赠送", "银币", "", "", "yongyudian" };

        public static string[] mPayTypeNames = { "", "金币", "绑定金币", "银两", "战功", "碎片", "战队荣誉点" };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPayTypeSpriteName(byte type)
        {
            if (type >= mPayTypeSpriteName.Length)
            {
                return "";
            }

            return mPayTypeSpriteName[type];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPayTypeName(byte type)
        {
            if (type >= mPayTypeNames.Length)
            {
                return "";
            }

            return mPayTypeNames[type];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ItemManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ItemManager();
            }

            return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ItemManager()
        {
            // Registers the slot arrays under their storage types, so packet handlers can address
            // them by the group byte in the packet.
            mGroups.Add(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, mPlayerCarry);
            mGroups.Add(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, mBag);
            mGroups.Add(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT, mPetCarry);
            mGroups.Add(ItemStorageType.ITEM_STORAGE_TYPE_FRIEND_ITEM, mFriendCarry);

            // Seeds sub types 0 to 6 with UInt16.MaxValue, meaning no candidate.
            // FindTheBestItemsInBag only tracks sub types that already have a key, so other sub
            // types are never reported.
            for (byte i = 0; i < 7; ++i)
            {
                mPlayerBestItems.Add(i, UInt16.MaxValue);
                mPetBestItems.Add(i, UInt16.MaxValue);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnClickEmptyItemWithPet()
        {
            OnClickEmptyItem(1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnClickEmptyItemWithActor()
        {
            OnClickEmptyItem(0);
        }

        /// <summary>
        /// The itemType argument is not read; both the pet and the actor entry points send the
        /// player to the same NPC position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickEmptyItem(int itemType)
        {
            NpcManager.GetInstance().GotoNpcPos(30007);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Only the static reference is dropped. HandleServerData routes through GetInstance
            // and so reaches the next instance, but the PetManager event registered in
            // RegisterAllMessage stays bound to this old instance's OnPetBaseInfoChange.
            instance = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearIcons()
        {
            mIcons.Clear();
        }

        /// <summary>
        /// Best bag slot per equipment sub type, with UInt16.MaxValue meaning none. The getters
        /// hand out these live dictionaries, whose values change on the next Find call.
        /// </summary>
        private Dictionary<byte, ushort> mPlayerBestItems = new Dictionary<byte, ushort>();
        private Dictionary<byte, ushort> mPetBestItems = new Dictionary<byte, ushort>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<byte, ushort> GetPlayerBestItems()
        {
            return mPlayerBestItems;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<byte, ushort> GetPetBestItems()
        {
            return mPetBestItems;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<ushort, ItemObjectInfo> GetNewItems()
        {
            return mNewItems;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasNewItem()
        {
            return mNewItems.Count > 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearNewItems()
        {
            mNewItems.Clear();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActorInfo GetFriendInfo(uint id)
        {
            // Returns the cached player only when the id matches; otherwise it returns a fresh
            // blank ActorInfo and never null.
            if (mFriendInfo.obj_id == id)
            {
                return mFriendInfo;
            }

            return new ActorInfo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ClearFriendData()
        {
            // Runs before each other-player request, so stale stats and equipment are not shown
            // while the reply is pending.
            mFriendInfo = new ActorInfo();

            for (byte i = 0; i < mFriendCarry.Length; ++i)
            {
                mFriendCarry[i] = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SetFriendInfo(CharShowInfoForClient info)
        {
            // Copies field by field into the current mFriendInfo object, so a reference already
            // obtained from GetFriendInfo sees the update.
            mFriendInfo.obj_id = info.obj_idx;
            mFriendInfo.name = info.name;
            mFriendInfo.type_id = info.type_idx;
            mFriendInfo.vocation_type = info.vocation_type;
            mFriendInfo.level = info.level;
            mFriendInfo.exp = info.exp;
            mFriendInfo.power_value = info.power_value;
            mFriendInfo.strength = info.strength;
            mFriendInfo.intelligence = info.intelligence;
            mFriendInfo.stunt = info.stunt;
            mFriendInfo.hp = info.hp;
            mFriendInfo.hp_max = info.hp_max;
            mFriendInfo.critical = info.critical;
            mFriendInfo.tenacity = info.tenacity;
            mFriendInfo.block = info.block;
            mFriendInfo.brokenarmour = info.brokenarmour;
            mFriendInfo.dodge = info.dodge;
            mFriendInfo.hit = info.hit;
            mFriendInfo.physics_attack = info.physics_attack;
            mFriendInfo.physics_defence = info.physics_defence;
            mFriendInfo.magic_attack = info.magic_attack;
            mFriendInfo.magic_defence = info.magic_defence;
            mFriendInfo.stunt_attack = info.stunt_attack;
            mFriendInfo.stunt_defence = info.stunt_defence;
        }

        /// <summary>
        /// Compares two items by unit id. An item missing from mItems or from the item table never
        /// wins, and a known item beats a missing one. Otherwise the higher item_level wins and
        /// strengthen_up_level breaks ties; equal on both gives false. Example: level 30 with
        /// strengthen 5 against level 30 with strengthen 3 gives true; level 30 against level 40
        /// gives false whatever the strengthen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsItemBetter(UnitID id1, UnitID id2)
        {
            ItemObjectInfo item1 = GetItemByUnitID(id1);
            ItemObjectInfo item2 = GetItemByUnitID(id2);
            if (item1 == null)
            {
                return false;
            }

            if (item2 == null)
            {
                return true;
            }

            ItemTypeInfo info1 = GetItemInfoByID(item1.type_idx);
            ItemTypeInfo info2 = GetItemInfoByID(item2.type_idx);
            if (info1 == null)
            {
                return false;
            }

            if (info2 == null)
            {
                return true;
            }

            if (info1.item_level == info2.item_level)
            {
                return item1.strengthen_up_level > item2.strengthen_up_level;
            }

            return info1.item_level > info2.item_level;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FindPlayerBestItems()
        {
            // Returns with the cached picks when the flag is clear; otherwise it clears the flag
            // and rescans.
            if (!mbPlayerItemChange)
            {
                return;
            }

            mbPlayerItemChange = false;
            FindTheBestItemsInBag(ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT, ref mPlayerBestItems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FindPetBestItems()
        {
            if (!mbPetItemChange)
            {
                return;
            }

            mbPetItemChange = false;
            FindTheBestItemsInBag(ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT, ref mPetBestItems);
        }

        /// <summary>
        /// Rebuilds bestItems in two passes. The first pass scans unlocked bag slots and skips
        /// items the character cannot use (level and vocation) or the pet cannot use (level). Of
        /// the rest, it keeps the best slot per sub type by IsItemBetter. The second pass compares
        /// each pick with the item equipped in the slot whose index equals the sub type key, and
        /// clears the pick unless it is strictly better. For a type other than character or pet
        /// equipment, the second pass is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void FindTheBestItemsInBag(ItemMainType type, ref Dictionary<byte, ushort> bestItems)
        {
            if (bestItems == null)
            {
                return;
            }

            ItemObjectInfo[] bags = GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM);
            ItemTypeInfo itemInfo = null;
            ItemObjectInfo item = null;
            // Resets every tracked sub type before the scan, so picks from a previous run do not
            // survive.
            for (byte i = 0; i < 7; ++i)
            {
                if (bestItems.ContainsKey(i))
                {
                    bestItems[i] = UInt16.MaxValue;
                }
            }

            // Only unlocked slots are scanned, so items sitting past BagUnLockCount are never
            // picked.
            for (ushort i = 0; i < BagUnLockCount; ++i)
            {
                item = bags[i];
                if (item != null)
                {
                    itemInfo = GetItemInfoByID(bags[i].type_idx);
                    if (itemInfo != null)
                    {
                        if (ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT == type)
                        {
                            // DBActor.LocalActorInfo supplies the player's level and vocation for
                            // these checks.
                            if (itemInfo.need_level > DBActor.LocalActorInfo.level)
                            {
                                continue;
                            }
                            if (itemInfo.need_vocation != DBActor.LocalActorInfo.vocation_type)
                            {
                                continue;
                            }
                        }
                        else if (ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT == type)
                        {
                            // With no pet info, no pet item qualifies.
                            PetInfoForClient pi = PetManager.GetInstance().PetInfo;
                            if (pi == null || itemInfo.need_level > pi.level)
                            {
                                continue;
                            }
                        }

                        if (itemInfo != null && (byte)type == itemInfo.main_type && bestItems.ContainsKey(itemInfo.sub_type))
                        {
                            // A stored index at or past BagUnLockCount, including UInt16.MaxValue,
                            // means no pick yet, so the current slot is taken.
                            if (bestItems[itemInfo.sub_type] >= BagUnLockCount)
                            {
                                bestItems[itemInfo.sub_type] = i;
                            }
                            else
                            {
                                // An earlier pick is replaced only when this item is strictly
                                // better, so ties keep the lower slot.
                                item = bags[bestItems[itemInfo.sub_type]];
                                if (item != null)
                                {
                                    if (IsItemBetter(bags[i].unit_idx, item.unit_idx))
                                    {
                                        bestItems[itemInfo.sub_type] = i;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Equipment group matching the main type; it stays null for any other type, which ends
            // the method here.
            ItemObjectInfo[] equips = null;
            if (ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT == type)
            {
                equips = GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
            }
            else if (ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT == type)
            {
                equips = GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
            }

            if (equips == null)
            {
                return;
            }

            // Walks keys 0 to 5 and reads equips at the same index. When the equipment slot or the
            // picked bag slot is empty the pick stays, so an empty equipment slot accepts any
            // usable item.
            for (byte i = 0; i < PLAYER_CARRY_VOLUME; ++i)
            {
                ushort index = bestItems[i];
                if (UInt16.MaxValue != index)
                {
                    ItemObjectInfo equip = equips[i];
                    ItemObjectInfo newEquip = GetItemAt(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, index);
                    if (equip != null && newEquip != null)
                    {
                        // Equal items count as not better, so the pick is cleared and nothing is
                        // suggested for that slot.
                        if (!IsItemBetter(newEquip.unit_idx, equip.unit_idx))
                        {
                            bestItems[i] = UInt16.MaxValue;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ushort GetBestItemIndexInBag(ItemMainType type, ItemSubType_Equipment sub)
        {
            // Returns the slot from the last computation without recomputing, so call
            // FindPlayerBestItems or FindPetBestItems first for fresh data. Unknown types or sub
            // types give UInt16.MaxValue.
            if (ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT == type)
            {
                if (mPlayerBestItems.ContainsKey((byte)sub))
                {
                    return mPlayerBestItems[(byte)sub];
                }

                return UInt16.MaxValue;
            }
            else if (ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT == type)
            {
                if (mPetBestItems.ContainsKey((byte)sub))
                {
                    return mPetBestItems[(byte)sub];
                }

                return UInt16.MaxValue;
            }

            return UInt16.MaxValue;
        }

        /// <summary>
        /// Builds and sends move requests that tidy the bag. It works on scratch copies, so the
        /// real slots change only when the server answers with move or exchange notices. Pass one
        /// merges partial stacks of the same type. Pass two gathers items by sort_index at the
        /// front of the bag. The collected moves are then sent in batches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendOrderBag()
        {
            ItemStorageType group = ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM;
            List<ReqItemMoveElem> elems = new List<ReqItemMoveElem>();
            List<ushort> emptytPos = new List<ushort>();
            // Scratch copies of the unlocked slots and their amounts. Both passes edit these to
            // track where items will be after each requested move.
            ItemObjectInfo[] bagTemp = new ItemObjectInfo[BagUnLockCount];
            ItemObjectInfo[] bagOld = GetGroup(group);
            int[] amountTemp = new int[BagUnLockCount];
            for (int i = 0; i < BagUnLockCount; ++i)
            {
                bagTemp[i] = bagOld[i];
                amountTemp[i] = bagOld[i] != null ? bagOld[i].amount : 0;
            }
            // Per type id, the slot currently collecting partial stacks of that type.
            Dictionary<uint, ushort> firstpos = new Dictionary<uint, ushort>();
            for (ushort i = 0; i < BagUnLockCount; ++i)
            {
                ItemObjectInfo item = bagTemp[i];
                if (item != null)
                {
                    ItemTypeInfo info = GetItemInfoByID(item.type_idx);
                    // Only stackable items with fewer than 99 units take part; 99 is the stack cap
                    // this merge logic uses.
                    if (info != null && info.max_stack_amount > 1 && item.amount < 99)
                    {
                        if (!firstpos.ContainsKey(info.type_idx))
                        {
                            firstpos.Add(info.type_idx, i);
                        }
                        else
                        {
                            ItemObjectInfo dstItem = bagTemp[firstpos[info.type_idx]];
                            ItemObjectInfo srcItem = bagTemp[i];
                            ReqItemMoveElem move = new ReqItemMoveElem();
                            move.src_index = i;
                            move.dst_index = firstpos[info.type_idx];
                            elems.Add(move);
                            // Example: slot 0 holds 60 and slot 3 holds 30 of one type, a total of
                            // 90, under 99. Slot 3 empties and slot 0's scratch amount becomes 90.
                            // A third stack of 20 at slot 5 gives 110, so 9 fills slot 0 to 99.
                            // Slot 5 keeps 11 and becomes the new collecting slot.
                            int dstTempC = amountTemp[move.dst_index] + amountTemp[i];
                            int srcTempC = 99 - amountTemp[move.dst_index];
                            if (dstTempC < 99)
                            {
                                bagTemp[i] = null;
                                amountTemp[move.dst_index] = dstTempC;
                            }
                            else if (99 == dstTempC)
                            {
                                // Exactly full: the source empties and the type loses its
                                // collecting slot, so the next stack of this type starts a new
                                // one.
                                bagTemp[i] = null;
                                firstpos.Remove(info.type_idx);
                            }
                            else
                            {
                                // Only the source slot's scratch amount is reduced here. The
                                // destination's scratch amount is not raised, because dst is no
                                // longer a target after this point.
                                amountTemp[i] -= srcTempC;
                                firstpos[info.type_idx] = i;
                            }
                        }
                    }
                }
            }

            // Sort pass, run for each sort_index from 1 upward. Earlier positions that are empty
            // or hold another sort index are queued. Each later item with the current sort index
            // is swapped into the oldest queued position. currentLookPos moves past filled
            // positions, so the next sort index starts after them.
            ushort currentLookPos = 0;
            for (short type = 1; type < BAG_VOLUME; ++type)
            {
                for (ushort i = currentLookPos; i < BagUnLockCount; ++i)
                {
                    ItemObjectInfo item = bagTemp[i];
                    if (item != null)
                    {
                        ItemTypeInfo info = GetItemInfoByID(item.type_idx);
                        // Items with no table entry are neither moved nor queued as a target, so
                        // they keep their place.
                        if (info != null)
                        {
                            if (type == info.sort_index)
                            {
                                // Example: slot 0 empty, slot 1 has sort 2, slot 2 has sort 1. For
                                // sort 1, positions 0 and 1 are queued and slot 2 moves to 0.
                                // Position 2 then joins the queue and the next sort index starts
                                // scanning at 1.
                                if (emptytPos.Count >= 1)
                                {
                                    ReqItemMoveElem move = new ReqItemMoveElem();
                                    move.dst_index = emptytPos[0];
                                    move.src_index = i;
                                    elems.Add(move);
                                    // The scratch swap mirrors the request, so later scans see the
                                    // item in its new position and the displaced content in the
                                    // old one.
                                    var itemTemp = bagTemp[move.dst_index];
                                    bagTemp[move.dst_index] = bagTemp[move.src_index];
                                    bagTemp[move.src_index] = itemTemp;
                                    currentLookPos = (ushort)(emptytPos[0] + 1);
                                    emptytPos.RemoveAt(0);
                                    emptytPos.Add(i);
                                }
                                else
                                {
                                    currentLookPos = (ushort)(i + 1);
                                }
                            }
                            else
                            {
                                // An item of another sort index counts as a free target; the swap
                                // sends it to the matching item's old slot.
                                emptytPos.Add(i);
                            }
                        }
                    }
                    else
                    {
                        emptytPos.Add(i);
                    }
                }
                // The queue only holds positions found while scanning for the current sort index.
                emptytPos.Clear();
            }
            // Sends the moves in packets of at most BAG_VOLUME entries, so 100 moves go out as one
            // packet of 96 and one of 4. No packet is sent when there is nothing to move.
            for (int index = 0; index < elems.Count;)
            {
                ushort realCount = 0;
                ReqItemMove move = new ReqItemMove();
                for (int j = index; j < elems.Count && realCount < BAG_VOLUME; ++j)
                {
                    // index advances together with j, so elems[index] is the same entry as
                    // elems[j].
                    move.elems[realCount] = elems[index];
                    ++realCount;
                    ++index;
                }

                move.amount = realCount;
                NetClient.GetInstance().SendData(move.ToBin());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDefaultIcon(int i)
        {
            return mDefaultIcons[i];
        }

        /// <summary>
        /// Widgets waiting for a texture, grouped by icon key, and the reverse map from widget to
        /// the key it waits for. An object waits for at most one key, because a new request removes
        /// it from its previous list.
        /// </summary>
        private Dictionary<string, List<UnityEngine.Object>> mWaitingIcons = new Dictionary<string, List<UnityEngine.Object>>();
        private Dictionary<UnityEngine.Object, string> mWaitingSetIconObjct = new Dictionary<UnityEngine.Object, string>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearWaitingIcons()
        {
            mWaitingIcons.Clear();
            mWaitingSetIconObjct.Clear();
        }

        /// <summary>
        /// Keeps the part after the last slash of the path that AssetManager.GetPathWithNoExtend
        /// returns. If that call returns A/B/icon, the result is icon; a path with no slash is kept
        /// whole.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetIconName(string name)
        {
            string str = AssetManager.GetPathWithNoExtend(name);
            int index = str.LastIndexOf("/");
            if (index < 0)
            {
                index = 0;
            }
            else
            {
                ++index;
            }

            str = str.Substring(index, str.Length - index);

            return str;
        }

        /// <summary>
        /// Load callback passed to AssetManager.LoadUIAsset. It takes the texture from the bundle
        /// when one is given, otherwise from resObj. It caches the texture under the same
        /// lowercased key _getIcon uses and applies it to every widget waiting on that key. If no
        /// texture comes back, the waiters stay registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void LoadIcon(string name, AssetBundle bundle, UnityEngine.Object resObj, System.Object userData)
        {
            string kName = GetIconName(name);
            UnityEngine.Texture tx = null;
            if (bundle != null)
            {
                tx = bundle.Load(name) as UnityEngine.Texture;
            }
            else
            {
                tx = resObj as UnityEngine.Texture;
            }

            if (null != tx)
            {
                int lastIndex = kName.LastIndexOf("/");
                if (lastIndex >= 0)
                {
                    kName = kName.Substring(lastIndex + 1);
                }
                kName = kName.ToLower();
                // A texture already cached keeps the first copy; TnAssetLoader is asked to release
                // the bundle only when the texture is newly added.
                if (!mIcons.ContainsKey(kName))
                {
                    mIcons.Add(kName, tx);
                    TnAssetLoader.SRemoveBundleAndDepend(name);
                }
                List<UnityEngine.Object> waitingArray = GetWaitingIcons(kName);
                if (waitingArray != null)
                {
                    // Each waiter is removed from the reverse map before the null check, so
                    // destroyed Unity objects, which compare equal to null, are still dropped.
                    // Dispatch compares exact types, so only objects whose type is exactly
                    // UITexture, MeshRenderer or Sprite3D receive the texture.
                    foreach (UnityEngine.Object obj in waitingArray)
                    {
                        mWaitingSetIconObjct.Remove(obj);
                        if (null == obj)
                        {
                            continue;
                        }

                        if (typeof(UITexture) == obj.GetType())
                        {
                            UITexture uit = obj as UITexture;
                            if (null != uit)
                            {
                                uit.mainTexture = tx;
                            }
                        }
                        else if (typeof(UnityEngine.MeshRenderer) == obj.GetType())
                        {
                            UnityEngine.MeshRenderer mr = obj as UnityEngine.MeshRenderer;
                            if (null != mr)
                            {
                                // The renderer is switched on when its texture arrives.
                                mr.gameObject.SetActive(true);
                                mr.material.mainTexture = tx;
                            }
                        }
                        else if (typeof(Sprite3D) == obj.GetType())
                        {
                            Sprite3D s3d = obj as Sprite3D;
                            if (null != s3d)
                            {
                                s3d.SetTexute(tx);
                            }
                        }
                    }
                    // The key's list is dropped after delivery, so a later request for this key
                    // hits the cache instead.
                    mWaitingIcons.Remove(kName);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<UnityEngine.Object> GetWaitingIcons(string strIconName)
        {
            List<UnityEngine.Object> waitingIconObjects;
            if (mWaitingIcons.TryGetValue(strIconName, out waitingIconObjects))
            {
                return waitingIconObjects;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetWatingObjectIcon(UnityEngine.Object kObj)
        {
            string kName = null;
            if (mWaitingSetIconObjct.TryGetValue(kObj, out kName))
            {
                return kName;
            }
            return null;
        }

        /// <summary>
        /// Entry points that take a full asset path; an empty name is ignored. The full path is
        /// kept for loading, while the short name becomes the cache key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetIcon(UITexture tex, string name)
        {
            if (string.Empty.Equals(name))
            {
                return;
            }

            string oriName = name;
            name = GetIconName(name);
            _getIcon(tex, oriName, name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetIcon(MeshRenderer tex, string name)
        {
            if (string.Empty.Equals(name))
            {
                return;
            }

            string oriName = name;
            name = GetIconName(name);
            _getIcon(tex, oriName, name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetIcon(Sprite3D tex, string name)
        {
            if (string.Empty.Equals(name))
            {
                return;
            }

            string oriName = name;
            name = GetIconName(name);
            _getIcon(tex, oriName, name);
        } 

        [MethodImpl(MethodImplOptions.NoInlining)]
        private UnityEngine.Texture GetIconTexture(string strName)
        {
            UnityEngine.Texture retTex;
            if (mIcons.TryGetValue(strName, out retTex))
            {
                return retTex;
            }
            return null;
        }

        /// <summary>
        /// Applies the cached texture at once when present. Otherwise it queues obj under the key
        /// and starts a load only for the first waiter of that key, so one load serves every widget
        /// that asks for the same icon meanwhile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void _getIcon(UnityEngine.Object obj, string path, string name)
        {
            name = name.ToLower();
            UnityEngine.Texture tex = GetIconTexture(name);
            if (tex == null)
            {
                //图片还没有加载
                string kWatiting = GetWatingObjectIcon(obj);
                // Takes obj off any earlier waiting list, so an older load that finishes later
                // does not overwrite this newer request.
                if (kWatiting != null)
                {
                    mWaitingIcons[kWatiting].Remove(obj);
                }
                // Indexer assignment replaces any previous key for obj.
                mWaitingSetIconObjct[obj] = name;
                List<UnityEngine.Object> waitingIcon = GetWaitingIcons(name);
                if (waitingIcon == null)
                {
                    waitingIcon = new List<UnityEngine.Object>();
                    mWaitingIcons.Add(name, waitingIcon);
                    waitingIcon.Add(obj);
                    // With no asset manager, the key stays registered with no load started, and
                    // later requests for that key only join the list.
                    AssetManager _am = Game.GetInstance().MainInterface.GetAssetManager();
                    if (null != _am)
                    {
                        // In package mode the path is lowercased and given the bundle extension;
                        // otherwise the raw path is passed.
                        if (Game.GetInstance().IsUsePackage())
                        {
                            _am.LoadUIAsset(path.ToLower() + TnPathTools.SBundleExt, LoadIcon, null);
                        }
                        else
                        {
                            _am.LoadUIAsset(path, LoadIcon, null);
                        }
                    }
                }
                else
                {
                    waitingIcon.Add(obj);
                }
            }
            else
            {
                // A cache hit also cancels any pending wait for this obj, so a slower load for
                // another icon does not replace it later.
                string kOld = GetWatingObjectIcon(obj);
                if (kOld != null)
                {
                    mWaitingIcons[kOld].Remove(obj);
                    mWaitingSetIconObjct.Remove(obj);
                }
                if (typeof(UITexture) == obj.GetType())
                {
                    UITexture uit = obj as UITexture;
                    if (null != uit)
                    {
                        uit.mainTexture = tex;
                    }
                }
                else if (typeof(UnityEngine.MeshRenderer) == obj.GetType())
                {
                    UnityEngine.MeshRenderer mr = obj as UnityEngine.MeshRenderer;
                    if (null != mr)
                    {
                        mr.gameObject.SetActive(true);
                        mr.material.mainTexture = tex;
                    }
                }
                else if (typeof(Sprite3D) == obj.GetType())
                {
                    Sprite3D s3d = obj as Sprite3D;
                    if (null != s3d)
                    {
                        s3d.SetTexute(tex);
                    }
                }
            }
        }

        /// <summary>
        /// The item icon helpers take a bare icon name, prefix ItemIconPathRoot, and ignore an
        /// empty name or a null target.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetItemIcon(MeshRenderer m, string name)
        {
            if ("" == name)
            {
                return;
            }

            if (null == m)
            {
                return;
            }
            name = ItemIconPathRoot + name;
            GetIcon(m, name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetItemIcon(UITexture tex, string name)
        {
            if ("" == name)
            {
                return;
            }

            if (null == tex)
            {
                return;
            }
            name = ItemIconPathRoot + name;
            GetIcon(tex, name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetItemIcon(Sprite3D tex, string name)
        {
            if ("" == name)
            {
                return;
            }

            if (null == tex)
            {
                return;
            }
            name = ItemIconPathRoot + name;
            GetIcon(tex, name);
        }

        /// <summary>
        /// Counts non-null slots over the whole array, locked slots included; an unknown group
        /// gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetItemCountInGroup(ItemStorageType group)
        {
            int count = 0;
            ItemObjectInfo[] _g = GetGroup(group);
            if (_g == null)
            {
                return count;
            }

            foreach (var it in _g)
            {
                if (it != null)
                {
                    ++count;
                }
            }

            return count;
        }

        /// <summary>
        /// Unlocked slots minus occupied ones: 40 unlocked slots with 35 items gives 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetEmptyCountInBag()
        {
            return BagUnLockCount - GetItemCountInGroup(ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetItemLabeAt(ItemLabel elem, uint id)
        {
        }
        
        /// <summary>
        /// Writes the quality-colored item name and the strengthen nickname into the labels; a null
        /// item blanks both. When the type has no table entry, the name keeps its old text while
        /// the level is still written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetItemLabelAt(ItemLabel elem, ItemObjectInfo item)
        {
            if (elem == null)
            {
                return;
            }

            if (item != null)
            {
                ItemTypeInfo info = GetInstance().GetItemInfoByID(item.type_idx);
                if (info != null)
                {
                    elem.name.text = string.Format("{0}{1}[-]", GetInstance().GetItemNameColorByQuality(info.quality), info.name);
                }
                elem.level.text = GetInstance().GetStrengthenNickNameByLevel(item.strengthen_up_level);
            }
            else
            {
                elem.name.text = "";
                elem.level.text = "";
            }
        }

        /// <summary>
        /// Shows the icon of an item type id and blanks the amount label. An unknown id hides the
        /// texture and clears it when tex is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetItemIconAt(ItemElem elem, uint id)
        {
            if (elem == null)
            {
                return;
            }

            if (null != elem.label)
            {
                elem.label.text = "";
            }

            ItemTypeInfo info = GetInstance().GetItemInfoByID(id);
            if (info != null && null != elem.tex)
            {
                elem.tex.gameObject.SetActive(true);
                GetInstance().GetItemIcon(elem.tex, info.icon);
            }
            else if (null != elem.tex)
            {
                elem.tex.gameObject.SetActive(false);
                elem.tex.mainTexture = null;
            }
        }

        /// <summary>
        /// Like the id overload, but takes a held item. For a known item whose type is missing from
        /// the table, the texture is left as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetItemIconAt(ItemElem elem, ItemObjectInfo item)
        {
            if (elem == null)
            {
                return;
            }

            if (null != elem.label)
            {
                elem.label.text = "";
            }

            if (item != null)
            {
                ItemTypeInfo info = GetInstance().GetItemInfoByID(item.type_idx);
                if (info != null && null != elem.tex)
                {
                    elem.tex.gameObject.SetActive(true);
                    GetInstance().GetItemIcon(elem.tex, info.icon);
                }
            }
            else
            {
                if (null != elem.tex)
                {
                    elem.tex.gameObject.SetActive(false);
                    elem.tex.mainTexture = null;
                }
            }
        }

        /// <summary>
        /// Fills an occupied cell: background sprite, icon, an amount shown only above 1, and the
        /// item type id on the drag object. An empty cell hides the icon, blanks the label and
        /// zeroes the drag id, but keeps its background sprite.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetItemAt(ItemElem elem, ItemObjectInfo item)
        {
            if (elem == null)
            {
                return;
            }

            if (item != null)
            {
                if (null != elem.us)
                {
                    elem.us.spriteName = ItemUnLockName;
                }
                ItemTypeInfo info = GetInstance().GetItemInfoByID(item.type_idx);
                if (info != null && null != elem.tex)
                {
                    elem.tex.gameObject.SetActive(true);
                    GetInstance().GetItemIcon(elem.tex, info.icon);
                }

                if (null != elem.label)
                {
                    if (item.amount > 1)
                    {
                        elem.label.text = item.amount.ToString();
                    }
                    else
                    {
                        elem.label.text = "";
                    }
                }

                if (null != elem.udo)
                {
                    elem.udo.Param.id = item.type_idx;
                }
            }
            else
            {
                if (null != elem.tex)
                {
                    elem.tex.gameObject.SetActive(false);
                }

                if (null != elem.label)
                {
                    elem.label.text = "";
                }

                if (null != elem.udo)
                {
                    elem.udo.Param.id = 0;
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown group or an index past the array; slots beyond the unlocked
        /// count are still returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemObjectInfo GetItemAt(ItemStorageType group, ushort index)
        {
            ItemObjectInfo[] _g = GetGroup(group);
            if (_g == null)
            {
                return null;
            }

            if (index >= mGroups[group].Length)
            {
                return null;
            }

            return _g[index];
        }

        /// <summary>
        /// Finds the first item with a type id, searching player equipment, then pet equipment,
        /// then the bag; the viewed player's items are not searched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemObjectInfo GetItem(uint id)
        {
            foreach (ItemObjectInfo it in mPlayerCarry)
            {
                if (it != null && it.type_idx == id)
                {
                    return it;
                }
            }
            foreach (ItemObjectInfo it in mPetCarry)
            {
                if (it != null && it.type_idx == id)
                {
                    return it;
                }
            }

            foreach (ItemObjectInfo it in mBag)
            {
                if (it != null && it.type_idx == id)
                {
                    return it;
                }
            }
            return null;
        }

        /// <summary>
        /// Sums the amounts of every item of the type recorded in mItems, whichever group it sits
        /// in; stacks of 20 and 5 give 25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetItemCount(uint id)
        {
            int count = 0;
            foreach (ItemObjectInfo it in mItems.Values)
            {
                if (it != null && it.type_idx == id)
                {
                    count += it.amount;
                }
            }
            return count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemObjectInfo GetItemByUnitID(UnitID id)
        {
            if (mItems.ContainsKey(id))
            {
                return mItems[id];
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemObjectInfo[] GetGroup(ItemStorageType group)
        {
            ItemObjectInfo[] handle = null;
            // An unknown group yields null rather than throwing, and callers check for it.
            if (!mGroups.TryGetValue(group, out handle))
            {
                handle = null;
            }

            return handle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemTypeInfo GetItemInfoByID(uint id)
        {
            if (mDBItem != null)
            {
                return mDBItem.GetItemInfoByID(id);
            }

            return null;
        }

        /// <summary>
        /// Valid levels are 1 to 50. The row id is vocation * 1000 + level, so vocation 2 at level
        /// 15 reads row 2015.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemStrengthenInfo GetItemStrenthenInfo(int vocation, byte level)
        {
            if (level > 50 || level <= 0)
            {
                return null;
            }

            uint id = (uint)(vocation * 1000 + level);
            if (mDBItemStrengthen != null)
            {
                return mDBItemStrengthen.GetStrengthenInfoByID(id);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStrengthenNickNameByLevel(byte level)
        {
            if (mDBItemStrengthen != null)
            {
                return mDBItemStrengthen.GetNickName(level);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColorByStrengthenLevel(byte level)
        {
            if (mDBItemStrengthen != null)
            {
                return mDBItemStrengthen.GetColorByStrenthenLevel(level);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStrengthenBonusNameBySubType(byte subType)
        {
            if (mDBItemStrengthen != null)
            {
                return mDBItemStrengthen.GetStrengthenBonusName(subType);
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemCompoundInfo GetCompoundInfoBySrcID(uint id, uint vocation)
        {
            if (mDBItemCompound != null)
            {
                return mDBItemCompound.GetItemCompoundInfoBySrcID(id, vocation);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemCompoundInfo GetCompoundInfoBySrcID(uint id)
        {
            if (mDBItemCompound != null)
            {
                return mDBItemCompound.GetItemCompoundInfoBySrcID(id);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemCompoundInfo GetCompoundInfoByDstID(uint id)
        {
            if (mDBItemCompound != null)
            {
                return mDBItemCompound.GetItemCompoundInfoByDstID(id);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ItemCompoundInfo GetCompoundInfoBySrcWeaponID(uint id)
        {
            if (mDBItemCompound != null)
            {
                return mDBItemCompound.GetItemCompoundInfoByScrWeaponID(id);
            }

            return null;
        }

        /// <summary>
        /// Finds the recipe whose source weapon is id, takes the item of its first element and
        /// counts how many of that item are held. No recipe or no table entry gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCompoundReelNum(uint id)
        {
            ItemCompoundInfo info = GetInstance().GetCompoundInfoBySrcWeaponID(id);
            if (info == null)
            {
                return 0;
            }

            ItemTypeInfo itemInfo = GetInstance().GetItemInfoByID(info.elems[0].item_id);
            if (itemInfo == null)
            {
                return 0;
            }

            return GetInstance().GetItemCount(itemInfo.type_idx);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAuraName(byte aura)
        {
            return DBActor.GetAuraName(aura);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUnitModTypeName(byte mod)
        {
            return DBActor.GetUnitModTypeName(mod);
        }

        /// <summary>
        /// Aura types 1 and 3 are shown with a percent sign; other types get no suffix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAuraTypeName(byte type)
        {
            if (1 == type || 3 == type)
            {
                return "%";
            }

            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetVocationName(byte vocation)
        {
            return DBActor.GetVocationName(vocation);
        }

        /// <summary>
        /// Out-of-range qualities fall back to entry 0; GetItemNameColorByID does the same for
        /// unknown ids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetItemNameColorByQuality(byte quality)
        {
            if (quality >= mNameColor.Length)
            {
                return mNameColor[0];
            }

            return mNameColor[quality];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetItemNameColorByID(uint id)
        {
            ItemTypeInfo info = GetItemInfoByID(id);
            if (info == null)
            {
                return mNameColor[0];
            }

            if (info.quality >= mNameColor.Length)
            {
                return mNameColor[0];
            }

            return mNameColor[info.quality];
        }

        /// <summary>
        /// Total cost to unlock every slot from the first locked one through slot index, summing
        /// mUnLockBagCost from entry BagUnLockCount - 64. Example: with 64 unlocked, index 65
        /// covers 2 slots (entries 0 and 1) for a cost of 8, and index 71 covers 8 slots for 32. An
        /// index below BagUnLockCount - 1, or an unlocked count below 64, logs an error and returns
        /// 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetBagUnLockCost(int index)
        {
            if (index >= BAG_VOLUME ) return 0;
            int currentSlot = index - BagUnLockCount + 1;
            int minSlot = (int)BagUnLockCount - 64;
            int maxSlot = minSlot + currentSlot; int unLockCost = 0;
            if (currentSlot < 0 || minSlot < 0)
            {
                Debug.LogError(string.Format("GetBagUnLockCost Error BagUnLockCount:{0}", BagUnLockCount));
                return 0;
            }
            for (int i = minSlot; i < maxSlot && i < mUnLockBagCost.Length; i++)
            {
                unLockCost += mUnLockBagCost[i];
            }
            return unLockCost;
        }

        /// <summary>
        /// Scans the whole group array for the unit id and returns its slot, or PROPIDX_INVALID
        /// when it is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ushort GetPropIndex(ItemStorageType group, UnitID id)
        {

            ItemObjectInfo[] iArray = GetGroup(group);
            ushort index = 0;
            foreach (ItemObjectInfo it in iArray)
            {
                if (it != null && id.Equals(it.unit_idx))
                {
                    return index;
                }
                ++index;
            }

            return ushort.MaxValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetItemAura(uint id)
        {
            ItemTypeInfo info = GetItemInfoByID(id);
            return GetItemAura(info);
        }

        /// <summary>
        /// Lists the static attributes among the first three that have a nonzero value, one per
        /// line as the aura name followed by +value in a color tag. Values 0, 12 and 5 give two
        /// lines, for the second and third attributes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetItemAura(ItemTypeInfo info)
        {
            if (info == null)
            {
                return "";
            }
            string auraStr = "";
            for (int i = 0; i < 3; ++i)
            {
                if (info.static_attribute[i].value != 0)
                {
                    int value = info.static_attribute[i].value;
                    string temp = string.Format("{0}      [c8c800]+{1}[-]", GetAuraName(info.static_attribute[i].item_mod_idx), value);

                    if (auraStr != "")
                    {
                        auraStr = string.Format("{0}\n{1}", auraStr, temp);
                    }
                    else
                    {
                        auraStr = temp;
                    }
                }
            }

            return auraStr;
        }

        /// <summary>
        /// Subscribes the static HandleServerData to every packet it dispatches and hooks pet base
        /// info changes to the pet dirty flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterAllMessage()
        {
            Game.GetInstance().SubscribeNetNotify((ushort)eGameNetwork.GS2C_CHARACTER_INFO,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)eGameNetwork.GS2C_CHAR_MODIFICATION,
                                                  ItemManager.HandleServerData);

            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.NOTIFY_ITEM_QUERY_ITEM_INFO_BY_POS,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.NOTIFY_BAG_UNLOCK,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.NOTIFY_BAG_UNLOCK_INFO,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.NOTIFY_ITEM_MOVE,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.NOTIFY_ITEM_EXCHANGE,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.NOTIFY_ITEM_DELETE,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.SNCHAR_SHOW_INFO_RESULT,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)eGameNetwork.GS2C_SN_CHARACTER_ATTR,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.ITEM_COMPOUND_RESULT,
                                                  ItemManager.HandleServerData);
            Game.GetInstance().SubscribeNetNotify((ushort)ePacketHeader.REP_ITEM_STRENGTHEN_UP,
                                                  ItemManager.HandleServerData);
            PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, this.OnPetBaseInfoChange);
        }

        /// <summary>
        /// Request helpers only send. Local slots change when the matching server notice arrives
        /// and is processed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemUnlockBagSlot(ItemStorageType group, UInt16 unlock_num)
        {
            ReqItemUnlockBagSlot bin = new ReqItemUnlockBagSlot();
            bin.dst_group = (byte)group;
            bin.unlock_num = unlock_num;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemUse(ushort index, ushort amount)
        {
            ReqItemUse bin = new ReqItemUse();
            bin.index = index;
            bin.item_amount = amount;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemMove(List<zenvodor.protocol.c2ss.ReqItemMoveElem> elems)
        {
            ReqItemMove bin = new ReqItemMove();
            bin.amount = (ushort)elems.Count;
            int i = 0;
            foreach (zenvodor.protocol.c2ss.ReqItemMoveElem it in elems)
            {
                bin.elems[i].src_index = it.src_index;
                bin.elems[i].dst_index = it.dst_index;
                ++i;
            }
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemEquip(ushort src_index, ItemStorageType dst_group, ushort dst_index)
        {
            ReqItemEquip bin = new ReqItemEquip();
            bin.src_index = src_index;
            bin.dst_group = (byte)dst_group;
            bin.dst_index = dst_index;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemUnEquip(ItemStorageType src_group, ushort src_index)
        {
            ReqItemUnEquip bin = new ReqItemUnEquip();
            bin.src_group = (byte)src_group;
            bin.src_index = src_index;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemQueryItemInfoByPos(ItemStorageType dst_group, ushort dst_index, ushort amount)
        {
            ReqItemQueryItemInfoByPos bin = new ReqItemQueryItemInfoByPos();
            bin.dst_group = (byte)dst_group;
            bin.dst_index = dst_index;
            bin.dst_amount = amount;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemQueryItemInfoByID(UnitID unitID)
        {
            ReqItemQueryItemInfoByID bin = new ReqItemQueryItemInfoByID();
            bin.item_unit_idx = unitID;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemSell(ushort index)
        {
            ReqItemSellItem bin = new ReqItemSellItem();
            bin.index = index;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemStrengthenUp(byte group, ushort index)
        {
            ReqItemStrengthenUp bin = new ReqItemStrengthenUp();
            bin.item_group = group;
            bin.item_index = index;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqItemCompound(uint compoundId, ushort amount)
        {
            ReqItemCompound bin = new ReqItemCompound();
            bin.compound_idx = compoundId;
            bin.compound_amount = amount;
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        /// <summary>
        /// Clears the cached player before sending, so the reply fills an empty record. The name is
        /// sent as UTF-8 bytes copied into bin.name from its start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqOtherPlayerInfo(string name, bool bShowActorPanel)
        {
            ShowActorPanel = bShowActorPanel;
            GetInstance().ClearFriendData();
            ReqOtherPlayerInfo bin = new ReqOtherPlayerInfo();
            byte[] temp = System.Text.Encoding.UTF8.GetBytes(name);
            for (int i = 0; i < temp.Length; ++i)
            {
                bin.name[i] = temp[i];
            }
            NetClient.GetInstance().SendData(bin.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SendReqOtherPlayerInfo(string name)
        {
            SendReqOtherPlayerInfo(name, true);
        }
        
        /// <summary>
        /// Static entry point for every subscribed packet; each handler runs on the current
        /// singleton. The show-info result and the character attribute packet are both parsed as
        /// RepOtherPlayerInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HandleServerData(ushort protocol, byte[] data)
        {
            ByteArray _b = new ByteArray(data);
            switch (protocol)
            {
                case (ushort)ePacketHeader.NOTIFY_ITEM_QUERY_ITEM_INFO_BY_POS:
                    GetInstance().ProcessRepItemQueryItemInfoByPos(_b);
                    break;
                case (ushort)eGameNetwork.GS2C_CHARACTER_INFO:
                    GetInstance().ProcessCharacterInfo(_b);
                    break;
                case (ushort)ePacketHeader.NOTIFY_BAG_UNLOCK_INFO:
                    GetInstance().ProcessNotifyBagUnlockSlotInfo(_b);
                    break;
                case (ushort)ePacketHeader.NOTIFY_BAG_UNLOCK:
                    GetInstance().ProcessNotifyBagUnLock(_b);
                    break;
                case (ushort)ePacketHeader.NOTIFY_ITEM_MOVE:
                    GetInstance().ProcessRepItemMove(_b);
                    break;
                case (ushort)ePacketHeader.NOTIFY_ITEM_EXCHANGE:
                    GetInstance().ProcessRepItemExchange(_b);
                    break;
                case (ushort)ePacketHeader.NOTIFY_ITEM_DELETE:
                    GetInstance().ProcessRepItemDelete(_b);
                    break;
                case (ushort)eGameNetwork.GS2C_CHAR_MODIFICATION:
                    GetInstance().ProcessNotifyCharModification(_b);
                    break;
                case (ushort)ePacketHeader.SNCHAR_SHOW_INFO_RESULT:
                    GetInstance().ProcessRepOtherPlayerInfo(_b);
                    break;
                case (ushort)eGameNetwork.GS2C_SN_CHARACTER_ATTR:
                    GetInstance().ProcessRepOtherPlayerInfo(_b);
                    break;
                case (ushort)ePacketHeader.ITEM_COMPOUND_RESULT:
                    GetInstance().ProcessNotifyItemCompoundResult(_b);
                    break;
                case (ushort)ePacketHeader.REP_ITEM_STRENGTHEN_UP:
                    GetInstance().ProcessNotifyItemStrengthenResult(_b);
                    break;
                default:
                    Debug.LogError("CProcesser HandleServerData Unknow protocol:" + protocol);
                    break;
            }
        }

        /// <summary>
        /// Stores the other player's stats and equipment, skipping entries whose index is past the
        /// array. When requested, it opens the actor panel through doShowActorPanel if that is set,
        /// or through the built-in window path otherwise. Last it fires
        /// OnRepOtherPlayerInfoCallback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessRepOtherPlayerInfo(ByteArray bin)
        {
            RepOtherPlayerInfo rep = new RepOtherPlayerInfo();
            rep.FromBin(bin);
            SetFriendInfo(rep.client_show_data);
            for (byte i = 0; i < rep.equip_amount; ++i)
            {
                if(rep.elems[i].equip_index < mFriendCarry.Length)
                    mFriendCarry[rep.elems[i].equip_index] = rep.elems[i].item_data;
            }
            if (ShowActorPanel)
            {
                if(doShowActorPanel == null)
                {
                    var actorPanel = UIAutoAlignWindowManager.GetInstance().GetActorMainWindow();
                    actorPanel.Param.id = mFriendInfo.obj_id;
                    actorPanel.Param.flag = (byte)UIActorMainWindow.PlayerType.Friend;
                    UIAutoAlignWindowManager.GetInstance().InitActorMainBagPair();
                    UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(actorPanel);
                }
                else
                {
                    doShowActorPanel(mFriendInfo.obj_id);
                }
            }

            if (OnRepOtherPlayerInfoCallback != null)
            {
                OnRepOtherPlayerInfoCallback(rep.client_show_data.obj_idx);
            }
        }

        /// <summary>
        /// Optional override for showing the received player; when null, the default actor window
        /// is used.
        /// </summary>
        public delegate void DoShowActorPanel(uint playerId);
        public DoShowActorPanel doShowActorPanel;

        /// <summary>
        /// Only marks the player's best items dirty; the packet body is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessCharacterInfo(ByteArray bin)
        {
            mbPlayerItemChange = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessNotifyCharModification(ByteArray bin)
        {
            mbPlayerItemChange = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPetBaseInfoChange(CEventBaseArgs arg)
        {
            mbPetItemChange = true;
        }

        /// <summary>
        /// Writes each received item into its slot, sets its index, and records it in mItems by
        /// unit id, replacing any entry with that id. Entries past the group's size are logged and
        /// skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessRepItemQueryItemInfoByPos(ByteArray bin)
        {
            RepItemQueryItemInfoByPos rep = new RepItemQueryItemInfoByPos();
            rep.FromBin(bin);
            if ((ushort)ePacketHeader.NOTIFY_ITEM_QUERY_ITEM_INFO_BY_POS != rep.header)
            {
                Debug.LogError(string.Format("ProcessRepItemQueryItemInfoByPos Error header:[{0}] Need:[{1}]", rep.header, (ushort)ePacketHeader.NOTIFY_BATTLE_RESULT));
                return;
            }

            if (0 == rep.amount)
            {
                return;
            }
            ItemObjectInfo[] dstItems = null;
            if (!mGroups.TryGetValue((ItemStorageType)rep.dst_group, out dstItems))
            {
                Debug.LogError(string.Format("ProcessRepItemQueryItemInfoByPos Error Dst_Group[{0}] don't exist", rep.dst_group));
                return;
            }
            bool isGetNew = false;
            // The page reported to OnPageProChangeCallback comes from the first element only:
            // dst_index 37 gives page 37 / 16 = 2.
            ushort page = (ushort)(rep.elems[0].dst_index / ItemCountPerPage);
            for (ushort i = 0; i < rep.amount; ++i)
            {
                if (rep.elems[i].dst_index >= dstItems.Length)
                {
                    Debug.LogError(string.Format("ProcessRepItemQueryItemInfoByPos Error Dst_Index[{0}] out of range", rep.elems[i].dst_index));
                    continue;
                }
                dstItems[rep.elems[i].dst_index] = rep.elems[i].item_data;
                rep.elems[i].item_data.index = rep.elems[i].dst_index;
                mItems[rep.elems[i].item_data.unit_idx] = rep.elems[i].item_data;
                // Items sent to group value 3, with a list_flag other than 1 and a main type of 1
                // or 2, are recorded as new. OnGetNewItemCallback then fires once, after the loop.
                if (3 == rep.dst_group && 1 != rep.list_flag)
                {
                    ItemTypeInfo info = GetInstance().GetItemInfoByID(rep.elems[i].item_data.type_idx);
                    if (info != null)
                    {
                        if (1 == info.main_type || 2 == info.main_type)
                        {
                            isGetNew = true;
                            if (mNewItems.ContainsKey(rep.elems[i].dst_index))
                            {
                                mNewItems[rep.elems[i].dst_index] = rep.elems[i].item_data;
                            }
                            else
                            {
                                mNewItems.Add(rep.elems[i].dst_index, rep.elems[i].item_data);
                            }
                        }
                    }
                }
            } 
            // Any arrival may change both sets of best-item picks, so both flags are raised.
            mbPlayerItemChange = true;
            mbPetItemChange = true;

            if (OnPageProChangeCallback != null)
            {
                OnPageProChangeCallback((ItemStorageType)rep.dst_group, page);
            }
            if (OnPropChange != null)
            {
                OnPropChange();
            }
            if (isGetNew && OnGetNewItemCallback != null)
            {
                OnGetNewItemCallback();
            }
        }

        /// <summary>
        /// Sets all three unlocked counts at once; no callback is fired.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessNotifyBagUnlockSlotInfo(ByteArray bin)
        {
            NotifyBagUnlockSlotInfo rep = new NotifyBagUnlockSlotInfo();
            rep.FromBin(bin);
            if ((ushort)ePacketHeader.NOTIFY_BAG_UNLOCK_INFO != rep.header)
            {
                Debug.LogError(string.Format("ProcessRepItemQueryItemInfoByPos Error header:[{0}] Need:[{1}]", rep.header, (ushort)ePacketHeader.NOTIFY_BATTLE_RESULT));
                return;
            }

            GetInstance().BagUnLockCount = rep.inventory_slot_count;
            GetInstance().PlayerCarryUnLockCount = rep.char_equip_slot_count;
            GetInstance().PetCarryUnLockCount = rep.pet_equip_slot_count;
        }

        /// <summary>
        /// Updates the unlocked count of one group and passes the old count and the new amount to
        /// the callback. A bag going from 64 to 72 reports 64 and 72. An unknown group changes no
        /// count but still reports 0 and the amount.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessNotifyBagUnLock(ByteArray bin)
        {
            NotifyBagUnlock rep = new NotifyBagUnlock();
            rep.FromBin(bin);
            if ((ushort)ePacketHeader.NOTIFY_BAG_UNLOCK != rep.header)
            {
                Debug.LogError(string.Format("ProcessNotifyBagUnLock Error header:[{0}] Need:[{1}]", rep.header, (ushort)ePacketHeader.NOTIFY_BATTLE_RESULT));
                return;
            }
            ushort id = 0;
            switch ((ItemStorageType)rep.src_group)
            {
                case ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM:
                    {
                        id = BagUnLockCount;
                        BagUnLockCount = (ushort)rep.unlock_amount;
                    }
                    break;
                case ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT:
                    {
                        id = PlayerCarryUnLockCount;
                        PlayerCarryUnLockCount = (ushort)rep.unlock_amount;
                    }
                    break;
                case ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT:
                    {
                        id = PetCarryUnLockCount;
                        PetCarryUnLockCount = (ushort)rep.unlock_amount;
                    }
                    break;
            }
            if (OnNotifyBagUnLockCallback != null)
            {
                OnNotifyBagUnLockCallback((ItemStorageType)rep.src_group, id, rep.unlock_amount);
            }
            if (OnPropChange != null)
            {
                OnPropChange();
            }
        }

        /// <summary>
        /// Moves the item reference from source to destination, replacing whatever the destination
        /// held, sets its new index and empties the source. Unknown groups, out-of-range indexes or
        /// an empty source are logged and ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessRepItemMove(ByteArray bin)
        {
            RepItemMove rep = new RepItemMove();
            rep.FromBin(bin);
            if ((ushort)ePacketHeader.NOTIFY_ITEM_MOVE != rep.header)
            {
                Debug.LogError(string.Format("ProcessNotifyItemMove Error header:[{0}] Need:[{1}]", rep.header, (ushort)ePacketHeader.NOTIFY_BATTLE_RESULT));
                return;
            }

            ItemObjectInfo[] tempItems = null;
            if (!mGroups.TryGetValue((ItemStorageType)rep.src_group, out tempItems))
            {
                Debug.LogError(string.Format("ProcessNotifyItemMove Error Src_Group[{0}] don't exist", rep.src_group));
                return;
            }

            // After this lookup, tempItems holds the destination array used for the destination
            // range check.
            if (!mGroups.TryGetValue((ItemStorageType)rep.dst_group, out tempItems))
            {
                Debug.LogError(string.Format("ProcessNotifyItemMove Error Dst_Group[{0}] don't exist", rep.dst_group));
                return;
            }
            ItemObjectInfo[] srcItems = mGroups[(ItemStorageType)rep.src_group];
            if (rep.src_index >= srcItems.Length || rep.dst_index >= tempItems.Length)
            {
                Debug.LogError(string.Format("ProcessNotifyItemMove Error Src_Index[{0}] Dst_Index[{1}] out of range", rep.src_index, rep.dst_index));
                return;
            }
            if (srcItems[rep.src_index] == null)
            {
                Debug.LogError(string.Format("ProcessNotifyItemMove Error Src_Index[{0}] is empty", rep.src_index));
                return;
            }
            mGroups[(ItemStorageType)rep.dst_group][rep.dst_index] = mGroups[(ItemStorageType)rep.src_group][rep.src_index];
            mGroups[(ItemStorageType)rep.dst_group][rep.dst_index].index = rep.dst_index;
            mGroups[(ItemStorageType)rep.src_group][rep.src_index] = null;
            mbPlayerItemChange = true;
            mbPetItemChange = true;

            if (OnRepItemMoveCallback != null)
            {
                OnRepItemMoveCallback((ItemStorageType)rep.src_group, rep.src_index, (ItemStorageType)rep.dst_group, rep.dst_index);
            }
            if (OnPropChange != null)
            {
                OnPropChange();
            }
        }

        /// <summary>
        /// Swaps two slots, either of which may be empty, and updates the index of each moved item.
        /// An empty slot landing at the source is logged, and the swap still stands.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessRepItemExchange(ByteArray bin)
        {
            RepItemExchangePos rep = new RepItemExchangePos();
            rep.FromBin(bin);
            if ((ushort)ePacketHeader.NOTIFY_ITEM_EXCHANGE != rep.header)
            {
                Debug.LogError(string.Format("ProcessNotifyItemExchange Error header:[{0}] Need:[{1}]", rep.header, (ushort)ePacketHeader.NOTIFY_BATTLE_RESULT));
                return;
            }
            ItemObjectInfo[] tempItems = null;
            if (!mGroups.TryGetValue((ItemStorageType)rep.src_group, out tempItems))
            {
                Debug.LogError(string.Format("ProcessNotifyItemMove Error Src_Group[{0}] don't exist", rep.src_group));
                return;
            }

            if (!mGroups.TryGetValue((ItemStorageType)rep.dst_group, out tempItems))
            {
                Debug.LogError(string.Format("ProcessNotifyItemMove Error Dst_Group[{0}] don't exist", rep.dst_group));
                return;
            }
            ItemObjectInfo[] srcGroupItems = mGroups[(ItemStorageType)rep.src_group];
            if (rep.src_index >= srcGroupItems.Length || rep.dst_index >= tempItems.Length)
            {
                Debug.LogError(string.Format("ProcessNotifyItemExchange Error Src_Index[{0}] Dst_Index[{1}] out of range", rep.src_index, rep.dst_index));
                return;
            }
            ItemObjectInfo temp = mGroups[(ItemStorageType)rep.dst_group][rep.dst_index];
            mGroups[(ItemStorageType)rep.dst_group][rep.dst_index] = mGroups[(ItemStorageType)rep.src_group][rep.src_index];
            if (mGroups[(ItemStorageType)rep.dst_group][rep.dst_index] != null)
            {
                mGroups[(ItemStorageType)rep.dst_group][rep.dst_index].index = rep.dst_index;
            }
            mGroups[(ItemStorageType)rep.src_group][rep.src_index] = temp;
            if (temp != null)
            {
                temp.index = rep.src_index;
            }
            else
            { 
                Debug.LogError(string.Format("ProcessRepItemExchange null src_group {0} src_index {1} dst_group {2} dst_index {3}",
                    rep.src_group, rep.src_index, rep.dst_group, rep.dst_index));
            }
            mbPlayerItemChange = true;
            mbPetItemChange = true;

            if (OnRepItemExchangePosCallback != null)
            {
                OnRepItemExchangePosCallback((ItemStorageType)rep.src_group, rep.src_index, (ItemStorageType)rep.dst_group, rep.dst_index);
            }
            if (OnPropChange != null)
            {
                OnPropChange();
            }
        }

        /// <summary>
        /// Drops the item from mItems and empties its slot. An unknown group or out-of-range index
        /// returns silently, with no callbacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessRepItemDelete(ByteArray bin)
        {
            RepItemDelete rep = new RepItemDelete();
            rep.FromBin(bin);
            if ((ushort)ePacketHeader.NOTIFY_ITEM_DELETE != rep.header)
            {
                Debug.LogError(string.Format("ProcessNotifyItemDelete Error header:[{0}] Need:[{1}]", rep.header, (ushort)ePacketHeader.NOTIFY_BATTLE_RESULT));
                return;
            }

            ItemObjectInfo[] tempItems = null;
            if (!mGroups.TryGetValue((ItemStorageType)rep.item_group, out tempItems))
            {
                return;
            }
            if (rep.item_index >= tempItems.Length)
            {
                return;
            }
            ItemObjectInfo delItem = tempItems[rep.item_index];
            if (delItem != null)
            {
                UnitID id = delItem.unit_idx;
                mItems.Remove(id);
            }
            mGroups[(ItemStorageType)rep.item_group][rep.item_index] = null;
            mbPlayerItemChange = true;
            mbPetItemChange = true;

            if (OnRepItemDeleteCallback != null)
            {
                OnRepItemDeleteCallback((ItemStorageType)rep.item_group, rep.item_index);
            }
            if (OnPropChange != null)
            {
                OnPropChange();
            }
        }

        /// <summary>
        /// Forwards the result byte to the callback without changing any slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessNotifyItemCompoundResult(ByteArray bin)
        {
            NotifyItemCompoundResult rep = new NotifyItemCompoundResult();
            rep.FromBin(bin);
            if (OnCompoundResultCallback != null)
            {
                OnCompoundResultCallback(rep.compound_result);
            }
        }

        /// <summary>
        /// Forwards the strengthen result byte to OnStrengthenResultCallback without changing any
        /// slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessNotifyItemStrengthenResult(ByteArray bin)
        {
            NotifyStrengthenResult rep = new NotifyStrengthenResult();
            rep.FromBin(bin);
            if (OnStrengthenResultCallback != null)
            {
                OnStrengthenResultCallback(rep.strengthen_result);
            }
        }
    }
}

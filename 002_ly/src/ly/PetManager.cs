/*
 * Keeps the local player's pet state on the client and queues pet models for any character that
 * needs one. Server notifications arrive through handlers that Init subscribes. Each handler
 * decodes its bytes, stores the result or patches the cached PetInfoForClient, then fires a
 * PetEvent through mkEventCtrl for code that called RegisterEvent. Pet display creation waits in
 * mkPetCacheInfos until Update finds the owner's resources loaded. InitInstance must run before
 * GetInstance returns anything but null, and Update must be called repeatedly for queued pets to
 * appear.
 */
using System;
using System.Collections.Generic;
using Net;
using static zenvodor.protocol.ss2c;
using static zenvodor.protocol.c2ss;
using zenvodor.app.unit;
using UnityEngine;
using ly.ui;
using System.Runtime.CompilerServices;

namespace ly
{
    public class PetManager
    {
        public const uint SFood0 =  400723;	//饼干
        public const uint SFood1 =  400724;	//天梯时间表
        public const uint SFood2 =  400725;	//视力表
        public const uint SFood3 =  400726;	//生命弹

        /// <summary>
        /// Feed cooldown value kept with the other pet constants.
        /// </summary>
        public const uint PET_FEED_CD = 301;

        /// <summary>
        /// Ids cast to uint as keys in mkEventCtrl; every FireEvent call in this class passes null
        /// arguments, so subscribers learn only which kind of change happened and must read the
        /// matching property for data.
        /// </summary>
        public enum PetEvent
        {
            PE_PetBaseInfoChange = 0,   //宠物基本属性变更
            PE_PetDisplayChange = 1,   //显示更改
            PE_PetBuyInfo       = 2,
            PE_PetInhensionFosterData = 3,//遗传数据信息刷新
            PE_PetStarLevelChange = 4,//宠物遗传项升级
            PE_PetAvatarsListChange = 5,//宠物列表返回
            PE_PetFeedInfoChange = 6,
        }

        /// <summary>
        /// Pending pet creation for one owner: the owner's unit id and the pet template index to
        /// show once that owner's resources have loaded.
        /// </summary>
        class PetCacheInfo
        {
            public UnitID mkOwner;
            public uint   muiPetAvatarIdx;
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            public PetCacheInfo(UnitID kPlayer, uint uiIdx)
            {
                mkOwner = kPlayer;
                muiPetAvatarIdx = uiIdx;
            }
        }

        /// <summary>
        /// Looks up the feed table row for a feed type; the result comes straight from DBPetFeed,
        /// so a missing row gives whatever its GetInfo returns.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static DBPetFeed.PetFeedInfo GetFeedInfo(uint type_idx)
        {
            DBPetFeed kDB = DBManager.GetInstance().GetDB<DBPetFeed>();
            return kDB.GetInfo(type_idx);
        }
        /// <summary>
        /// Looks up the star table row for a star level, read through the same DBPetStarTemplate
        /// that PetMaxIncrement and MaxValue4Inhesion use.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static DBPetStarTemplate.PetStarInfo GetStarInfo(byte star_level)
        {
            DBPetStarTemplate kDB = DBManager.GetInstance().GetDB<DBPetStarTemplate>();
            return kDB.GetInfo(star_level);
        }
        /// <summary>
        /// Maps one of four attribute modification ids to the first food of its group; any other id
        /// gives 0, which callers must treat as "no food".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static uint GetFoodItem(byte attribute_mod_idx)
        {
            switch (attribute_mod_idx)
            {
                case (byte)UnitModType.UMT_strength_backup:
                    return SFood0;
                case (byte)UnitModType.UMT_intelligence_backup:
                    return SFood1;
                case (byte)UnitModType.UMT_stunt_backup:
                    return SFood2;
                case (byte)UnitModType.UMT_hp_max:
                    return SFood3;
            }
            return 0;
        }
        /// <summary>
        /// Same mapping as GetFoodItem but returns the whole food group; any other id gives null,
        /// so check the result before passing it to GetSelectFoodItem.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static uint[] GetFoodItems(byte attribute_mod_idx)
        {
            switch (attribute_mod_idx)
            {
                case (byte)UnitModType.UMT_strength_backup:
                    return foods_4_strength;
                case (byte)UnitModType.UMT_intelligence_backup:
                    return foods_4_intelligence;
                case (byte)UnitModType.UMT_stunt_backup:
                    return foods_4_stunt;
                case (byte)UnitModType.UMT_hp_max:
                    return foods_4_hp;
            }
            return null;
        }
        /// <summary>
        /// Picks a food from a group, preferring the later entries in the array. Example with
        /// foods_4_strength {SFood0, 400749, 400753}: if only SFood0 is held, indexes 2 and 1 have
        /// count 0 and index 0 is returned. If none is held, the last entry, 400753, is returned
        /// anyway. The array must be non-null and non-empty, since the fallback reads items[Length
        /// - 1].
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static uint GetSelectFoodItem(uint[] items)
        {
            // Scans from the end so the highest-indexed owned item wins.
            for (int i = items.Length - 1; i >= 0; i--)
            {
                if (ItemManager.GetInstance().GetItemCount(items[i]) > 0)
                {
                    return items[i];
                }
            }
            return items[items.Length - 1];
        }
        /// <summary>
        /// True when the id appears in any of the four food groups; it is a linear scan of the
        /// group arrays, so a new group must be added here as well as to GetFoodItems.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool IsPetFoodItem(uint type_id)
        {
            foreach (uint id in foods_4_strength)
            {
                if (id == type_id)
                {
                    return true;
                }
            }
            foreach (uint id in foods_4_intelligence)
            {
                if (id == type_id)
                {
                    return true;
                }
            }
            foreach (uint id in foods_4_stunt)
            {
                if (id == type_id)
                {
                    return true;
                }
            }
            foreach (uint id in foods_4_hp)
            {
                if (id == type_id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Private so the only instance comes from InitInstance; network subscriptions are made
        /// later in Init, not here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private PetManager()
        {
            mkPetCacheInfos = new Dictionary<UnitID, PetCacheInfo>();
            mkEventCtrl = new EventCtrl();
        }

        #region interface
        /// <summary>
        /// Maximum increment for a star level from the star table; a level with no row gives 0.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public uint PetMaxIncrement(byte star_level)
        {
            DBPetStarTemplate kDB = DBManager.GetInstance().GetDB<DBPetStarTemplate>();
            DBPetStarTemplate.PetStarInfo info = kDB.GetInfo(star_level);
            if (info != null)
            {
                return info.increment_max;
            }
            return 0;
        }
        /// <summary>
        /// Cap for one inheritance attribute at a star level, delegated to the row's MaxValue; a
        /// star level with no row gives 0.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public uint MaxValue4Inhesion(byte mod_id, byte star_level)
        {
            DBPetStarTemplate kDB = DBManager.GetInstance().GetDB<DBPetStarTemplate>();
            DBPetStarTemplate.PetStarInfo info = kDB.GetInfo(star_level);

            if (info != null)
            {
                return info.MaxValue(mod_id);
            }
            return 0;
        }

        /// <summary>
        /// Replaces the cached foster data wholesale with the decoded notification, then fires
        /// PE_PetInhensionFosterData.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void HandleNotifyFosterData(ushort kMSGIDX_NOTIFY_FOSTER_DATA, byte[] data)
        {
            ByteArray kRetData = new ByteArray(data);
            NotifyPetFosterInfo notifyinfo = new NotifyPetFosterInfo();
            notifyinfo.FromBin(kRetData);
            petFosterInfo = notifyinfo;
            mkEventCtrl.FireEvent((uint)PetEvent.PE_PetInhensionFosterData, null);
        }
        /// <summary>
        /// Stores the star change and patches the matching inheritance entry inside mkPetInfo. It
        /// needs mkPetInfo to be set already by a base info notification, because it dereferences
        /// it without a check.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void HandleNotifyStarLevelChange(ushort kMSGIDX_NOTIFY_STAR_LEVEL_CHANGE, byte[] data)
        {
            ByteArray kRetData = new ByteArray(data);
            NotifyPetStarLevelChange notifyinfo = new NotifyPetStarLevelChange();
            notifyinfo.FromBin(kRetData);
            petStarLevelInfo = notifyinfo;

            // Only the first entry with the same mod_id is replaced; if none matches, the array is
            // left alone but the event still fires.
            for (int i = 0; i < mkPetInfo.bin_inhesions.pet_inhesions.Length; i++)
            {
                if (mkPetInfo.bin_inhesions.pet_inhesions[i].mod_id == petStarLevelInfo.pet_hesion_info.mod_id)
                {
                    mkPetInfo.bin_inhesions.pet_inhesions[i] = petStarLevelInfo.pet_hesion_info;
                    break;
                }
            }

            mkEventCtrl.FireEvent((uint)PetEvent.PE_PetStarLevelChange, null);
        }
        /// <summary>
        /// Public, unlike the other handlers, but it works the same way: it decodes, keeps the
        /// latest list, and fires PE_PetAvatarsListChange.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void HandleNotifyPetAvatarsList(ushort kMSGIDX_NOTIFY_PET_AVATARS_LIST, byte[] data)
        {
            ByteArray kRetData = new ByteArray(data);
            NotifyPetAvatarsList notifyinfo = new NotifyPetAvatarsList();
            notifyinfo.FromBin(kRetData);
            petAvatarsList = notifyinfo;
            mkEventCtrl.FireEvent((uint)PetEvent.PE_PetAvatarsListChange, null);
        }

        /// <summary>
        /// Keeps the latest feed change and copies its feed_info over the cached entry of the same
        /// type. Like the star handler, it needs mkPetInfo to be set.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining) ]
        public void HandleNotifyPetFeedChange(ushort kMSGIDX_NOTIFY_FEED_CHANGE, byte[] data)
        {     
            ByteArray kRetData = new ByteArray(data);
            NotifyPetFeedChange notifyinfo = new NotifyPetFeedChange();
            notifyinfo.FromBin(kRetData);
            petFeedInfo = notifyinfo;


            // Bounded by feed_count rather than the array length, so entries beyond that count are
            // never matched or updated.
            for (int i = 0; i < mkPetInfo.bin_feedinfos.feed_count; i++)
            {
                if (petFeedInfo.feed_info.type == mkPetInfo.bin_feedinfos.feed_infos[i].type)
                {
                    mkPetInfo.bin_feedinfos.feed_infos[i] = petFeedInfo.feed_info;
                    break;
                }
            }
                
            mkEventCtrl.FireEvent((uint)PetEvent.PE_PetFeedInfoChange, null);
        }

        /// <summary>
        /// Each of these read-only properties returns the last notification of its kind; each is
        /// null until that notification has arrived.
        /// </summary>
        public NotifyPetAvatarsList PetAvatarsList
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
        get { return petAvatarsList; }
        }
        public NotifyPetFosterInfo PetFosterInfo 
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
        get { return petFosterInfo; }
        }
        public NotifyPetFeedChange PetFeedInfo
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
        get { return petFeedInfo; }
        }
        public NotifyPetStarLevelChange PetStarLevelInfo
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return petStarLevelInfo; }
        }


        /// <summary>
        /// Flag stored for callers; nothing in this class reads it.
        /// </summary>
        public bool ConfirmBuyPet 
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
        get { return mbConfirmBuyPet; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
        set { mbConfirmBuyPet = value; }
        }
        public NotifyBuyPetInfo BuyPetInfo 
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
        get { return buyPetInfo; }
        }
        /// <summary>
        /// Returns the cost at index t, clamped to the last entry. For example, t = 3 gives 200,
        /// and t = 10 or any value past the end gives 500.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public int GetBuyCost(uint t)
        {
            if (t >= BuyCost.Length)
            {
                return BuyCost[BuyCost.Length - 1];
            }
            else
            {
                return BuyCost[t];
            }
        }
        public PetInfoForClient PetInfo 
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
        get { return mkPetInfo; }
        }
        /// <summary>
        /// Creates the singleton and subscribes its handlers. Calling it twice would build a second
        /// instance whose handlers are also subscribed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void InitInstance()
        {
            mkInstance = new PetManager();
            mkInstance.Init();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static PetManager GetInstance()
        {
            return mkInstance;
        }
        #endregion

        #region private member

        /// <summary>
        /// Caches the pet template table for CreateActorPet and routes each server notification to
        /// its handler. It also clears the pet info whenever a character enters the game.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void Init()
        {
            mkDBPetTemplate = DBManager.GetInstance().GetDB<DBPetTemplate>();

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_PET_INFO, HandleNotifyPetBaseInfo); //NET.MSG_NOTIFY_PET_BASE_INFO

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_PET_AVATAR_CHANGED, HandleNotifyPetAvatarChanged);//NET.MSG_NOTIFY_PET_AVATAR_CHANGED     

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_CHAR_MODIFICATION, HandleModiFication); //NET.MSG_NOTIFY_CHAR_MODIFICATION

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_BUY_PET_INFO, HandleNotifyPetBuyInfo); //NET.MSG_BUY_PET_NOTIFY

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_FOSTER_DATA, HandleNotifyFosterData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_STAR_LEVEL_CHANGE, HandleNotifyStarLevelChange);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_PET_AVATARS_LIST, HandleNotifyPetAvatarsList);

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_FEED_CHANGE, HandleNotifyPetFeedChange);

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ENTER_GAME, OnActorEnterGame);
        }
        /// <summary>
        /// Drops the previous character's pet, so HasPet is false and the data handlers ignore pet
        /// updates until a new base info notification arrives.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void OnActorEnterGame( CEventBaseArgs kArgs )
        {
            mkPetInfo = null;
        }

        /// <summary>
        /// True only when pet info exists and its avatar_idx resolves to a row in the pet template
        /// table; an index with no template counts as no pet.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool HasPet()
        {
            if (PetInfo == null) return false;
            var mng = DBManager.GetInstance().GetDB<DBPetTemplate>();
            if (mng == null) return false;

            return (mng.GetPetInfo(PetInfo.avatar_idx) != null);
        }

        /// <summary>
        /// Subscribes display changes only when a different local player object is passed, so
        /// repeated calls with the same player add no duplicate handler. The pet model is queued
        /// only when pet info is known.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void InitSelfPet(LocalPlayer kLocalPlayer)
        {
            if (mkSelfActor != kLocalPlayer)
            {
                mkSelfActor = kLocalPlayer;
                if (mkSelfActor != null)
                {
                    mkSelfActor.SubscribeActorEvent(Actor.ActorEvent.AE_PetChange, FirePetDisplayChange);
                }
            }

            if (mkPetInfo == null)
            {
                return;
            }

            InitActorPet(kLocalPlayer, mkPetInfo.avatar_idx);
        }
        /// <summary>
        /// Queues a pet model for an actor. If the actor already has a pending entry, only the
        /// template index is replaced. The destroy subscription is made once per new entry so that
        /// RemoveOwnerFromWattingList can undo it. kPlayer must be non-null.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void InitActorPet(Actor kPlayer, uint uiPetTemplateID)
        {
            PetCacheInfo info;
            if (mkPetCacheInfos.TryGetValue(kPlayer.UID, out info))
            {
                info.muiPetAvatarIdx = uiPetTemplateID;
                return;
            }

            mkPetCacheInfos.Add(kPlayer.UID, new PetCacheInfo(kPlayer.UID, uiPetTemplateID));
            kPlayer.SubscribeActorEvent(Actor.ActorEvent.AE_Destroy, OnPetOnwerDestroy);
        }
        /// <summary>
        /// Creates the pet model through the main interface. A template index with no row creates
        /// nothing, and Update still removes the entry.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void CreateActorPet( UnitID kPlayer, uint uiPetTemplateID )
        {
            DBPetTemplate.PetInfo info = mkDBPetTemplate.GetPetInfo(uiPetTemplateID);
            if (info != null)
            {
                Game.GetInstance().MainInterface.CreatePet(info.display, kPlayer  );
            }
        }
        /// <summary>
        /// Both methods cast the enum to the same uint key used by every FireEvent call here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void RegisterEvent(PetEvent eEvent, EventCtrl.EventProcessFunc kFunc)
        {
            mkEventCtrl.SubscribeEvent((uint)eEvent, ref kFunc);
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void UnregisterEvent(PetEvent eEvent, EventCtrl.EventProcessFunc kFunc)
        {
            mkEventCtrl.UnSubscribeEvent((uint)eEvent, ref kFunc);
        }


        /// <summary>
        /// Processes the pending pet queue once per call. An owner whose resources have loaded gets
        /// its pet created and leaves the queue. An owner that can no longer be found also leaves,
        /// and an owner still loading stays for a later call.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Update()
        {
            // Removals are collected first because removing from the dictionary while enumerating
            // its Values throws.
            List<UnitID> remove_list = new List<UnitID>();
            foreach (PetCacheInfo info in mkPetCacheInfos.Values)
            {
                Actor act = Game.GetInstance().MainInterface.GetActor(info.mkOwner);
                if (act != null)
                {
                    if (act.IsResLoaded)
                    {
                        CreateActorPet(info.mkOwner, info.muiPetAvatarIdx);
                        remove_list.Add(info.mkOwner);
                    }
                }
                else
                {
                    remove_list.Add(info.mkOwner);
                }				
            }

            foreach (UnitID unit in remove_list)
            {
                RemoveOwnerFromWattingList(unit);
            }			
        }
        /// <summary>
        /// Maps saturation to a multiple of 20 by truncating s * 0.05 toward zero and adding one.
        /// For example, 0 or 19 gives 20 and 45 gives (2 + 1) * 20 = 60. The value 100 is
        /// special-cased to 100, which the formula would turn into 120.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        public static int CalcAttachAttribute(Int16 sSaturation)
        {
            if( sSaturation != 100 )
                return ((int)(sSaturation * 0.05f) +1) * 20 ;
            else
                return 100;
        }
        /// <summary>
        /// Forwards the local player's pet change to PetEvent listeners as a display change.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        private void FirePetDisplayChange(CEventBaseArgs kArgs)
        {
            mkEventCtrl.FireEvent((uint)PetEvent.PE_PetDisplayChange, null ) ;
        }
        /// <summary>
        /// Takes an actor out of the pending queue when it is destroyed before its pet was created.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        private void OnPetOnwerDestroy(CEventBaseArgs kArgs)
        {
            CEventActorArgs args = kArgs as CEventActorArgs;
            if (args.Act)
            {
                RemoveOwnerFromWattingList(args.Act.UID);
            }
        }
        /// <summary>
        /// Removes the queue entry and, only when one existed and the actor can still be found,
        /// drops the destroy subscription added by InitActorPet. The return value tells whether
        /// anything was removed.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        private bool RemoveOwnerFromWattingList(UnitID kActor)
        {
            bool bResult = mkPetCacheInfos.Remove(kActor);
            if (bResult)
            {
                Actor kOwner = Game.GetInstance().MainInterface.GetActor(kActor);
                if (kOwner != null)
                {
                    kOwner.UnsubscribeActorEvent(Actor.ActorEvent.AE_Destroy, OnPetOnwerDestroy);
                }
            }
            return bResult;
        }
        /// <summary>
        /// Feeding is an item use of one unit at the item's inventory index. Without pet info or
        /// without the item, a notice message is shown instead and nothing is sent.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        public void SendPetFeed(uint uiID)
        {
            if (mkPetInfo == null)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(29u);
                return;
            }
            if (ItemManager.GetInstance().GetItemCount(uiID) > 0)
            {
                ItemManager.SendReqItemUse(ItemManager.GetInstance().GetItem(uiID).index, 1);
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage(26u);
            }
        }
        /// <summary>
        /// Replaces the whole pet info with the server copy and fires a base info change. When a
        /// local player exists, it also queues that player's pet and fires again so listeners see
        /// the state after InitSelfPet.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        private void HandleNotifyPetBaseInfo(UInt16 protocol, Byte[] data)
        {
            ByteArray kRetData = new ByteArray(data);
            NotifyPetBaseInfo notifyinfo = new NotifyPetBaseInfo();
            notifyinfo.FromBin(kRetData);
            mkPetInfo = notifyinfo.base_info;
            mkEventCtrl.FireEvent((uint)PetEvent.PE_PetBaseInfoChange, null);

            LocalPlayer player = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (player != null)
            {
                this.InitSelfPet(player);
                mkEventCtrl.FireEvent((uint)PetEvent.PE_PetBaseInfoChange, null);
            }		
        }
        /// <summary>
        /// Sends the same add-pet request as SendAddPet.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        public void SendNotifyPetBaseInfo(uint uiAvatarID)
        {
            SendAddPet(uiAvatarID);
        }
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        public void SendBuyPet()
        {
        }

        /// <summary>
        /// Each Send method below builds one request, serializes it with ToBin and sends it. None
        /// of them changes local state, so any result must come back through the subscribed
        /// notifications.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        public void SendAddPet(uint avatar_idx)
        {
            ReqAddPet send_data = new ReqAddPet();
            send_data.avatar_idx = avatar_idx;
            Net.NetClient.GetInstance().SendData(send_data.ToBin()); 
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SendClearPetFeedCd()
        {
            ReqClearPetFeedCd send_data = new ReqClearPetFeedCd();
            Net.NetClient.GetInstance().SendData(send_data.ToBin()); 
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SendStarUpPet()
        {
            ReqStarUpPet send_data = new ReqStarUpPet();
            Net.NetClient.GetInstance().SendData(send_data.ToBin());
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SendFosterPet(byte foster_type)
        {
            ReqFosterPet send_data = new ReqFosterPet();
            send_data.foster_type = foster_type;
            Net.NetClient.GetInstance().SendData(send_data.ToBin());
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SendFosterMakeSure(byte foster_result)
        {
            ReqFosterMakeSure send_data = new ReqFosterMakeSure();
            send_data.foster_result = foster_result;
            Net.NetClient.GetInstance().SendData(send_data.ToBin());
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SendLevelupPetInhesion(byte mod_idx)
        {
            ReqLevelupPetInhesion send_data = new ReqLevelupPetInhesion();
            send_data.mod_idx = mod_idx;
            Net.NetClient.GetInstance().SendData(send_data.ToBin());
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void SendReqPetAvatarsList()
        {
            ReqPetAvatarsList send_data = new ReqPetAvatarsList();
            Net.NetClient.GetInstance().SendData(send_data.ToBin());
        }

        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        public void SendFreePet()
        {
        }



        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected void HandleNotifyPetBuyInfo(UInt16 protocol, Byte[] data)
        {
            ByteArray kRetData = new ByteArray(data);
            NotifyBuyPetInfo notifyinfo = new NotifyBuyPetInfo();
            notifyinfo.FromBin(kRetData);
            buyPetInfo = notifyinfo;
            mkEventCtrl.FireEvent((uint)PetEvent.PE_PetBuyInfo, null);
        }
        /// <summary>
        /// Applies an avatar change to whichever character it names. The local player's pet info
        /// gets the new avatar and its model is requeued. For other actors, only the model is
        /// queued. A character not currently present is ignored.
        /// </summary>
        [MethodImplAttribute( MethodImplOptions.NoInlining ) ]
        private void HandleNotifyPetAvatarChanged(UInt16 protocol, Byte[] data)
        {
            ByteArray kRetDate = new ByteArray(data);
            NotifyPetAvatarChanged notifyinfo = new NotifyPetAvatarChanged();
            notifyinfo.FromBin(kRetDate);
            // The character id is rebuilt with type 0 and serial 0, so the lookup finds an actor
            // only when its UnitID matches those values.
            UnitID unitID = new UnitID();
            unitID.type = 0;//char
            unitID.obj_idx = notifyinfo.char_idx;
            unitID.serial_idx = (uint)(0);

            Actor act = Game.GetInstance().MainInterface.GetActor(unitID);
            if (act != null)
            {
                if (act is LocalPlayer)
                {
                    if (mkPetInfo == null)
                    {
                        // Creates a blank pet info when the avatar change comes before any base
                        // info, so only avatar_idx is filled in.
                        mkPetInfo = new PetInfoForClient();
                    }
                    mkPetInfo.avatar_idx = notifyinfo.pet_avatar_idx;
                    this.InitSelfPet(Game.GetInstance().GetLocalPlayer() as LocalPlayer);
                    mkEventCtrl.FireEvent((uint)PetEvent.PE_PetBaseInfoChange, null);
                }
                else
                {
                    InitActorPet(act, notifyinfo.pet_avatar_idx);
                }

            }
        }

        /// <summary>
        /// Applies attribute changes sent for the local player's pet onto mkPetInfo, then fires a
        /// single base info change. Messages for other units, or those arriving with no pet info or
        /// no local player, are dropped without an event.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void HandleModiFication(UInt16 protocol, Byte[] data)
        {
            ByteArray kRetDate = new ByteArray(data);
            NotifyCharModification notify = new NotifyCharModification();
            notify.FromBin( kRetDate);

            // A header that is not the modification id is logged and ignored.
            if (kMSGIDX_NOTIFY_CHAR_MODIFICATION != notify.header)
            {
                UnityEngine.Debug.LogError(string.Format("ProcessNotifyCharModification Error header:[{0}] Need:[{1}]", notify.header, kMSGIDX_CHARACTER_INFO));
                return;
            }

            Actor self = Game.GetInstance().GetLocalPlayer();
            if (null == self)
            {
                return;
            }

            //only care about pet 
            if (notify.unitID.type != (byte)COMMON_OBJ_TYPE.COT_PET
                || mkPetInfo == null
                || (!notify.unitID.Equals(mkPetInfo.unit_idx)))
            {
                return;
            }

            // An empty change list returns before the event, so listeners are not woken for
            // nothing.
            if (notify.mod_count == 0)
            {
                return;
            }

            // The buffer holds mod_count records, each a ushort type, a byte size and then size
            // bytes of value.
            ByteArray kModBuffer = new ByteArray(notify.buffer);
            //EntityField
            ushort type = 255;
            byte bySize = 0;
            byte[] buff = null;

            for (int i = 0; i < notify.mod_count; i++)
            {
                //attr
                kModBuffer.Get_(out type);
                // The size and value are read before the switch for every record, including
                // skipped types, so that the next record starts at the right offset.
                kModBuffer.Get_(out bySize);
                buff = kModBuffer.GetByteArray_(bySize);


                switch ((UnitModType)type)
                {
                    // These types are not pet fields here; continue skips them, and the buffer has
                    // already moved past their bytes.
                    case UnitModType.UMT_hp:
                    case UnitModType.UMT_vp:
                        continue;
                    case UnitModType.UMT_honor:
                    case UnitModType.UMT_gold:
                    case UnitModType.UMT_bind_gold:
                    case UnitModType.UMT_silver:
                        continue;
                    case UnitModType.UMT_strength_backup:
                    case UnitModType.UMT_intelligence_backup:
                    case UnitModType.UMT_stunt_backup:
                        continue;
                    case UnitModType.UMT_star_level:
                        // Star level is taken from the first value byte only.
                        mkPetInfo.star_level = (byte)(buff[0]);
                        break;
                    case UnitModType.UMT_level:
                        // Multi-byte values are decoded with BitConverter, which uses the
                        // machine's byte order, and each value must be at least as long as its
                        // field type.
                        mkPetInfo.level = (UInt16)(BitConverter.ToUInt16(buff, 0));
                        break;
                    case UnitModType.UMT_strength:
                        mkPetInfo.strength = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_hp_max:
                        mkPetInfo.hp_max = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_intelligence:
                        mkPetInfo.intelligence = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_stunt:
                        mkPetInfo.stunt = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_exp:
                        mkPetInfo.exp = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_physics_attack:
                        mkPetInfo.physics_attack = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_physics_defence:
                        mkPetInfo.physics_defence = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_magic_attack:
                        mkPetInfo.magic_attack = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_magic_defence:
                        mkPetInfo.magic_defence = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_stunt_attack:
                        mkPetInfo.stunt_attack = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_stunt_defence:
                        mkPetInfo.stunt_defence = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_critical:
                        mkPetInfo.critical = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_tenacity:
                        mkPetInfo.tenacity = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_block:
                        mkPetInfo.block = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_brokenarmour:
                        mkPetInfo.brokenarmour = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_dodge:
                        mkPetInfo.dodge = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_hit:
                        mkPetInfo.hit = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;
                    case UnitModType.UMT_increment_value:
                        mkPetInfo.increment_value = (uint)(BitConverter.ToUInt32(buff, 0));
                        break;
                    case UnitModType.UMT_power_value:
                        mkPetInfo.power = (Int32)(BitConverter.ToInt32(buff, 0));
                        break;

                    // Unknown types are ignored, and their bytes are already consumed.
                    default:
                        break;
                }
            }
            mkEventCtrl.FireEvent((uint)PetEvent.PE_PetBaseInfoChange, null);
        }
        #endregion

        #region private field
        /// <summary>
        /// Current local pet state. It is replaced by base info, created by an avatar change,
        /// patched by star, feed and modification notifications, and cleared on entering the game.
        /// </summary>
        private PetInfoForClient mkPetInfo;
        private DBPetTemplate mkDBPetTemplate;
        private static PetManager mkInstance;
        /// <summary>
        /// Last local player given to InitSelfPet, compared there to avoid subscribing twice.
        /// </summary>
        private LocalPlayer mkSelfActor;
        private NotifyBuyPetInfo buyPetInfo;
        private bool mbConfirmBuyPet;
        /// <summary>
        /// The four food groups. Each group starts with its SFood constant, and GetSelectFoodItem
        /// prefers the later entries.
        /// </summary>
        public static readonly uint[] foods_4_strength = { SFood0, 400749, 400753 };
        public static readonly uint[] foods_4_intelligence = { SFood1, 400750, 400754 };
        public static readonly uint[] foods_4_stunt = { SFood2, 400751, 400755 };
        public static readonly uint[] foods_4_hp = { SFood3, 400752, 400756 };
        private NotifyPetAvatarsList petAvatarsList;
        private NotifyPetFosterInfo petFosterInfo;
        private NotifyPetFeedChange petFeedInfo;
        private NotifyPetStarLevelChange petStarLevelInfo;


        /// <summary>
        /// Cost table read through GetBuyCost, where the last entry serves every index past the
        /// end.
        /// </summary>
        int[] BuyCost = { 0, 50, 100, 200, 300, 400, 500 };
        /// <summary>
        /// Pending pet creations keyed by owner unit id, filled by InitActorPet and drained by
        /// Update and by owner destruction.
        /// </summary>
        private Dictionary<UnitID, PetCacheInfo> mkPetCacheInfos;
        /// <summary>
        /// Dispatches PetEvent notifications to callbacks added through RegisterEvent.
        /// </summary>
        private EventCtrl mkEventCtrl;
        #endregion
    }
}

/*
 * Keeps an actor's visible avatar (body model, weapon, weapon tint and team halo effect) in step
 * with equipment changes and server notifications. Static handlers decode notify packets, find the
 * actor by unit index and pass the change to that actor's AvatarCtrl; RegisterAllMessage must run
 * before those packets can reach them. For a LocalPlayer, Init subscribes to ItemManager callbacks
 * and applies the current equipment, and Destroy removes the same subscriptions, so the two calls
 * are paired. In a storage group, slot 1 drives the body model and slot 0 drives the weapon. When
 * an item leaves the character equipment group, the vocation defaults are restored.
 */
using Net;
using zenvodor.app.item;
using zenvodor.protocol;
using static zenvodor.protocol.ss2c;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ly
{
    public class AvatarCtrl : BaseCtrl
    {
        // The avatar counts as enabled while its actor is shown.
        public bool IsEnabled
        {
            get { return mOwner.Visible; }
        }

        /// <summary>
        /// Prefab path of the weapon shown when nothing is equipped, chosen by the owner's
        /// vocation; any vocation not listed yields an empty string.
        /// </summary>
        public string DefaultWeapon
        {
            get
            {
                var result = "";
                switch (mOwner.VocationID)
                {
                    case Actor.EVocationType.EVT_WARRIOR:
                        result = "base/Actors/Warrior/SC_Axe";
                        break;
                    case Actor.EVocationType.EVT_SWORDMAN:
                        result = "base/Actors/SC_Man_knight01/Pre_Sword";
                        break;
                    case Actor.EVocationType.EVT_ARCHER:
                        result = "base/Actors/SC_Woman_archer01/Pre_archer";
                        break;
                    case Actor.EVocationType.EVT_MAGE:
                        result = "base/Actors/SC_Woman_Mage01/Pre_Mage";
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Bone the weapon attaches to, per vocation; model swaps in this class also pass it, so
        /// the body and weapon stay matched. Unlisted vocations give an empty string.
        /// </summary>
        public string DefaultWeaponBone
        {
            get
            {
                var result = "";
                switch (mOwner.VocationID)
                {
                    case Actor.EVocationType.EVT_WARRIOR:
                        result = "weapon";
                        break;
                    case Actor.EVocationType.EVT_SWORDMAN:
                        result = "SC_Man_knight01_wuqi";
                        break;
                    case Actor.EVocationType.EVT_ARCHER:
                        result = "bow01";
                        break;
                    case Actor.EVocationType.EVT_MAGE:
                        result = "SC_Weapons_rod01";
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Only stores the owner through the base; event subscription waits for Init.
        /// </summary>
        public AvatarCtrl(Actor owner)
            : base(owner)
        {
            
        }

        //职业系统 根据武器颜色
        public static Color Color4WeaponFaceLevel(byte level)
        {
            // Only levels 3, 5, 7 and 10 have their own tint; every other value, such as 0 or 4,
            // falls to the grey default with alpha 112. For example, level 5 gives Color32(0, 38,
            // 99, 180).
            switch (level)
            {
                case 3:
                    return new Color32(44, 82, 7, 128);
                case 5:
                    return new Color32(0, 38, 99, 180);
                case 7:                                                  //神话紫（饱和与明亮并存）
                    return new Color32(111, 17, 126, 128);
                case 10:                                                 //至尊红（热情膜拜）
                    return new Color32(152, 0, 0, 180);
                default:                                                    //白
                    return new Color32(81, 81, 81, 112);
            }
        }

        //切换武器称号颜色
        public void SwitchWeaponFaceLevel(byte newlevel)
        {
            if (mOwner == null)
                return;

            // The tint is applied to the model first, then the level is stored on the owner.
            var kWeaponFaceLevel = Color4WeaponFaceLevel(newlevel);
            mOwner.SetWeaponColor(kWeaponFaceLevel);
            mOwner.weaponFaceLevel = newlevel;
        }

        //更新武器称号
        public static void HandleNotifyUpdateWeaponFaceLevel(ushort kMSGIDX_NOTIFY_UPDATE_WEAPON_FACE_LEVEL, byte[] data)
        {
            // Decodes the payload into NotifyUpdateWeaponFaceLevel and looks the actor up by
            // unit_idx; if no actor matches, the packet is dropped without effect.
            var ba = new ByteArray(data);
            var msg = new NotifyUpdateWeaponFaceLevel();
            msg.FromBin(ba);
            var kActor = Game.GetInstance().MainInterface.GetActor(msg.unit_idx);
            if (kActor == null)
                return;
            kActor.AvatarCtrl.SwitchWeaponFaceLevel(msg.weapon_face_level);
        }

        //切换队徽效果
        public void SwitchTeamHaloEffect(uint[] teamBadges)
        {
            if (mOwner == null)
                return;
            // The badge array goes to the actor unchanged; the actor decides which halo to show.
            mOwner.SwitchTeamHaloEffect(teamBadges);
        }

        //切换特效
        public static void HandleNotifyMemberBidgeChanged(ushort kMSGIDX_NOTIFY_MEMBER_STAR_LEVEL_CHANGED, byte[] data)
        {
            // Same decode, lookup and drop-if-missing pattern as the weapon face handler, carrying
            // bidge_idxs instead.
            var ba = new ByteArray(data);
            var msg = new NotifyMemberBidgeChanged();
            msg.FromBin(ba);
            var kActor = Game.GetInstance().MainInterface.GetActor(msg.unit_idx);
            if (kActor == null)
                return;
            kActor.AvatarCtrl.SwitchTeamHaloEffect(msg.bidge_idxs);
        }

        //自动显示特效
        public void UpdateTeamHaloEffect()
        {
            if (mOwner != null)
            {
                // Reapplies the badges already stored on the owner, so no packet is needed to
                // refresh the effect.
                SwitchTeamHaloEffect(mOwner.team_bagdes);
            }
        }

        public override void Init()
        {
            base.Init();

            // Only the local player listens to inventory events and loads its worn gear here;
            // other actors get no equipment-driven updates from this controller.
            if ((mOwner as LocalPlayer) != null)
            {
                ItemManager.GetInstance().OnRepItemMoveCallback += ItemChanged; 
                ItemManager.GetInstance().OnRepItemExchangePosCallback += ItemChanged;
                ItemManager.GetInstance().OnPageProChangeCallback += ItemList;

                // The body model is applied before the weapon, so the weapon from slot 0 is
                // attached after the model from slot 1 is in place.
                UpdateModel();
                UpdateWeapon();
            }
        }

        public static void RegisterAllMessage()
        {
            //称号包
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_UPDATE_WEAPON_FACE_LEVEL,
                                                  HandleNotifyUpdateWeaponFaceLevel);   //10. 《主界面协议》   3. 主界面基础协议  1. 切换称号系统
            //特效包
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_MEMBER_BIDGE_CHANGED,
                                                  HandleNotifyMemberBidgeChanged);  //10. 《主界面协议》   19. 组队系统
        }

        public override void Destroy()
        {
            base.Destroy();
            // Removes the same three handlers added in Init. The delegates hold this instance, so
            // skipping Destroy would keep it reachable from the ItemManager singleton and still
            // reacting to item moves.
            if ((mOwner as LocalPlayer) != null)
            {
                ItemManager.GetInstance().OnRepItemMoveCallback -= ItemChanged;
                ItemManager.GetInstance().OnRepItemExchangePosCallback -= ItemChanged;
                ItemManager.GetInstance().OnPageProChangeCallback -= ItemList;
            }
        }

        public void SwitchDefaultModel()
        {
            var db = DBManager.GetInstance().GetDB<DBActor>();
            if (db == null)
            {
                Debug.LogError("DBActor not exsit.");
                return;
            }
            
            // The default body comes from the actor's TypeIdx through MainInterface, not from any
            // item record.
            var modelPath = Game.GetInstance().MainInterface.GetPrefabName(mOwner.TypeIdx);

            mOwner.SwitchModel(modelPath, DefaultWeaponBone);
        }
        public void SwitchModel(uint item_type_id)
        {
            var item_db = DBManager.GetInstance().GetDB<DBItem>();
            if (item_db == null)
            {
                Debug.LogError("No item database!");
                return;
            }
            // A missing item record or an empty model path leaves the current model as it is.
            var info = item_db.GetItemInfoByID(item_type_id);
            if (info == null)
                return;
            var modelPath = info.model;
            if (modelPath == "")
                return;
            mOwner.SwitchModel(modelPath, DefaultWeaponBone);
        }

        public void SwitchDefaultWeapon()
        {
            // Restores the vocation default. With an unlisted vocation, both the path and the bone
            // are empty.
            mOwner.SwitchWeapon(DefaultWeapon, DefaultWeaponBone);
        }
        public void SwitchWeapon(uint item_type_id)
        {
            var item_db = DBManager.GetInstance().GetDB<DBItem>();
            if (item_db == null)
            {
                Debug.LogError("No item database!");
                return;
            }
            var info = item_db.GetItemInfoByID(item_type_id);
            if (info == null)
                return;
            var modelPath = info.model;
            // Both a model path and a bind bone are required; if either is empty, the current
            // weapon stays.
            if (modelPath == "" || info.bind_bone == "")
                return;
            mOwner.SwitchWeapon(modelPath, info.bind_bone);
        }

        void UpdateModel()
        {
            UpdateModel(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
        }

		/// <summary>
		/// Same slot 1 lookup as UpdateModel(type), but it returns the path instead of applying it;
		/// any missing step yields "".
		/// </summary>
		public static string GetModelPrefab(ItemStorageType type)
		{
			var item_db = DBManager.GetInstance().GetDB<DBItem>();
			if (item_db == null)
			{
				Debug.LogError("No item database!");
				return "";
			}
			const ushort index = 1;
			var group = ItemManager.GetInstance().GetGroup(type);
			if (group == null || group.Length == 0)
				return "";
			var group_data = group[index];
			if (group_data == null)
				return "";
			var item_info = item_db.GetItemInfoByID(group_data.type_idx);
			if (item_info == null)
				return "";
			var modelPath = item_info.model;
			return modelPath;
		}
		
		/// <summary>
		/// Slot 0 counterpart of GetModelPrefab, giving the weapon prefab path, or "" when any
		/// lookup fails.
		/// </summary>
		public static string GetWeaponPrefab(ItemStorageType type)
		{
			var item_db = DBManager.GetInstance().GetDB<DBItem>();
			if (item_db == null)
			{
				Debug.LogError("No item database!");
				return "";
			}
			const ushort index = 0;
			var group = ItemManager.GetInstance().GetGroup(type);
			if (group == null || group.Length == 0)
				return "";
			var group_data = group[index];
			if (group_data == null)
				return "";
			var item_info = item_db.GetItemInfoByID(group_data.type_idx);
			if (item_info == null)
				return "";
			var modelPath = item_info.model;
			return modelPath;
		}

        public void UpdateModel(ItemStorageType type)
        {
            var item_db = DBManager.GetInstance().GetDB<DBItem>();
            if (item_db == null)
            {
                Debug.LogError("No item database!");
                return;
            }
            // Slot 1 of the group holds the body item.
            const ushort index = 1;
            var group = ItemManager.GetInstance().GetGroup(type);
            if (group == null || group.Length == 0)
                return;
            var group_data = group[index];
            if (group_data == null)
                return;
            var item_info = item_db.GetItemInfoByID(group_data.type_idx);
            if (item_info == null)
                return;
            var modelPath = item_info.model;
            if (modelPath == "")
                return;
            mOwner.SwitchModel(modelPath, DefaultWeaponBone);
        }

        public void UpdateWeapon(ItemStorageType type)
        {
            var item_db = DBManager.GetInstance().GetDB<DBItem>();
            if (item_db == null)
            {
                Debug.LogError("No item database!");
                return;
            }
            // Slot 0 of the group holds the weapon item.
            const ushort index = 0;
            var group = ItemManager.GetInstance().GetGroup(type);
            if (group == null || group.Length == 0)
                return;
            var group_data = group[index];
            if (group_data == null)
                return;
            var item_info = item_db.GetItemInfoByID(group_data.type_idx);
            if (item_info == null)
                return;
            var modelPath = item_info.model;
            if (modelPath == "" || item_info.bind_bone == "")
                return;

            mOwner.SwitchWeapon(modelPath, item_info.bind_bone);
        }
        void UpdateWeapon()
        {
            UpdateWeapon(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
        }

        /// <summary>
        /// Shared callback for item moves and position swaps. For example, moving character
        /// equipment slot 0 into the inventory restores the default weapon and plays the unequip
        /// sound.
        /// </summary>
        void ItemChanged(ItemStorageType src_group, ushort src_index, ItemStorageType dst_group, ushort dst_index)
        {
            // An item arriving in the inventory is treated as taken off.
            if(dst_group == ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM)
            {
                if (src_group == ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT)
                {
                    // Slot 1 restores the default body and slot 0 the default weapon; any other
                    // slot only plays the sound.
                    if (src_index == 1)
                    {
                        SwitchDefaultModel();
                    }
                    else if (src_index == 0)
                    {
                        mOwner.SwitchWeapon(DefaultWeapon, DefaultWeaponBone);
                    }
					// Resources.Load gives null when the clip is absent, and then no sound plays.
					AudioClip clip =  Resources.Load ("ui/sound/tuoxiazhuangbei") as AudioClip ;
					if(clip != null)	
					{
						NGUITools.PlaySound (clip);
					}
                }
                // Pet equipment changes only play a sound and never touch the actor's model.
                if (src_group == ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT)
                {
                    AudioClip clip = Resources.Load("ui/sound/tuoxiazhuangbei") as AudioClip;
                    if (clip != null)
                    {
                        NGUITools.PlaySound(clip);
                    }
                }
            }
            else if(dst_group == ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT)
            {//wear
                // Any index other than 1 reapplies the weapon from slot 0. For example, equipping
                // into slot 3 calls UpdateWeapon, which reads slot 0, not slot 3.
                if(dst_index == 1)
                {
                    UpdateModel();
                }
                else
                {
                    UpdateWeapon();
                }

				AudioClip clip =  Resources.Load ("ui/sound/chuangzhuangbei") as AudioClip ;
				if(clip != null)	
				{
					NGUITools.PlaySound (clip);
				}
            }
            else if (dst_group == ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT)
            {//wear
                // As on the unequip side, pet slots only get the sound.
                AudioClip clip = Resources.Load("ui/sound/chuangzhuangbei") as AudioClip;
                if (clip != null)
                {
                    NGUITools.PlaySound(clip);
                }
            }
        }

        void ItemList(ItemStorageType group, ushort page)
        {
            // A page property change on the character equipment group reloads both the body and
            // the weapon from slots 1 and 0; other groups are ignored.
            if(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT == group)
            {
                UpdateModel();
                UpdateWeapon();
            }
        }
    }
}

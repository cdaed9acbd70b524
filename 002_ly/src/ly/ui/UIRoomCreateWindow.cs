/*
 * Builds a list of sequence-type instances from DBInstance and lets the player start a GVE team
 * for one of them. ResetUI clones a template row for each instance and fills in its name, level
 * and up to three reward icons. It also shows how many reward runs are left, which is 5 minus
 * gve_reward_times, floored at zero. Clicking a row checks the player's level and asks for
 * confirmation when no rewards remain, then sends ReqGVEGroupCreate. When CE_GVE_TEAMINFO is
 * raised, this window hides and UIRoomWindow is shown in its place.
 */
using UnityEngine;
using System.Collections.Generic;
using static zenvodor.protocol.c2ss;
using zenvodor.app.item;
using ly;

namespace ly.ui
{
    public class UIRoomCreateWindow : UIBaseWindow
    {
        /// <summary>
        /// Grid that lays out the cloned rows; ResetUI calls Reposition once all rows are added.
        /// </summary>
        private UIGrid mItemListGrid = null;
        private UIImageButton mCloseBtn = null;
        private UILabel mRemainRewardNum = null;
        /// <summary>
        /// Template row, taken as the first child of RoomCreateGrid; every row is instantiated from
        /// it.
        /// </summary>
        private GameObject mItemObj = null;
        /// <summary>
        /// Id of the last clicked row, kept so that OnEnter can send the request for the same
        /// instance after the confirm dialog closes.
        /// </summary>
        private uint minstId = 0;
        /// <summary>
        /// Rows made by ResetUI; each rebuild destroys and clears them first so rows never pile up.
        /// </summary>
        private List<GameObject> mAllItemObjs = new List<GameObject>();
        public UIRoomCreateWindow()
            : base()
        {
            mPrefabName = "UIRoomCreateWindow";
        }
        protected override void InitUI()
        {
            base.InitUI();
            GameObject uigo = FindChild("RoomCreateGrid");
            // InitUI must run before ResetUI, because rebuilding depends on this template and the
            // grid found here.
            mItemObj = uigo.transform.GetChild(0).gameObject;
            mItemListGrid = uigo.GetComponent<UIGrid>();

            uigo = FindChild("CloseBtn");
            mCloseBtn = uigo.GetComponent<UIImageButton>();

            uigo = FindChild("RemainRewardNum");
            mRemainRewardNum = uigo.GetComponent<UILabel>();
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            mCloseBtn.mOnClickBtn = OnClickCloseBtn;
            // The actor-info subscription keeps the remaining-reward label current; the team-info
            // event is what moves this window on to the room window.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GVE_TEAMINFO, OnGVETeamInfo);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            // Unsubscribes with the same handler methods used in InitEvent, so the window stops
            // reacting once it is torn down.
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GVE_TEAMINFO, OnGVETeamInfo);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);
            mCloseBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();

            DBInstance db = DBManager.GetInstance().GetDB<DBInstance>();
            if (null == db)
            {
                return;
            }
            int i, count;
            // Rows are destroyed immediately rather than at frame end, so the old rows are already
            // gone when Reposition runs later in this method.
            for (i = 0, count = mAllItemObjs.Count; i < count; ++i)
            {
                Main.DestroyObjImmediate(mAllItemObjs[i]);
            }
            mAllItemObjs.Clear();

            // Only GVE-type (sequence) instances are listed. Each row's name is its instance id, and the
            // button Param carries the same id for OnClickItemBtn.
            List<DBInstance.Instance> DBInstances = db.GetInstancesByType((int)zenvodor.app.scene.InstanceRuleType.IRT_SEQUENCE);
            foreach (DBInstance.Instance inst in DBInstances)
            {
                GameObject go = (GameObject)UnityEngine.Object.Instantiate(mItemObj);
                Transform gtf = go.transform;
                // Parenting to the template's parent puts the clone under the grid, and its scale
                // is copied from the template.
                gtf.parent = mItemObj.transform.parent;
                gtf.localPosition = Vector3.one;
                gtf.localRotation = Quaternion.Euler(0f, 0f, 0f);
                gtf.localScale = mItemObj.transform.localScale;
                go.name = inst.mID.ToString();
                go.SetActive(true);

                UIImageButton btn = go.GetComponent<UIImageButton>();
                btn.mOnClickBtnEx = OnClickItemBtn;
                btn.Param = inst.mID;

                GameObject nameGo = gtf.FindChild("InstanceName").gameObject;
                UILabel nameLabel = nameGo.GetComponent<UILabel>();
                nameLabel.text = inst.mName;

                GameObject lvGo = gtf.FindChild("InstanceLevel").gameObject;
                UILabel lvLabel = lvGo.GetComponent<UILabel>();
                lvLabel.text = inst.mLevel.ToString();

                TaskManager.GetInstance().GetHardTimes(inst.mHards[0].mHardTimesIndex);

                Transform p = gtf.FindChild("InstanceReward");
                int j = 0;
                GameObject itemObj;
                // Reward ids come only from the first difficulty entry, so mHards must have at
                // least one element; ids beyond the third are ignored.
                foreach (uint id in inst.mHards[0].itemTypeIds)
                {
                    if (j >= 3)
                    {
                        break;
                    }

                    string path = string.Format("Reward{0}", j);
                    Transform rewardTf = p.FindChild(path);
                    // A missing Reward slot is skipped, but j still advances, so the next id goes
                    // to the next slot.
                    if (null != rewardTf)
                    {
                        itemObj = rewardTf.gameObject;
                        UIButton rewardbtn = itemObj.GetComponent<UIButton>();
                        rewardbtn.Param = id;
                        rewardbtn.mOnClickBtnEx = OnClickRewardBtn;
                        itemObj.SetActive(true);
                        UITexture uit = itemObj.GetComponentInChildren<UITexture>();
                        ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(id);
                        // A slot with no item info or no texture is hidden rather than left with a
                        // stale icon.
                        if (null != info && null != uit)
                        {
                            ItemManager.GetInstance().GetItemIcon(uit, info.icon);
                        }
                        else
                        {
                            itemObj.SetActive(false);
                        }
                    }
                    ++j;
                }
                // Hides the unused slots, so with two reward ids Reward2 is hidden; here the slot
                // object must exist, since the FindChild result is not checked.
                for (; j < 3; ++j)
                {
                    string path = string.Format("Reward{0}", j);

                    itemObj = p.FindChild(path).gameObject;
                    itemObj.SetActive(false);
                }
                mAllItemObjs.Add(go);
            }
            mItemListGrid.Reposition();

            byte num = 0;
            // Example: 3 runs used gives 2 remaining, while 7 used gives 0, because the comparison
            // happens before subtracting and the byte cannot wrap.
            if (5 > DBActor.LocalActorInfo.gve_reward_times)
                num = (byte)(5 - DBActor.LocalActorInfo.gve_reward_times);
            mRemainRewardNum.text = string.Format("剩余奖励次数：{0}", num);
        }
        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void HideUI()
        {
            base.HideUI();

        }

        /// <summary>
        /// Repeats ResetUI's remaining-reward calculation whenever the actor's base info changes.
        /// </summary>
        private void OnActorInfoUpdate(CEventBaseArgs kArgs)
        {
            byte num = 0;
            if (5 > DBActor.LocalActorInfo.gve_reward_times)
                num = (byte)(5 - DBActor.LocalActorInfo.gve_reward_times);
            mRemainRewardNum.text = string.Format("剩余奖励次数：{0}", num);
        }

        private void OnClickItemBtn(UIImageButton btn)
        {
            minstId = (uint)btn.Param;
            DBInstance db = DBManager.GetInstance().GetDB<DBInstance>();
            if (null == db)
            {
                return;
            }

            DBInstance.Instance Inst = db.GetInstance(minstId);
            // The level check comes before the reward check, so an under-level player is refused
            // even when no rewards are left.
            if (DBActor.LocalActorInfo.level < Inst.mLevel)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("等级不够，暂时不能进入");
                return;
            }

            byte num = 0;
            if (5 > DBActor.LocalActorInfo.gve_reward_times)
                num = (byte)(5 - DBActor.LocalActorInfo.gve_reward_times);

            // When no rewards are left, the request is not sent straight away; confirming the
            // dialog calls OnEnter, which uses the stored minstId, and cancel does nothing.
            if (num <= 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("今天已挑战5次,此次进入副本将不会获得奖励，确定进入吗？", OnEnter, null);
                return;
            }

            RequesetCreateTeam(minstId);
        }

        private void OnEnter(object param)
        {
            RequesetCreateTeam(minstId);
        }

        /// <summary>
        /// Opens the item popup for this reward, anchored to the button; the anchor size is the
        /// BoxCollider size scaled by localScale, or the unit cube if there is no collider.
        /// </summary>
        private void OnClickRewardBtn(UIButton btn)
        {
            uint id = (uint)btn.Param;

            Vector3 ColliderSize = new Vector3(1.0f, 1.0f, 1.0f);
            BoxCollider box = btn.GetComponent<BoxCollider>();
            if (null != box)
            {
                ColliderSize = box.size;
            }

            UIPropPopUpDlg dlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            if (null != dlg)
            {
                dlg.Param.group = 0;
                dlg.Param.id = id;
                dlg.Param.index = 0;
                dlg.CallerPos = btn.transform.position;
                dlg.CallerSize = Vector3.Scale(btn.transform.localScale, ColliderSize);
                dlg.ShowCommon();
            }
        }

        private void OnClickCloseBtn()
        {
            Hide();
        }

        /// <summary>
        /// Reuses an open UIRoomWindow or creates one, and hides this window only if a room window
        /// was actually obtained.
        /// </summary>
        private void OnGVETeamInfo(CEventBaseArgs args)
        {
            UIBaseWindow window = UIManager.GetInstance().GetWindow("UIRoomWindow");
            if (null == window)
            {
                window = UIManager.GetInstance().CreateWindow("UIRoomWindow");
            }
            if (null != window)
            {
                Hide();
                window.Show();
            }
        }

        /// <summary>
        /// Only serializes and sends the request; this window changes only once CE_GVE_TEAMINFO is
        /// raised.
        /// </summary>
        private void RequesetCreateTeam(uint instId)
        {
            ReqGVEGroupCreate pCreateReq = new ReqGVEGroupCreate();
            pCreateReq.bind_instance_scene_type_idx = instId;

            byte[] data = pCreateReq.ToBin();
            Net.NetClient.GetInstance().SendData(data);
        }

    }
}

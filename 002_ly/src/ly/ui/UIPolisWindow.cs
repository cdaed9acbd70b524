/*
 * Drives a window that lists ten polis buildings. The selected building's rank, stars, rewards,
 * costs, attribute slots and a rotatable 3D model are shown for it. InitUI builds the list items,
 * star slots and attribute labels from the prefab, and must run before InitEvent. InitEvent wires
 * the buttons and the PolisManager and DBActor callbacks, selects building 1, requests polis info
 * and then renders the info PolisManager already holds. Building data comes from PolisManager
 * lookups, and the player's stuff, silver and level come from DBActor.LocalActorInfo. Server
 * notifications for polis info, income drawn and building level up, plus player-info changes,
 * re-run the refresh methods, and UnInitEvent removes the handlers InitEvent added.
 */
using System;

using UnityEngine;
using zenvodor.data;
using zenvodor.app.polis;

namespace ly.ui
{
    public class UIPolisWindow : UIGuideWindow
    {
        public Color ColorNormal = new Color(0, 0, 0);
        public Color ColorDisable = new Color(0.34f, 0.34f, 0.34f);


        public const int BuildAmountPerPage = 5; // 每页5个建筑
        public const int PageAmount = 2;             // 共2页

        /// <summary>
        /// Items per scroll page of the building list. UpdateBuildingCount divides the visible
        /// building count by it and rounds up, so 7 buildings give 2 pages.
        /// </summary>
        public const int ItemCountPerPage = 6;

        public string BuildingItemNormal = "小圆";
        public string BuildingItemSelect = "SkillPicked";

        /// <summary>
        /// Sprite names applied by ShowBuildingInfo: StarNormal for earned stars, StarGray for the
        /// remaining slots.
        /// </summary>
        public String StarNormal = "fengmoqiu_liang";
        public string StarGray = "fengmoqiu_an";

        /// <summary>
        /// Eleven entries with NGUI color markup, where [0191c9] opens a color and [-] closes it.
        /// Entry 0 is empty so that entries 1 to 10 line up with the 1-based building indices used
        /// throughout this class.
        /// </summary>
        public string[] NonActiveDes =
        {
            "",                                                                                   // 
            "城邦基础建筑，提升玩家的[0191c9]生命[-]、[0191c9]绝攻[-]、[0191c9]绝防[-]、[0191c9]闪避[-]等属性（每阶提升一种属性）",                      // 建造中心
	        "提升主角的[0191c9]力量[-]、[0191c9]坚韧[-]、[0191c9]法防[-]、[0191c9]绝攻[-]和[0191c9]暴击[-]属性，适合[0191c9]巨斧[-]和[0191c9]剑士[-]", 				    // 聚魂台
	        "提升主角的[0191c9]绝技[-]、[0191c9]破甲[-]、[0191c9]物防[-]、[0191c9]法攻[-]和[0191c9]闪避[-]属性，适合[0191c9]游侠[-]和[0191c9]法师[-]", 				    // 金铭塔
	        "提升主角的[0191c9]智力[-]、[0191c9]格挡[-]、[0191c9]绝防[-]、[0191c9]物攻[-]和[0191c9]命中[-]，适合[0191c9]游侠[-]和[0191c9]法师[-]", 				    // 玄灵井
	        "提升主角的[0191c9]坚韧[-]、[0191c9]法攻[-]、[0191c9]法防[-]、[0191c9]智力[-]、[0191c9]绝技[-]，对[0191c9]法师[-]的[0191c9]战力[-]有较大提升",                                // 抗灵柱
	        "提升主角的[0191c9]格挡[-]、[0191c9]物攻[-]、[0191c9]物防[-]、[0191c9]力量[-]、[0191c9]生命[-]，对[0191c9]巨斧[-]、[0191c9]剑士[-]和[0191c9]游侠[-]的[0191c9]战力[-]都有较大提升", // 擎天陷
	        "提升主角的[0191c9]力量[-]、[0191c9]坚韧[-]、[0191c9]破甲[-]、[0191c9]闪避[-]、[0191c9]绝技[-]", 				                           // 点穴台
	        "提升主角的[0191c9]智力[-]、[0191c9]暴击[-]、[0191c9]格挡[-]、[0191c9]命中[-]、[0191c9]生命[-]", 					                           // 聚灵碑
	        "提升主角的[0191c9]格挡[-]、[0191c9]力量[-]、[0191c9]破甲[-]、[0191c9]生命[-]、[0191c9]闪避[-]", 				                           // 练魂池
	        "提升主角的[0191c9]坚韧[-]、[0191c9]智力[-]、[0191c9]暴击[-]、[0191c9]绝技[-]、[0191c9]命中[-]" 					                           // 封灵鼎
        };

        // 常驻
        public UIImageButton ButtonRight;
        /// <summary>
        /// ButtonLeft and ButtonRight step the selection down or up by one. ShowBuildingInfo
        /// disables them at building 1 and building 10.
        /// </summary>
        public UIImageButton ButtonLeft;
        /// <summary>
        /// ShowBuildingInfo switches its label between activate, rank up and level up, and hides
        /// the button at max rank. Its click handler re-checks the costs in mReward before sending
        /// a request.
        /// </summary>
        public UIImageButton ButtonCommon;          // 建筑操作按钮
        public UIImageButton ButtonClose;
        /// <summary>
        /// Enabled only while the polis info reports a positive haved_draw_income_count;
        /// OnNotifyPolisInfo and OnDrawIncome both apply that rule.
        /// </summary>
        public UIImageButton ButtonDraw;

        public UIButton      ButtonHelp;

        public UILabel LabelCommon;
        public UILabel LabelDraw;

        public UILabel LabelPolisName;
        public UILabel LabelClassReward;
        public UILabel LabelCurReward;
        public UILabel LabelMySilver = null;
        public UILabel LabelMyStuff = null;
        public UILabel LabelNeedStuff;
        public UILabel LabelStarReward;
        public UILabel LabelStatus;
        public UILabel LabelDes;
        public UILabel LabelDetail;

        public UIAutoHide AutoHide;

        /// <summary>
        /// PanelLabels0 holds the reward and cost labels for an active building below max rank.
        /// PanelLabels1 holds the description for a locked or max-rank building. ShowBuildingInfo
        /// shows exactly one of the two in each of its branches.
        /// </summary>
        public Transform PanelLabels0;
        public Transform PanelLabels1;
        public Transform PanelDetail;
        public Transform PanelHelp;
        public Transform PanelStar;

        /// <summary>
        /// One of the ten star slots under PanelStars. The sprite swaps between the lit and gray
        /// names, and the object of us (a fire animation) is active only for earned stars.
        /// </summary>
        public class StarItem
        {
            public Transform Root;
            public UISprite  sprite;
            public UISpriteAnimation us;
        }
        

        /// <summary>
        /// Grid that parents the cloned building items. The udo scroll panel below receives the
        /// page count from UpdateBuildingCount.
        /// </summary>
        public UIGrid TableBuilding;
        public UIMyScrollPanel udo = null;

        /// <summary>
        /// Template row found in InitUI. It is cloned ten times and then deactivated rather than
        /// destroyed.
        /// </summary>
        private GameObject BuildGameObject = null;

        // 预览用--------
        private UIPreviewTexture Preview;
        private UIPreviewWindow PreviewWindow;
        // -------------
        private UITexture TextureBack;

        /// <summary>
        /// MonsterObject is the preview model of the selected building. MonsterRoot is a
        /// scene-level parent whose scale is set per building before the model is attached.
        /// </summary>
        private GameObject MonsterObject = null;
        private GameObject MonsterRoot = null;

        /// <summary>
        /// Uses the Root, udo, us, effect, tex and label members of ItemManager.ItemElem for one
        /// row of the building list.
        /// </summary>
        public class BuildItem: ItemManager.ItemElem
        {
  
        }
        /// <summary>
        /// Slots 1 to 10 hold the items made in InitUI. Slot 0 stays null, so any lookup with index
        /// 0 falls through the null checks that guard mBuildings access.
        /// </summary>
        private BuildItem[] mBuildings = new BuildItem[11];
        /// <summary>
        /// Frame for the current building. The only thing wired to it here is its drag callback,
        /// which rotates the preview model.
        /// </summary>
        private ItemManager.ItemElem mThisBuilding = new ItemManager.ItemElem();
        /// <summary>
        /// Ten star slots, indexed 0 to 9. A building with Star n lights slots 0 to n-1.
        /// </summary>
        private StarItem[] mStarItems = new StarItem[10];

        /// <summary>
        /// Starts at 0, which matches no building slot. Because of this, the first OnClickBuilding
        /// call in InitEvent (for building 1) is not skipped by the same-index check.
        /// </summary>
        private int mCurBuildingIndex = 0;
        private int mPreBuildingIndex = 0;
        
        /// <summary>
        /// Reward and cost data of the building last shown by ShowBuildingInfo. OnClickCommonButton
        /// tests its required_* fields, so it has to be reloaded whenever the selection changes.
        /// </summary>
        private BuildingRewardInfo mReward = new BuildingRewardInfo();

        /// <summary>
        /// Five attribute name and value label pairs. OnClickThisBuilding writes slot i of both
        /// arrays from attribute i of the building.
        /// </summary>
        private UILabel[] mAuraNames = new UILabel[5];
        private UILabel[] mAuraValues = new UILabel[5];

        public UIPolisWindow()
        {
            mPrefabName = "UIPolisWindow";
        }

        // 初始化UI元素
        protected override void InitUI()
        {
            base.InitUI();

            if (true)
            {
                // 加载右键按钮控件
                Transform tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/ButtonRight");
                // A missing child leaves the button field null. InitEvent and UnInitEvent check
                // each button for null before touching its click event.
                if (null != tf)
                {
                    ButtonRight = tf.GetComponent<UIImageButton>();
                }

                // 加载左键按钮控件
                tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/ButtonLeft");
                if (null != tf)
                {
                    ButtonLeft = tf.GetComponent<UIImageButton>();
                }

                // 加载通用按钮
                tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/ButtonCommon");
                if (null != tf)
                {
                    ButtonCommon = tf.GetComponent<UIImageButton>();
                    // LabelCommon is the first UILabel under the button; ShowBuildingInfo rewrites
                    // its text for each building state.
                    LabelCommon = tf.GetComponentInChildren<UILabel>();
                }

                // The FindChild results here are used without a null check, so the prefab must
                // contain TextureBack, ButtonHelp, PanelHelp and CameraPreview.
                TextureBack = FindChild("TextureBack").GetComponent<UITexture>();
                ItemManager.GetInstance().GetItemIcon(TextureBack, "yuanxingjianbian");

                // 加载关闭按钮控件
                tf = mUIObject.transform.Find("Panel/ButtonClose");
                if (null != tf)
                {
                    ButtonClose = tf.GetComponent<UIImageButton>();
                }

                // 加载一键收取按钮
                tf = mUIObject.transform.Find("Panel/ButtonDraw");
                if (null != tf)
                {
                    ButtonDraw = tf.GetComponent<UIImageButton>();
                    LabelDraw = tf.GetComponentInChildren<UILabel>();
                }



                // 加载帮助按钮
                ButtonHelp = FindChild("ButtonHelp").transform.GetComponent<UIButton>();
                PanelHelp = FindChild("PanelHelp").transform;
                AutoHide = PanelHelp.GetComponent<UIAutoHide>();
                // The help panel starts hidden. OnClickHelp toggles it, and OnAutoHide closes it
                // on a selection outside the help button.
                PanelHelp.gameObject.SetActive(false);


                // 加载预览相机 加载预览组件
                tf = FindChild("CameraPreview").transform;
                // UnInitUI destroys Preview.mGameObject when the window is torn down.
                Preview = tf.GetComponent<UIPreviewTexture>();
                PreviewWindow = tf.GetComponent<UIPreviewWindow>();

                // 等级奖励
                PanelLabels0 = mUIObject.transform.Find("Panel/PanelBuildingBottom/PanelLabels0");
                if (null != PanelLabels0)
                {
                    tf = PanelLabels0.Find("LabelClassReward");
                    if (null != tf)
                    {
                        LabelClassReward = tf.GetComponent<UILabel>();
                    }

                    tf = PanelLabels0.Find("LabelCurReward");
                    if (null != tf)
                    {
                        LabelCurReward = tf.GetComponent<UILabel>();
                    }

                    tf = PanelLabels0.Find("LabelNeedStuff");
                    if (null != tf)
                    {
                        LabelNeedStuff = tf.GetComponent<UILabel>();
                    }

                    tf = PanelLabels0.Find("LabelStarReward");
                    if (null != tf)
                    {
                        LabelStarReward = tf.GetComponent<UILabel>();
                    }

                }

                tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/LabelStatus");
                if (null != tf)
                {
                    LabelStatus = tf.GetComponent<UILabel>();
                }

                PanelLabels1 = mUIObject.transform.Find("Panel/PanelBuildingBottom/PanelLabels1");
                if (null != PanelLabels1)
                {
                    tf = PanelLabels1.Find("LabelDes");
                    if (null != tf)
                    {
                        LabelDes = tf.GetComponent<UILabel>();
                    }
                }

                // 属性增益
                PanelDetail = mUIObject.transform.Find("Panel/PanelBuildingBottom/PanelDetail");
                if (null != PanelDetail)
                {
                    // LabelDetail is the first UILabel found under PanelDetail. The per-slot
                    // labels are collected separately in the loop below.
                    LabelDetail = PanelDetail.GetComponentInChildren<UILabel>();
                }

                // 建筑星级
                PanelStar = mUIObject.transform.Find("Panel/PanelBuildingBottom/PanelStars");

                // 我的金钱
                tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/LabelMySilver");
                if (null != tf)
                {
                    LabelMySilver = tf.GetComponent<UILabel>();
                }

                // 我的资源
                tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/LabelMyStuff");
                if (null != tf)
                {
                    LabelMyStuff = tf.GetComponent<UILabel>();
                }

                // 封魔等级
                tf = mUIObject.transform.Find("Panel/PanelBuildingTop/LabelPolisName");
                if (null != tf)
                {
                    LabelPolisName = tf.GetComponent<UILabel>();
                }

                // 星星列表
                for (int i = 0; i < 10; ++i)
                {
                    // Slots are named Star0 to Star9, each with a Star sprite child and a Fire
                    // animation child. A missing slot leaves sprite and us null, but
                    // ShowBuildingInfo dereferences both for all ten slots.
                    mStarItems[i] = new StarItem();
                    mStarItems[i].Root = mUIObject.transform.Find("Panel/PanelBuildingBottom/PanelStars/Star" + i);
                    if (null != mStarItems[i].Root)
                    {
                        mStarItems[i].sprite = mStarItems[i].Root.Find("Star").GetComponent<UISprite>();
                        mStarItems[i].us = mStarItems[i].Root.Find("Fire").GetComponent<UISpriteAnimation>();
                    }
                }

                // 五维属性
                for (int i = 0; i < 5; ++i)
                {
                    // Name labels are LabelAuraName0 to LabelAuraName4, and value labels are
                    // Label0 to Label4.
                    tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/PanelDetail/LabelAuraName" + i);
                    if (null != tf)
                    {
                        mAuraNames[i] = tf.GetComponent<UILabel>();
                    }

                    tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/PanelDetail/Label" + i);
                    if (null != tf)
                    {
                        mAuraValues[i] = tf.GetComponent<UILabel>();
                    }
                }

                // 加载当前建筑框
                tf = mUIObject.transform.Find("Panel/PanelBuildingBottom/UIBagItem");
                if (null != tf)
                {
                    // udo is used without a null check, so this frame must carry a UIMyDragObject.
                    // Dragging it rotates the preview model through OnDrag.
                    mThisBuilding.udo = tf.GetComponent<UIMyDragObject>();
                    mThisBuilding.us = tf.GetComponentInChildren<UISprite>();
                    mThisBuilding.tex = tf.GetComponentInChildren<UITexture>();
                    mThisBuilding.label = tf.GetComponentInChildren<UILabel>();

                    mThisBuilding.udo.OnDragCallBack += OnDrag;
                }

                // 加载建筑列表
                tf = mUIObject.transform.Find("Panel/PanelBuildingTop/PanelView/Table");
                TableBuilding = tf.GetComponent<UIGrid>();
                udo = tf.GetComponent<UIMyScrollPanel>();

                BuildGameObject = mUIObject.transform.Find("Panel/PanelBuildingTop/PanelView/Table/Item").gameObject;
                // 预先加载10个建筑元素
                UInt16 Idx = 1;

                // Idx is the 1-based building slot: clone i goes to mBuildings[i + 1], so clones
                // Item0 to Item9 fill slots 1 to 10.
                for (int i = 0; i < 10; ++i)
                {
                    GameObject newGameObject = Instantiate(BuildGameObject) as GameObject;
                    if (null != newGameObject)
                    {
                        newGameObject.name = "Item" + i;
                        newGameObject.transform.parent = TableBuilding.transform;
                        newGameObject.transform.localScale = Vector3.one;
                        Vector3 newLocalPosition = Vector3.zero;
                        // Clones sit at z = -1 inside the grid; the grid's Reposition call below
                        // arranges them.
                        newLocalPosition.z = -1;
                        newGameObject.transform.localPosition = newLocalPosition;
                        newGameObject.layer = LayerMask.NameToLayer("UI");

                        // 必须关闭默认的Panel， 否则 mask会造成影响
                        UIPanel ogpanel = newGameObject.GetComponent<UIPanel>();
                        if (null != ogpanel)
                        {
                            Destroy(ogpanel);
                        }

                        mBuildings[Idx] = new BuildItem();
                        mBuildings[Idx].Root = newGameObject.transform;
                        mBuildings[Idx].udo = newGameObject.GetComponent<UIMyDragObject>();
                        mBuildings[Idx].us = newGameObject.transform.Find("Sprite").GetComponent<UISprite>();
                        // The level-up effect starts disabled and hidden. OnBuildLevelUp restarts
                        // it, and OnFinishPlay hides it again when the animation ends.
                        mBuildings[Idx].effect = newGameObject.transform.Find("SpriteEffect").GetComponent<UISpriteAnimation>();
                        mBuildings[Idx].effect.OnFinishCallback += OnFinishPlay;
                        mBuildings[Idx].effect.enabled = false;
                        mBuildings[Idx].effect.gameObject.SetActive(false);
                        mBuildings[Idx].tex = newGameObject.GetComponentInChildren<UITexture>();
                        mBuildings[Idx].label = newGameObject.GetComponentInChildren<UILabel>();

                        if (null != mBuildings[Idx].udo)
                        {
                            // Every item starts locked, with the id GetBuildingID returns for its
                            // index with 1u and 0u. UpdateBuilding later sets locked from the
                            // polis info and, for built slots, replaces the id with the built
                            // entry.
                            mBuildings[Idx].udo.Param.index = Idx;
                            mBuildings[Idx].udo.Param.locked = true;
                            mBuildings[Idx].udo.Param.id = PolisManager.GetInstance().GetBuildingID(Idx, 1u, 0u);
                        }
                    }

                    ++Idx;
                    // Idx reaches 11 only after the tenth clone, when the loop is ending anyway,
                    // so no write goes past slot 10 of the 11-slot array.
                    if (Idx > 10)
                    {
                        break;
                    }
                }
                // Hiding the template keeps it out of the grid layout while it stays available.
                BuildGameObject.SetActive(false);

                // Reposition runs after all clones are parented so the grid lays them out in one
                // pass.
                TableBuilding.repositionNow = true;
                TableBuilding.Reposition();

                // 预加载模型节点
                MonsterRoot = new GameObject("MonsterRoot");
                MonsterRoot.transform.position = Vector3.zero;
            }
        }

        // 初始化事件
        protected override void InitEvent()
        {
            base.InitEvent();

            if (true)
            {
                if (null != ButtonClose)
                {
                    ButtonClose.mOnClickBtn += OnClickCloseButton;
                }

                if (null != ButtonLeft)
                {
                    ButtonLeft.mOnClickBtn += OnClickLeftButton;
                }

                if (null != ButtonRight)
                {
                    ButtonRight.mOnClickBtn += OnClickRightButton;
                }

                if (null != ButtonCommon)
                {
                    ButtonCommon.mOnClickBtn += OnClickCommonButton;
                }

                if (null != ButtonDraw)
                {
                    ButtonDraw.mOnClickBtn += OnClickDrawButton;
                }
                
                if (null != ButtonHelp)
                {
                    ButtonHelp.mOnClickBtn += OnClickHelp; 
                }

                // AutoHide is used without a null check, so PanelHelp must carry a UIAutoHide.
                AutoHide.OnSelectedCallback += OnAutoHide;

                // 注册酋邦信息返回
                PolisManager.GetInstance().NotifyPolisInfoCallback += OnNotifyPolisInfo;

                // 注册领取收益成功
                PolisManager.GetInstance().DrawPolisIncomeCallback += OnDrawIncome;

                // 注册建筑升级成功
                PolisManager.GetInstance().BuildingLevelUpCallback += OnBuildLevelUp;

                // 注册 角色信息修改
                DBActor dbActor = DBManager.GetInstance().GetDB<DBActor>();
                if (null != dbActor)
                {
                    DBActor.OnPlayerInfoCallback += OnPlayerInfoChange;
                    dbActor.OnPlayerInfoModifyCallback += OnPlayerInfoChange;
                }

                for (Int32 Idx = 1; Idx <= 10; ++Idx)
                {
                    if (null != mBuildings[Idx])
                    {
                        if (null != mBuildings[Idx].udo)
                        {
                            mBuildings[Idx].udo.OnClickCallBack += OnClickBuilding;
                        }
                    }
                }

                // Selecting building 1 here shows it in the locked state InitUI gave every item.
                // OnNotifyPolisInfo below then re-runs UpdateBuilding for all slots and
                // ShowBuildingInfo for this one, using the polis info already held.
                if (null != mBuildings[1])
                {
                    OnClickBuilding(mBuildings[1].udo);
                }

                // The callbacks are registered above so the reply reaches OnNotifyPolisInfo. The
                // direct call below renders the info PolisManager already holds.
                PolisManager.SendReqPolisInfo();

                OnNotifyPolisInfo();
            }
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();

            if (null != Preview)
            {
                // Preview.mGameObject is destroyed here, and the preview model through
                // DestroyMonster below.
                DestroyObject(Preview.mGameObject);
            }

            // 清理场景模型
            DestroyMonster();
        }

        protected override void UnInitEvent()
        {
            // Removes the handlers InitEvent added, with the same null checks on each button.
            base.UnInitEvent();

            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn -= OnClickCloseButton;
            }

            if (null != ButtonLeft)
            {
                ButtonLeft.mOnClickBtn -= OnClickLeftButton;
            }

            if (null != ButtonRight)
            {
                ButtonRight.mOnClickBtn -= OnClickRightButton;
            }

            if (null != ButtonCommon)
            {
                ButtonCommon.mOnClickBtn -= OnClickCommonButton;
            }

            if (null != ButtonDraw)
            {
                ButtonDraw.mOnClickBtn -= OnClickDrawButton;
            }

            if (null != ButtonHelp)
            {
                ButtonHelp.mOnClickBtn -= OnClickHelp;
            }

            
            AutoHide.OnSelectedCallback -= OnAutoHide;

            PolisManager.GetInstance().NotifyPolisInfoCallback -= OnNotifyPolisInfo;

            PolisManager.GetInstance().DrawPolisIncomeCallback -= OnDrawIncome;

            PolisManager.GetInstance().BuildingLevelUpCallback -= OnBuildLevelUp;
            
            DBActor dbActor = DBManager.GetInstance().GetDB<DBActor>();
            if (null != dbActor)
            {
                DBActor.OnPlayerInfoCallback -= OnPlayerInfoChange;
                dbActor.OnPlayerInfoModifyCallback -= OnPlayerInfoChange;
            }

            for (Int32 Idx = 1; Idx <= 10; ++Idx)
            {
                if (null != mBuildings[Idx])
                {
                    if (null != mBuildings[Idx].udo)
                    {
                        mBuildings[Idx].udo.OnSelectCallBack -= OnSelectBuilding;
                        mBuildings[Idx].udo.OnClickCallBack -= OnClickBuilding;
                    }
                }
            }

            if (null != mThisBuilding && null != mThisBuilding.udo)
            {
                mThisBuilding.udo.OnClickCallBack -= OnClickThisBuilding;
            }
        }

        /// <summary>
        /// Writes the player's stuff and silver into the labels, formatted by
        /// Maths.Util.MakeItTenThousand. It then refreshes the current building and the visible
        /// item count. Every player-info change triggers it through OnPlayerInfoChange.
        /// </summary>
        protected override void ResetVar()
        {
            base.ResetVar();

            if (null != LabelMyStuff)
            {
                LabelMyStuff.text = Maths.Util.MakeItTenThousand(DBActor.LocalActorInfo.stuff);
            }

            if (null != LabelMySilver)
            {
                LabelMySilver.text = Maths.Util.MakeItTenThousand(DBActor.LocalActorInfo.silver);
            }

            UpdateCurBuilding();

            UpdateBuildingCount();
        }


        /// <summary>
        /// 拖动时旋转模型
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="delta"></param>
        protected void OnDrag(UIMyDragObject caller, Vector2 delta)
        {
            // The rotation is opposite to the horizontal drag and scaled by 0.6. For example,
            // delta.x = 10 rotates the model by -6 degrees about its own Y axis. Nothing happens
            // while no model is loaded.
            float right = -delta.x * (float)0.6;
            if (null != MonsterObject)
            {
                MonsterObject.transform.Rotate(new Vector3(0.0f, 1.0f, 0.0f), (float)right);
            }
        }

        /// <summary>
        /// 显示建筑数量
        /// </summary>
        protected void UpdateBuildingCount()
        {
            // Items 1 to Count are shown and the rest hidden. For example, Count 7 shows slots 1
            // to 7 and gives ceil(7 / 6) = 2 pages, while Count 0 hides every item and gives 0
            // pages. Slots 1 to 10 are dereferenced without checks, so InitUI must have filled all
            // of them.
            UInt32 Count = PolisManager.GetInstance().GetShowBuildingCount();
            for (UInt32 i = 1; i < mBuildings.Length; ++i)
            {
                if (i <= Count)
                {
                    mBuildings[i].Root.gameObject.SetActive(true);
                }
                else
                {
                    mBuildings[i].Root.gameObject.SetActive(false);
                }
            }

            // Repositioning after the visibility changes lets the grid pack only the active items.
            TableBuilding.repositionNow = true;
            TableBuilding.Reposition();

            udo.PageNum = Mathf.CeilToInt((float)Count / (float)ItemCountPerPage);
        }

        /// <summary>
        /// 点击关闭窗口
        /// </summary>
        protected void OnClickCloseButton()
        {
            // Hides the window and then leaves the activity scene through Game.
            Hide();

            Game.GetInstance().ExitSceneForActivity();
        }

        protected void OnClickRightButton()
        {
            NextBuilding();
        }

        protected void OnClickLeftButton()
        {
            PreviousBuilding();
        }

        /// <summary>
        /// 点击建筑操作按钮
        /// </summary>
        protected void OnClickCommonButton()
        {
            // Slot 0 is null, so the button does nothing while no building has been selected.
            if (null == mBuildings[mCurBuildingIndex] ||
                null == mBuildings[mCurBuildingIndex].udo)
            {
                return;
            }

            UInt32 BuildingID = mBuildings[mCurBuildingIndex].udo.Param.id;
            // An id of UInt32.MaxValue is treated as no building and ends the click.
            if (UInt32.MaxValue == BuildingID)
            {
                return;
            }

            PolisObjectInfo poc = PolisManager.GetInstance().GetPolisInfo();
            BuildingTypeInfo bti = PolisManager.GetInstance().GetBuildInfoByID(BuildingID);

            if (null == bti || null == poc)
            {
                return;
            }

            // Checks run in the order stuff, silver, character level, polis level, and only the
            // first one that fails shows its message. All four limits come from mReward, the data
            // ShowBuildingInfo loaded for the selected building.
            if (mReward.required_stuff > DBActor.LocalActorInfo.stuff)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((UInt32)Constant.eNotifyID.N_STUFF_NOT_ENOUGH);
                return;
            }

            if (mReward.required_silver > DBActor.LocalActorInfo.silver)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((UInt32)Constant.eNotifyID.N_SILVER_NOT_ENOUGH);
                return;
            }

            if (mReward.required_char_level > DBActor.LocalActorInfo.level)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((UInt32)Constant.eNotifyID.N_LEVEL_NOT_ENOUGH);
                return;
            }

            if (mReward.required_polis_level > poc.level)
            {
                UINotifyMessageManager.GetInstance().ShowMessage((UInt32)Constant.eNotifyID.N_POLIS_LEVEL_NOT_ENOUGH);
                return;
            }

            // Sent only after every check passes. The outcome comes back through
            // BuildingLevelUpCallback into OnBuildLevelUp.
            PolisManager.SendReqBuildingLevelup(mBuildings[mCurBuildingIndex].udo.Param.id);
        }

        protected void OnClickDrawButton()
        {
            // The result is reported through DrawPolisIncomeCallback into OnDrawIncome, which
            // re-evaluates the draw button.
            PolisManager.GetInstance().DrawIncome();
        }

        protected void OnPlayerInfoChange()
        {
            // Any player-info change reloads money labels, the current building view and the item
            // count.
            ResetVar();
        }

        /// <summary>
        /// 页码变化
        /// </summary>
        /// <param name="page"></param>
        protected void OnPageChange(UInt16 page)
        {
        }

        /// <summary>
        /// 选中下一个建筑
        /// </summary>
        protected void NextBuilding()
        {
            // Clamped to 10. At the last building the index stays 10, and OnClickBuilding returns
            // at once because that building is already current.
            Int32 index = (Int32)mCurBuildingIndex + 1;

            if (index > 10)
            {
                index = 10;
            }

            if (null != mBuildings[index])
            {
                OnClickBuilding(mBuildings[index].udo);
            }

            for (byte Idx = 0; Idx < 2; ++Idx)
            {
            }
        }

        /// <summary>
        /// 上一个建筑
        /// </summary>
        protected void PreviousBuilding()
        {
            // From index 1 (or from 0 before anything is selected) this clamps to 1.
            Int32 index = (Int32)mCurBuildingIndex - 1;

            if (index <= 0)
            {
                index = 1;
            }

            if (null != mBuildings[index])
            {
                OnClickBuilding(mBuildings[index].udo);
            }

            for (byte Idx = 0; Idx < 2; ++Idx)
            {
            }
        }

        /// <summary>
        /// 更新建筑物状态
        /// </summary>
        /// <param name="item"></param>
        protected void UpdateBuilding(ItemManager.ItemElem item)
        {
            // build_idxs is indexed by the 1-based slot, and UInt32.MaxValue there marks a slot
            // with nothing built. GetPolisInfo must return a non-null value here, because poc is
            // dereferenced without a check.
            PolisObjectInfo poc = PolisManager.GetInstance().GetPolisInfo();

            if (null != item && null != item.udo)
            {
                // 判断是否已经激活
                if (UInt32.MaxValue == poc.build_idxs[item.udo.Param.index])
                {
                    // A locked slot keeps its initial id and shows the building name in gray (NGUI
                    // color 999999).
                    item.udo.Param.locked = true;
                    BuildingTypeInfo bti = PolisManager.GetInstance().GetBuildInfoByID(item.udo.Param.id);
                    if (null != bti)
                    {
                        if (null != item.label)
                        {
                            item.label.text = "[999999]" + bti.name + "[-]";
                        }

                        ItemManager.GetInstance().GetItemIcon(item.tex, bti.icon);
                    }
                }
                else
                {
                    // An active slot takes its id from build_idxs, so later status, reward, model
                    // and detail lookups use the built entry instead of the initial one.
                    item.udo.Param.locked = false;
                    item.udo.Param.id = poc.build_idxs[item.udo.Param.index];

                    BuildingTypeInfo bti = PolisManager.GetInstance().GetBuildInfoByID(poc.build_idxs[item.udo.Param.index]);

                    if (null != bti)
                    {
                        ItemManager.GetInstance().GetItemIcon(item.tex, bti.icon);
                        if (null != item.label)
                        {
                            item.label.text = bti.name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 当点击右下角的某个建筑时
        /// </summary>
        /// <param name="caller"></param>
        protected void OnSelectBuilding(UIMyDragObject caller, bool value)
        {
        }

        protected void DestroyMonster()
        {
            if (null != MonsterObject)
            {
                // Destroy is followed by clearing the field, so OnDrag and later calls see no
                // model.
                Destroy(MonsterObject);
                MonsterObject = null;
            }
        }

        protected void OnClickBuilding(UIMyDragObject caller)
        {
            // Clicking the current building again does nothing, so its panel and model are not
            // rebuilt.
            if (caller.Param.index == mCurBuildingIndex)
            {
                return;
            }
            

            // ShowBuildingInfo runs before the model checks. The selection, arrows and panels
            // therefore update even for a building without a model.
            ShowBuildingInfo(caller);

            BuildingTypeInfo info = PolisManager.GetInstance().GetBuildInfoByID(caller.Param.id);
            if (null == info)
            {
                return;
            }
            // A model_id of 0 or an empty prefab name means no model. DestroyMonster is only
            // reached after these checks, so the previous model stays on screen in those cases.
            if (0 == info.model_id)
            {
                return;
            }

            string ModelName = Game.GetInstance().MainInterface.GetPrefabName(info.model_id);
            if ("" == ModelName)
            {
                return;
            }

            DestroyMonster();

            bool bInner = true;
            // The model is created at a fixed world position, with its yaw taken from info.rotate.
            MonsterObject = Game.GetInstance().MainInterface.CreateActor(null, ModelName, new Vector3(29.53f, 3.23f, 5.5f), Quaternion.Euler(0.0f, info.rotate, 0.0f), ref bInner, null);

            // Assigning parent keeps the world transform, so the local scale is reset to OldScale
            // afterwards, which makes the world scale OldScale times info.scale. For example,
            // OldScale 1 and info.scale 2 give a model twice its created size.
            Vector3 OldScale = MonsterObject.transform.localScale;
            
            MonsterRoot.transform.localScale = new Vector3(info.scale, info.scale, info.scale);
            MonsterObject.transform.parent = MonsterRoot.transform;
            MonsterObject.transform.localRotation = Quaternion.Euler(0.0f, info.rotate, 0.0f);
            
            MonsterObject.transform.localScale = OldScale;
        }
        protected void ShowBuildingInfo(UIMyDragObject caller)
        {
            // A null caller leaves the selection and every panel unchanged.
            if (null == caller)
            {
                return;
            }

            // The index changes before the info lookup, so the selection and arrow states update
            // even when no building info is found.
            mPreBuildingIndex = mCurBuildingIndex;
            mCurBuildingIndex = caller.Param.index;

            if (null != ButtonLeft)
            {
                // At index 1 the left arrow is disabled, and at 10 the right one; isEnabled and
                // the component's enabled flag are set together.
                if (mCurBuildingIndex <= 1)
                {
                    ButtonLeft.isEnabled = false;
                    ButtonLeft.enabled = false;
                }
                else
                {
                    ButtonLeft.isEnabled = true;
                    ButtonLeft.enabled = true;
                }
            }

            if (null != ButtonRight)
            {
                if (mCurBuildingIndex >= 10)
                {
                    ButtonRight.isEnabled = false;
                    ButtonRight.enabled = false;
                }
                else
                {
                    ButtonRight.isEnabled = true;
                    ButtonRight.enabled = true;
                }
            }

            BuildingTypeInfo info = PolisManager.GetInstance().GetBuildInfoByID(caller.Param.id);
            if (null == info)
            {
                return;
            }

            // Current supplies Class (rank) and Star, which pick the branch below and the number
            // of lit stars.
            PolisManager.BuildStatusInfo Current = PolisManager.GetInstance().GetBuildStatusInfo(caller.Param.id);

            // Reloaded on every call, so OnClickCommonButton always checks against the building on
            // screen.
            mReward = PolisManager.GetInstance().GetBuildingRewardInfoByID(caller.Param.id);

            if (null != LabelNeedStuff)
            {
                // The cost turns red ([ff0000]) when the player's stuff is below it.
                if (DBActor.LocalActorInfo.stuff >= mReward.required_stuff)
                {
                    LabelNeedStuff.text = mReward.required_stuff.ToString();
                }
                else
                {
                    LabelNeedStuff.text = "[ff0000]" + mReward.required_stuff.ToString() + "[-]";
                }
            }

            if (null != LabelStatus)
            {
                // Text reads name (rank name plus star count) in the quality color. The locked and
                // max-rank branches below overwrite it.
                LabelStatus.text = ItemManager.GetInstance().GetItemNameColorByQuality(info.quality) + info.name+ "("+PolisManager.GetClassName(Current.Class) + Current.Star + "星)" + "[-]";
            }

            if (null != LabelCurReward)
            {
                LabelCurReward.text = ItemManager.GetAuraName(mReward.ModID) + "+" + mReward.CurClassReward + ItemManager.GetAuraTypeName(mReward.ValueType);
            }

            if (null != LabelClassReward)
            {
                LabelClassReward.text = ItemManager.GetAuraName(mReward.ModID) + "+" + mReward.NextClassReward + ItemManager.GetAuraTypeName(mReward.ValueType);
            }

            if (null != LabelStarReward)
            {
                LabelStarReward.text = ItemManager.GetAuraName(mReward.ModID) + "+" + mReward.NextStarReward + ItemManager.GetAuraTypeName(mReward.ValueType);
            }

            for (Int32 Idx = 0; Idx < 10; ++Idx)
            {
                // With Star 3, slots 0 to 2 get the lit sprite and the fire effect, and slots 3 to
                // 9 stay gray with no effect.
                if (Idx < Current.Star)
                {
                    mStarItems[Idx].sprite.spriteName = StarNormal;
                    mStarItems[Idx].us.gameObject.SetActive(true);
                }
                else
                {
                    mStarItems[Idx].sprite.spriteName = StarGray;
                    mStarItems[Idx].us.gameObject.SetActive(false);
                }
            }

            PolisObjectInfo poi = PolisManager.GetInstance().GetPolisInfo();

            // A locked building shows its activation costs and conditions instead of rewards, with
            // the star panel hidden.
            if (true == caller.Param.locked)
            {
                if (null != LabelStatus)
                {
                    LabelStatus.text = ItemManager.GetInstance().GetItemNameColorByQuality(info.quality) + info.name + "(未激活)" + "[-]";
                }

                // Activation costs here come from info.required_*, and each turns red when the
                // player falls short. A null poi leaves the polis level uncolored.
                string stuffString = info.required_stuff.ToString();
                if (DBActor.LocalActorInfo.stuff < info.required_stuff)
                {
                    stuffString = "[ff0000]" + info.required_stuff.ToString() + "[-]";
                }

                string silverString = info.required_silver.ToString();
                if (DBActor.LocalActorInfo.silver < info.required_silver)
                {
                    silverString = "[ff0000]" + info.required_silver.ToString() + "[-]";
                }

                string levelString = info.required_char_level.ToString();
                if (DBActor.LocalActorInfo.level < info.required_char_level)
                {
                    levelString = "[ff0000]" + info.required_char_level.ToString() + "[-]";
                }

                string polisString = info.required_polis_level.ToString();
                if (null != poi && poi.level < info.required_polis_level)
                {
                    polisString = "[ff0000]" + info.required_polis_level.ToString() + "[-]";
                }

                if (null != LabelCommon)
                {
                    LabelCommon.text = "激 活";
                }

                // Built from GetBuildingDes for the current index, followed by the stuff and
                // silver costs and then the character and polis level conditions.
                string Des = PolisManager.GetInstance().GetBuildingDes(mCurBuildingIndex)
                    + "\n\n激活消耗:" + "\n" + stuffString + " 魂石" + "\n" + silverString + " 银币"
                    + "\n\n激活条件:" + "\n人物等级 " + levelString + "\n封魔等级 " + polisString;

                if (null != LabelDes)
                {
                    LabelDes.text = Des;
                }

                if (null != PanelLabels0)
                {
                    PanelLabels0.gameObject.SetActive(false);
                }

                if (null != PanelLabels1)
                {
                    PanelLabels1.gameObject.SetActive(true);
                }

                if (null != ButtonCommon)
                {
                    ButtonCommon.gameObject.SetActive(true);
                }

                if (null != PanelStar)
                {
                    PanelStar.gameObject.SetActive(false);
                }
            }
            else
            {
                // The three branches cover every Class value. For example, Class 3 with Star 10
                // labels the button 升阶 (rank up), Class 3 with Star 4 labels it 升级 (level up), and
                // Class 6 shows 满阶 (max rank) and hides the button.
                if (Current.Class <= 5 && Current.Star >= 10)
                {
                    if (null != PanelLabels0)
                    {
                        PanelLabels0.gameObject.SetActive(true);
                    }

                    if (null != PanelLabels1)
                    {
                        PanelLabels1.gameObject.SetActive(false);
                    }

                    if (null != ButtonCommon)
                    {
                        ButtonCommon.gameObject.SetActive(true);
                    }

                    if (null != PanelStar)
                    {
                        PanelStar.gameObject.SetActive(true);
                    }

                    if (null != LabelCommon)
                    {
                        LabelCommon.text = "升阶";
                    }
                }
                else if (Current.Class <= 5 && Current.Star < 10)
                {
                    if (null != PanelLabels0)
                    {
                        PanelLabels0.gameObject.SetActive(true);
                    }

                    if (null != PanelLabels1)
                    {
                        PanelLabels1.gameObject.SetActive(false);
                    }

                    if (null != ButtonCommon)
                    {
                        ButtonCommon.gameObject.SetActive(true);
                    }

                    if (null != PanelStar)
                    {
                        PanelStar.gameObject.SetActive(true);
                    }

                    if (null != LabelCommon)
                    {
                        LabelCommon.text = "升级";
                    }
                }
                else if (Current.Class > 5)
                {
                    if (null != LabelStatus)
                    {
                        LabelStatus.text = ItemManager.GetInstance().GetItemNameColorByQuality(info.quality) + info.name + "(满阶)" + "[-]";
                    }
                    if (null != PanelLabels0)
                    {
                        PanelLabels0.gameObject.SetActive(false);
                    }

                    if (null != PanelLabels1)
                    {
                        PanelLabels1.gameObject.SetActive(true);
                    }

                    if (null != ButtonCommon)
                    {
                        ButtonCommon.gameObject.SetActive(false);
                    }

                    if (null != PanelStar)
                    {
                        PanelStar.gameObject.SetActive(false);
                    }

                    // At max rank the description replaces the reward panel and the stars are
                    // hidden.
                    string Des = info.name + "(满阶)"
                        + "\n\n" + PolisManager.GetInstance().GetBuildingDes(mCurBuildingIndex);

                    if (null != LabelDes)
                    {
                        LabelDes.text = Des;
                    }
                }
            }

            // Always refreshes the detail panel last. For a locked building the panel is hidden,
            // because its build_idxs slot is UInt32.MaxValue.
            OnClickThisBuilding(caller);
        }

        /// <summary>
        /// 显示当前建筑的详细说明
        /// </summary>
        protected void OnClickThisBuilding(UIMyDragObject caller)
        {    
            if (null == caller)
            {
                return;
            }

            PolisObjectInfo poc = PolisManager.GetInstance().GetPolisInfo();
            // poc is used without a null check. An unbuilt slot (UInt32.MaxValue) hides the detail
            // panel and ends the call.
            if (UInt32.MaxValue == poc.build_idxs[caller.Param.index])
            {
                PanelDetail.gameObject.SetActive(false);
                return;
            }

            PanelDetail.gameObject.SetActive(true);

            BuildingTypeInfo info = PolisManager.GetInstance().GetBuildInfoByID(caller.Param.id);
            if (null == info)
            {
                return;
            }

            PolisManager.BuildStatusInfo CurrentInfo = PolisManager.GetInstance().GetBuildStatusInfo(caller.Param.id);

            Int32 value = 0;
            byte valueType = 0;
            byte modIdx = 0;
            // Each of the five slots shows current/target. Slots with Idx >= Class - 1 take their
            // target from the building id GetBuildingID returns for this index with Idx + 2. For
            // example, with Class 2, slot 0 shows current/current, slot 1 reads its target from
            // the entry made with 3, and slots 2 to 4 read theirs from 4, 5 and 6.
            for (UInt32 Idx = 0; Idx < 5; ++Idx)
            {
                value = info.append_attribute[Idx].value;
                modIdx = info.append_attribute[Idx].mod_idx;
                valueType = info.append_attribute[Idx].value_type;

                if (Idx >= CurrentInfo.Class - 1)
                {
                    UInt32 nextID = PolisManager.GetInstance().GetBuildingID(CurrentInfo.Index, Idx + 2u, 0u);
                    BuildingTypeInfo nextObject = PolisManager.GetInstance().GetBuildInfoByID(nextID);
                    if (null != nextObject)
                    {
                        value = nextObject.append_attribute[Idx].value;
                        modIdx = nextObject.append_attribute[Idx].mod_idx;
                        valueType = nextObject.append_attribute[Idx].value_type;
                    }
                }

                // The left value always comes from the current building. The right value, the type
                // suffix and the attribute name come from the target entry when one was found.
                string ItemString = info.append_attribute[Idx].value + ItemManager.GetAuraTypeName(valueType) 
                                  + "/" + value + ItemManager.GetAuraTypeName(valueType);
                // Slots at or above Class are grayed ([777777]). With Class 2, slots 2 to 4 are
                // gray and slots 0 and 1 are not.
                if (Idx >= CurrentInfo.Class)
                {
                    ItemString = "[777777]" + ItemString + "[-]";
                }

                // Both label arrays are indexed without null checks, so all five label pairs must
                // exist in the prefab.
                mAuraValues[Idx].text = ItemString;

                mAuraNames[Idx].text = (ItemManager.GetAuraName(modIdx));
            }
        }

        protected void OnSelectDetailPanel(bool value)
        {

        }
        /// <summary>
        /// 响应从服务器返回的酋邦信息 初始化界面
        /// </summary>
        protected void OnNotifyPolisInfo()
        {
            // PoliInfo is dereferenced without a null check. This runs both on server notification
            // and directly from InitEvent.
            PolisObjectInfo PoliInfo = PolisManager.GetInstance().GetPolisInfo();

            if (null != LabelPolisName)
            {
                LabelPolisName.text = PoliInfo.level + "级";
            }

            // The draw button is enabled only when haved_draw_income_count is positive; zero (or a
            // non-positive value) disables it.
            if (0 >= PoliInfo.haved_draw_income_count)
            {
                if (null != ButtonDraw)
                {
                    ButtonDraw.isEnabled = false;
                    ButtonDraw.enabled = false;
                }
            }
            else
            {
                if (null != ButtonDraw)
                {
                    ButtonDraw.isEnabled = true;
                    ButtonDraw.enabled = true;
                }
            }

            // Every slot is refreshed before the current building is redrawn, so ShowBuildingInfo
            // reads the updated locked flag and id.
            for (Int32 Idx = 1; Idx <= 10; ++Idx)
            {
                UpdateBuilding(mBuildings[Idx]);
            }

            // Does nothing while mCurBuildingIndex is 0, since slot 0 is null.
            if (null != mBuildings[mCurBuildingIndex])
            {
                ShowBuildingInfo(mBuildings[mCurBuildingIndex].udo);
            } 
        }

        protected void OnDrawIncome()
        {
            PolisObjectInfo PoliInfo = PolisManager.GetInstance().GetPolisInfo();

            // Applies the same enable rule as OnNotifyPolisInfo to the draw button after income is
            // drawn.
            if (0 >= PoliInfo.haved_draw_income_count)
            {
                if (null != ButtonDraw)
                {
                    ButtonDraw.isEnabled = false;
                    ButtonDraw.enabled = false;
                    return;
                }
            }
            else
            {
                if (null != ButtonDraw)
                {
                    ButtonDraw.isEnabled = true;
                    ButtonDraw.enabled = true;
                }
            }
        }

        protected void OnBuildLevelUp(UInt32 oldID, UInt32 newID)
        {
            // The status of newID gives the slot index of the building that changed, and only that
            // item is refreshed.
            PolisManager.BuildStatusInfo Info = PolisManager.GetInstance().GetBuildStatusInfo(newID);
            UpdateBuilding(mBuildings[Info.Index]);

            // The info panel is redrawn only when the changed building is the one on screen.
            if (Info.Index == mCurBuildingIndex)
            {
                if (null != mBuildings[mCurBuildingIndex])
                {
                    ShowBuildingInfo(mBuildings[mCurBuildingIndex].udo);
                }
            }

            //refresh polis level
            {
                // A level-up can change the polis level, so the level label is rewritten too.
                PolisObjectInfo PoliInfo = PolisManager.GetInstance().GetPolisInfo();
                if (null != LabelPolisName)
                {
                    LabelPolisName.text = PoliInfo.level + "级";
                }
            }

            // Reactivating the object, rewinding with Reset and then enabling the animation
            // replays the effect from its start. OnFinishPlay hides it when it ends.
            mBuildings[Info.Index].effect.gameObject.SetActive(true);
            mBuildings[Info.Index].effect.Reset();
            mBuildings[Info.Index].effect.enabled = true;
        }

        protected void OnFinishPlay(UISpriteAnimation caller)
        {
            // Registered as every building item's effect finish callback in InitUI.
            caller.gameObject.SetActive(false);
        }

        protected void UpdateCurBuilding()
        {
            // Slot 0 is null, so nothing is drawn before a building is selected.
            if (null != mBuildings[mCurBuildingIndex])
            {
                ShowBuildingInfo(mBuildings[mCurBuildingIndex].udo);
            }
        }

        protected void OnClickHelp()
        {
            // Toggles the help panel. OnAutoHide skips clicks on this button so the toggle is not
            // undone.
            PanelHelp.gameObject.SetActive(!PanelHelp.gameObject.activeSelf);
        }

        protected void OnAutoHide(bool b)
        {
            // The help button's collider bounds are converted from world to screen coordinates,
            // and the box depth is set to 1 with its center kept. A selection inside that box is
            // left to OnClickHelp, and a selection elsewhere closes the panel.
            Bounds bound = ButtonHelp.collider.bounds;
            bound.min = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint(bound.min);
            bound.max = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint(bound.max);
            bound.size = new Vector3(bound.size.x, bound.size.y, 1.0f);
            if (bound.Contains(Input.mousePosition))
            {
                return;
            }
            PanelHelp.gameObject.SetActive(false);
        }
    }
}

/*
 * Shows level goals as one page per level, built from the goal infos held by UIGoalMgr. Each
 * assign id encodes its level as id / 1000. Ids that are exact multiples of 1000 are the level's
 * stage reward, shown in the shared reward area; all others become goal items on that level's
 * page. Pages are kept sorted by level and copied into parallel arrays. m_nCurrIndex picks the
 * visible page, the left and right buttons move it, and _updatePanelPage refreshes the title and
 * the stage reward. invokeGoalFunc calls one of the public jump methods by name, and each jump
 * method forwards to the main map window.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ly.ui
{
	public class UIGoalWindow : UIBaseWindow 
    {
        /// <summary>
        /// Level to page; being sorted, its enumeration gives pages in ascending level order, which
        /// fixes the order of the arrays below.
        /// </summary>
        private SortedDictionary<int, GameObject> m_dictObjGoalPanels = new SortedDictionary<int, GameObject>();
        /// <summary>
        /// Filled at the end of _createPanels in step with m_arrLv, so page i shows goals of level
        /// m_arrLv[i]; both stay null until then.
        /// </summary>
        private GameObject[] m_arrObjGoalPanel;
        private int[] m_arrLv; 
        /// <summary>
        /// Index into the two arrays; it starts at 0, so the lowest level is shown first.
        /// </summary>
        private int m_nCurrIndex;

        /// <summary>
        /// Fetched lazily in invokeGoalFunc; the jump methods use it without a null check, so they
        /// expect to be reached through invokeGoalFunc.
        /// </summary>
        private UIMainmapWindow m_main;

        protected override void InitUI()
        {
            base.InitUI();
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            Debug.Log("goooooooooooooooooooooooal");

            //返回
            UIButton kCloseBtn = FindChild("CloseBtn").GetComponent<UIButton>();
            kCloseBtn.mOnClickBtn += _onClickClose;
             
            //创建等级目标面板
            _createPanels();

            //左翻面
            UIButton kBtnLeft = (UIButton)FindChild("btnLeft").GetComponent<UIButton>();
            kBtnLeft.mOnClickBtn += _onClickLeft;

            //右翻面
            UIButton kBtnRight = (UIButton)FindChild("btnRight").GetComponent<UIButton>();
            kBtnRight.mOnClickBtn += _onClickRight;

            //领取等级奖励
            UIMyButton kGetRewardBtn = FindChild("btnGetStageReward").GetComponent<UIMyButton>();
            // Plain assignment replaces any earlier callback; the button's IntParam is set per
            // page in _updatePanelPage.
            kGetRewardBtn.OnClickCallBack = _onClickGetReward;

            // Must follow _createPanels, because it returns at once while the page arrays are
            // still null.
            _updatePanelPage();
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        private void _createPanels()
        {
            Dictionary<uint, zenvodor.app.GoalObjectInfo> dictInfos = Singleton<UIGoalMgr>.GetInstance().getInfos();

            //这个模板专门用来复制的
            GameObject objGoalPanel0 = FindChild("GoalPanel0");
            // GoalPanel0 stays hidden and serves only as the source for cloned pages.
            objGoalPanel0.SetActive(false);
            foreach (var kv in dictInfos)
            {
                uint dwAssignId = kv.Key;
                zenvodor.app.GoalObjectInfo kGoalObject = kv.Value;
                veltalix.GoalTemplateInfo goalTemp = kGoalObject.infoDB;
                // The int cast happens before dividing. For example, id 15003 gives level 15, and
                // id 15000 is skipped just below as a stage-reward entry.
                int nLv = (int)dwAssignId / 1000;

                if (dwAssignId % 1000 == 0)
                {
                    continue;
                }

                GameObject objGoalPanel;
                
                // The first goal of a level creates its page; later goals of the same level reuse
                // it.
                if (!m_dictObjGoalPanels.TryGetValue(nLv, out objGoalPanel))
                {
                    //创建一个新的容器
                    objGoalPanel = Instantiate(objGoalPanel0) as GameObject;
                    objGoalPanel.name = "GoalPanel" + nLv;
                    // Assigning the parent keeps the world position, so the template's local
                    // position and scale are copied afterwards to match it.
                    objGoalPanel.transform.parent = objGoalPanel0.transform.parent;
                    objGoalPanel.transform.localPosition = objGoalPanel0.transform.localPosition;
                    objGoalPanel.transform.localScale = objGoalPanel0.transform.localScale;
                    objGoalPanel.SetActive(true);

                    //将新容器放进容器集
                    m_dictObjGoalPanels.Add(nLv, objGoalPanel);
                }

                //创建具体的目标UI
                GameObject objGoalItem0 = objGoalPanel.transform.Find("tblGoal/GoalItem").gameObject;
                // Each cloned page carries its own hidden GoalItem template inside tblGoal.
                objGoalItem0.SetActive(false);

                //克隆新的UI
                GameObject objGoalItem = Instantiate(objGoalItem0) as GameObject;
                // The clone is renamed so that later Find("tblGoal/GoalItem") calls keep matching
                // the template and not an earlier clone.
                objGoalItem.name = "GoalItem" + dwAssignId;
                objGoalItem.transform.parent = objGoalItem0.transform.parent;
                objGoalItem.transform.localPosition = objGoalItem0.transform.localPosition;
                objGoalItem.transform.localScale = objGoalItem0.transform.localScale;
                objGoalItem.SetActive(true);

                //目标内容
                UILabel kContent = objGoalItem.transform.Find("lblContent").GetComponent<UILabel>();
                kContent.text = kGoalObject.infoDB.description;

                //目标奖励
                UILabel kReward = objGoalItem.transform.Find("lblReward").GetComponent<UILabel>();
                // Only reward slot 0 is written into the item's text.
                kReward.text = _getItemName(goalTemp.item_type_0, goalTemp.item_idx_0) + " " + goalTemp.amount_value_0;
                 
                //目标进度
                UILabel kRate = objGoalItem.transform.Find("lblRate").GetComponent<UILabel>();
                kRate.text = kGoalObject.cur_value + "/" + kGoalObject.infoDB.require_process;
                // The progress label shows only while goal_stat is 0 and the finish sprite only
                // when it is 1; any other value shows neither.
                kRate.gameObject.SetActive(kGoalObject.goal_stat == 0);

                //是否完成
                GameObject objFinish = objGoalItem.transform.Find("sprFinish").gameObject;
                objFinish.SetActive(kGoalObject.goal_stat == 1);
 
                //领取目标奖励
                UIMyButton kGetRewardBtn = objGoalItem.transform.Find("btnGetReward").GetComponent<UIMyButton>();
                kGetRewardBtn.OnClickCallBack += _onClickGetReward;
                // IntParam carries the assign id so the shared click handler knows which goal was
                // claimed.
                kGetRewardBtn.IntParam = (int)dwAssignId;
                // The claim button is visible only when reward_stat is 1.
                kGetRewardBtn.gameObject.SetActive(1 == kGoalObject.reward_stat);

                //点击目标
                UIMyButton kBtnGoalItem = objGoalItem.GetComponent<UIMyButton>();
                kBtnGoalItem.OnClickCallBack += _onClickGoalItem;
                kBtnGoalItem.IntParam = (int)dwAssignId;
                // BoolParam marks a finished goal; _onClickGoalItem acts only when it is true.
                kBtnGoalItem.BoolParam = (1 == kGoalObject.goal_stat);

                //目标项被选中
                GameObject objSelectBox = objGoalPanel.transform.Find("sprSelect").gameObject;
                objSelectBox.SetActive(false);
            }

            // Both arrays are filled in the dictionary's ascending level order; for example, pages
            // for levels 30, 10 and 20 give m_arrLv = [10, 20, 30].
            m_arrObjGoalPanel = new GameObject[m_dictObjGoalPanels.Count];
            m_arrLv = new int[m_dictObjGoalPanels.Count];

            int nIndex = 0;
            foreach (var kv in m_dictObjGoalPanels)
            {
                m_arrObjGoalPanel[nIndex] = kv.Value;
                m_arrLv[nIndex] = kv.Key;

                //对容器内的目标项重新整理
                GameObject objGoalPanel = kv.Value;
                UITable kTblGoal = objGoalPanel.transform.Find("tblGoal").GetComponent<UITable>();
                // Reposition lays out the cloned items inside the page's table.
                kTblGoal.Reposition();

                nIndex++;
            }
        }

        private void _onClickGetReward(UIMyButton caller)
        {
            Debug.Log("_onClickGetReward:" + caller.IntParam);

            uint dwAssignId = (uint)caller.IntParam;

            // The request is sent before the button changes, without waiting for a reply.
            Singleton<UIGoalMgr>.GetInstance().sendReqDrawGoalReward(dwAssignId);

            // A stage-reward id such as 20000 comes from the shared button, which stays visible
            // but disabled and greyed; a goal's own claim button is hidden instead.
            if (0 == dwAssignId % 1000)
            {
                caller.enabled = false;
                UISprite spr = caller.transform.Find("sprBGGetReward").GetComponent<UISprite>();
                spr.spriteName = "com_btn_disable";
            }
            else
            {
                caller.gameObject.SetActive(false);
            }
        }

        private void _onClickLeft()
        {
            if (null == m_arrObjGoalPanel || null == m_arrLv)
            {
                return;
            }

            // Keeps the index at 0 or above.
            if (m_nCurrIndex >= 1)
            {
                --m_nCurrIndex;
            }

            _updatePanelPage();
        }

        private void _onClickRight()
        {
            if (null == m_arrObjGoalPanel || null == m_arrLv)
            {
                return;
            }

            // Keeps the index at Length - 1 or below; with three pages, a click at index 2 leaves
            // it at 2.
            if (m_nCurrIndex <= m_arrObjGoalPanel.Length - 2)
            {
                ++m_nCurrIndex;
            }

            _updatePanelPage();
        }

        private void _onClickClose()
        {
            Hide();
        }

        private void _onClickItem()
        {
            Debug.Log("_onClickItem");
        }

        private void _onClickGoalItem(UIMyButton caller)
        {
            Debug.Log("_onClickGoalItem" + caller.IntParam);

            // Only finished goals move the selection box.
            if(caller.BoolParam)
            {
                //目标完成
                int nLv = caller.IntParam / 1000; 

                GameObject objGoalPanel = null;
                if (m_dictObjGoalPanels.TryGetValue(nLv, out objGoalPanel))
                {
                    GameObject objSelectBox = objGoalPanel.transform.Find("sprSelect").gameObject;

                    Vector3 kVector3 = caller.transform.localPosition;
                    // The box takes the item's local position with z forced to -2, giving it a
                    // fixed depth.
                    kVector3.z = -2;
                    objSelectBox.transform.localPosition = kVector3;
                    objSelectBox.SetActive(true);
                }
            }
        }

        private void _updatePanelPage()
        {
            // Returns early before the pages are built, or when there are none.
            if (null == m_arrObjGoalPanel || null == m_arrLv || 0 == m_arrLv.Length)
            {
                return;
            }

            //显示第几个面板
            for (int i = 0; i < m_arrObjGoalPanel.Length; ++i)
            {
                GameObject objGoalPanel = m_arrObjGoalPanel[i];
                // Only the page at m_nCurrIndex is active.
                objGoalPanel.SetActive(i == m_nCurrIndex);
            }

            //页面标题，显示当前面板的等级
            UILabel kLblTitle = FindChild("lblTitle").GetComponent<UILabel>();
            kLblTitle.text = m_arrLv[m_nCurrIndex] + "级目标";

            //等级奖励
            Dictionary<uint, zenvodor.app.GoalObjectInfo> dictInfos = Singleton<UIGoalMgr>.GetInstance().getInfos();
            zenvodor.app.GoalObjectInfo kGoalObjectInfo = null;
            // The stage entry id is level × 1000; level 20 looks up 20000. If it is missing, the
            // stage-reward area keeps whatever it last showed.
            if (!dictInfos.TryGetValue((uint)(m_arrLv[m_nCurrIndex] * 1000), out kGoalObjectInfo))
            {
                return;
            }
            veltalix.GoalTemplateInfo goalTemp = kGoalObjectInfo.infoDB;
            bool bCanGetReward = (1 == kGoalObjectInfo.reward_stat);
            UIMyButton kBtnGetStageReward = FindChild("btnGetStageReward").GetComponent<UIMyButton>();
            // The button is enabled only while reward_stat is 1; its IntParam is the stage id, so
            // _onClickGetReward treats the click as a stage reward.
            kBtnGetStageReward.enabled = bCanGetReward;
            kBtnGetStageReward.IntParam = m_arrLv[m_nCurrIndex] * 1000;

            UISprite kSprBGGetReward = FindChild("sprBGGetReward").GetComponent<UISprite>();
            kSprBGGetReward.spriteName = bCanGetReward ? "com_btn_normal" : "com_btn_disable";

            //这里最多是4个
            uint[] item_type_xs = { goalTemp.item_type_0, goalTemp.item_type_1, goalTemp.item_type_2, goalTemp.item_type_3 };
            uint[] item_idx_xs = {goalTemp.item_idx_0, goalTemp.item_idx_1, goalTemp.item_idx_2, goalTemp.item_idx_3};
            uint[] amount_value_xs = { goalTemp.amount_value_0, goalTemp.amount_value_1, goalTemp.amount_value_2, goalTemp.amount_value_3 };

            GameObject objGridRewards = FindChild("gridReward");
            for (int i = 0; i < 4; ++i)
            {
                Transform kBtnRewardTransform = objGridRewards.transform.FindChild("btnReward" + (i + 1));
                UIButton kBtnReward = kBtnRewardTransform.GetComponent<UIButton>();
                UITexture kTexRewardItem = kBtnReward.transform.Find("texReward").GetComponent<UITexture>();
                UILabel kLblCount = kBtnReward.transform.Find("lblNum").GetComponent<UILabel>();

                // Every slot is hidden first and shown again only if its type is above 0, so empty
                // slots stay hidden.
                kBtnReward.gameObject.SetActive(false);

                if (item_type_xs[i] > 0)
                {
                    //有效的奖励
                    kBtnReward.mOnClickBtnEx = _onRewardClick;
                    // Param stays null except for type 2, which stores the item info;
                    // _onRewardClick opens a popup only when Param is not null.
                    kBtnReward.Param = null;
                    if (2 == item_type_xs[i])
                    {
                        //道具
                        zenvodor.app.item.ItemTypeInfo kTypeInfo = veltalix.ItemManager.GetInstance().GetItemInfoByID(item_idx_xs[i]);
                        kBtnReward.Param = kTypeInfo;
                    }
                    _getTexture(item_type_xs[i], item_idx_xs[i], kTexRewardItem);
                    kBtnReward.gameObject.SetActive(true);
                    kBtnReward.enabled = true;
                    
                    //道具数量
                    if (amount_value_xs[i] > 1)
                    {
                        kLblCount.text = amount_value_xs[i].ToString();
                    }
                    else
                    {
                        kLblCount.text = string.Empty;
                    }
                }
            }
        }

        //等级奖励的回调 
        private void _onRewardClick(UIButton btn)
        {
            Debug.Log("_onRewardClick");

            // Slots other than type 2 leave Param null, so clicking them returns here without a
            // popup.
            zenvodor.app.item.ItemTypeInfo kItemType = (zenvodor.app.item.ItemTypeInfo)btn.Param;
            if (null == kItemType)
            {
                return;
            }

            UIPropPopUpDlg kPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow() as UIPropPopUpDlg;
            if (kPopUpDlg != null)
            {
                kPopUpDlg.Param.group = 3; 
                kPopUpDlg.Param.id = kItemType.type_idx;
                kPopUpDlg.Param.index = 65535;          //默认没有下标
                kPopUpDlg.CallerPos = btn.transform.position;

                // The popup is placed using the button's collider size, or 10 by 10 if the button
                // has no collider.
                BoxCollider kBoxCollider = btn.GetComponent<BoxCollider>();
                if (kBoxCollider != null)
                {
                    kPopUpDlg.CallerSize = kBoxCollider.size;
                }
                else
                {
                    kPopUpDlg.CallerSize = new Vector3(10, 10, 0);
                }
                kPopUpDlg.ShowCommon();
            }
        }

        private string _getItemName(uint item_type_x, uint item_idx_x)
        {
            string strItemName = string.Empty;
            // Type 1 gives fixed labels only for indices 4, 8, 9, 10 and 11; any other index, and
            // any type other than 1 or 2, gives an empty name.
            if (1 == item_type_x)
            {
                switch (item_idx_x)
                {
                    case 1: 
                    case 2: break;
                    case 3: break;
                    case 4: strItemName = "经验"; break;
                    case 5: break;
                    case 6: break;
                    case 7: break;
                    case 8: strItemName = "战功"; break;
                    case 9: strItemName = "金币"; break;
                    case 10: strItemName = "绑定金币"; break;
                    case 11: strItemName = "银币"; break;
                    case 12: 
                    case 13: break;
                }
            }
            else if (2 == item_type_x)
            {
                // Type 2 takes the name from the item table.
                zenvodor.app.item.ItemTypeInfo kTypeInfo = veltalix.ItemManager.GetInstance().GetItemInfoByID(item_idx_x);
                strItemName = kTypeInfo.name;
            }
            return strItemName;
        }

        private void _getTexture(uint item_type_x, uint item_idx_x, UITexture tex)
        {
            string strTexturePath = string.Empty;
            // This uses the same type and index mapping as _getItemName, but returns icon names;
            // an unmatched case still passes an empty path to GetItemIcon.
            if (1 == item_type_x)
            {
                switch (item_idx_x)
                {
                    case 1:
                    case 2: break;
                    case 3: break;
                    case 4:
                        strTexturePath = "item_overlord";
                        break;
                    case 5: break;
                    case 6: break;
                    case 7: break;
                    case 8:
                        strTexturePath = "item_warrior";
                        break;
                    case 9:
                        strTexturePath = "jinbi";
                        break;
                    case 10:
                        strTexturePath = "bangdingjinbi";
                        break;
                    case 11:
                        strTexturePath = "yinbi";
                        break;
                    case 12:
                    case 13: break;
                }
            }
            else if (2 == item_type_x)
            {
                zenvodor.app.item.ItemTypeInfo kTypeInfo = veltalix.ItemManager.GetInstance().GetItemInfoByID(item_idx_x);
                strTexturePath = kTypeInfo.icon;
            }
            veltalix.ItemManager.GetInstance().GetItemIcon(tex, strTexturePath);
        }


        public void invokeGoalFunc(string strFuncName)
        {
            if (null == m_main)
            {
                m_main = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            }

            System.Type t = this.GetType();
            // GetMethod(string) finds a public method by name, and Invoke passes no arguments, so
            // only the parameterless public jump methods below fit. For example, "OnOpenPetWindow"
            // ends in m_main.OnClickPetBtn(); an unknown name is logged and ignored.
            System.Reflection.MethodInfo m = t.GetMethod(strFuncName);
            if (null == m)
            {
                Debug.LogError(string.Format("HelperItem function [{0}] don't exist", strFuncName));
                return;
            }

            m.Invoke(this, null);
        }

        #region 跳转界面
        /// <summary>
        /// Each jump method forwards to the matching action of the main map window.
        /// </summary>
        public void OnOpenStrengthenWindow()
        {
            m_main.OnClickStrengthenButton();
        }
        public void OnOpenSkillWindow()
        {
            m_main.OnClickSkillBtn();
        }
        public void OnOpenGodhoodWindow()
        {
            m_main.OnClickGodBtn();
        }
        public void OnOpenPetWindow()
        {
            m_main.OnClickPetBtn();
        }
        public void OnOpenPolisWindow()
        {
            m_main.OnClickPolisBtn();
        }
        public void OnOpenTaskWindow()
        {
            m_main.OnClickTaskBtn();
        }

        public void OnGoToInstance()
        {
            m_main.GotoInstPortal();
        }
        public void OnOpenActivityWindow()
        {
            m_main.OnClickActivityBtn();
        }
        public void OnOpenVipWindow()
        {
            m_main.OnClickVipBtn();
        }

        public void OnOpenArenaWindow()
        {
            m_main.OnOpenArenaWindow();
        }
        public void OnOpenMoneyTreeWindow()
        {
            m_main.OnOpenMoneyTreeWindow();
        }
        public void OnOpenTarotWindow()
        {
            m_main.OnOpenTarotWindow();
        }
        public void OnOpenRewardWindow()
        {
            m_main.OnClickRewardButton();
        }
        public void OnOpenShareWindow()
        {
            m_main.OnOpenShareWindow();
        }
        public void OnOpenCompetitiveWindow()
        {
            m_main.OnClickCompetitiveBtn();
        }
        public void OnOpenDiamondWindow()
        {
            m_main.OnClickDiamondBtn();
        }
        public void OnOpenBagWindow()
        {
            m_main.OnClickBagButton();
        }
        public void OnOpenBuyVPWindow()
        {
            m_main.OnClickBuyVpBtn();
        }
        public void OnOpenUITeamWindow()
        {
            m_main.OnClickTeamBtn();
        }
        public void OnOpenRaffleWindow()
        {
            m_main.OnClickRaffleBtn();
        }
        #endregion

    }
}

/*
 * Shows a scrollable leaderboard window with six tab checkboxes, each selecting one ranking
 * category. Checking a tab updates the header texts, stores the tab in mCurIndex and sends a
 * ranking request through NetClient. The old rows are then cleared and a loading label is shown
 * while the request is pending. The reply arrives on protocol 19351 through the subscription made
 * in InitEvent, and HandleServerData reads mCurIndex again to pick the caption for the player's
 * own value before building one row per entry from a prefab loaded in the constructor. UnInitUI
 * drops the subscription, and ResetVar re-requests whichever category was last selected.
 */
using UnityEngine;


using Net;
using zenvodor.data;
using zenvodor.protocol;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

namespace ly.ui
{
    public class UIRankWindow : UIBaseWindow
    {
        /// <summary>
        /// Gives the slots in mCheckBoxes and the index passed to OnStateChanged. ECI_Num sizes the
        /// array, so the array holds six boxes, and ECI_Defend sits after it with the value 7.
        /// </summary>
        private enum ECheckIdx
        {
            ECI_Power,
            ECI_Level,
            ECI_Attack,
            ECI_Battle,
            ECI_GodPower,
            ECI_City,
            ECI_Num,
            ECI_Defend
        };

        /// <summary>
        /// Message id used both for the subscription and for the check in HandleServerData, whose
        /// payload is parsed as NotifyRankingInfoBase.
        /// </summary>
        private const ushort RankInfoProtocol = 19351;

        readonly private UICheckbox[] mCheckBoxes;
        private UIImageButton mBtnClose;
        private UILabel mCurRank;
        private UILabel mTitle;
        private UILabel mLoading;
        private UILabel mScoreDesc;
        private UILabel mCurScore;
        private Transform mPanelRoot;
        private UIDraggablePanel mDragPanel;
        private UITable mPanelTable;
        
        /// <summary>
        /// Selected category, starting at 0 (power). RequestData and HandleServerData both branch
        /// on it, so it must be set before a request is sent.
        /// </summary>
        private int mCurIndex = 0;
        private string mRankItemPrefabName;
        private Object mRankItemPrefab;
        
        public UIRankWindow() :base()
        {
            mCheckBoxes = new UICheckbox[(int)ECheckIdx.ECI_Num];
            mRankItemPrefabName = "UI/UIRankItem";
            mPrefabName = "UIRankWindow";
            // Loaded once per window instance, and every rank row is cloned from this object in
            // HandleServerData.
            mRankItemPrefab =Resources.Load(mRankItemPrefabName);
        }
        
        ~UIRankWindow()
        {
        }

        protected override void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            GameObject tempObj = FindChild("Checkbox_Power");  
            mCheckBoxes[(int)ECheckIdx.ECI_Power] = tempObj.GetComponentInChildren<UICheckbox>();
            
            tempObj = FindChild("Checkbox_Level");  
            mCheckBoxes[(int)ECheckIdx.ECI_Level] = tempObj.GetComponentInChildren<UICheckbox>();

            tempObj = FindChild("Checkbox_Attack");  
            mCheckBoxes[(int)ECheckIdx.ECI_Attack] = tempObj.GetComponentInChildren<UICheckbox>();
            
            tempObj = FindChild("Checkbox_Battle");  
            mCheckBoxes[(int)ECheckIdx.ECI_Battle] = tempObj.GetComponentInChildren<UICheckbox>();
            
            tempObj = FindChild("Checkbox_GodPower");  
            mCheckBoxes[(int)ECheckIdx.ECI_GodPower] = tempObj.GetComponentInChildren<UICheckbox>();
            
            tempObj = FindChild("Checkbox_City");  
            mCheckBoxes[(int)ECheckIdx.ECI_City] = tempObj.GetComponentInChildren<UICheckbox>();
                        
            tempObj = FindChild("Btn_Close");  
            mBtnClose = tempObj.GetComponentInChildren<UIImageButton>();
            
            tempObj = FindChild("Label_CurRank");  
            mCurRank = tempObj.GetComponentInChildren<UILabel>();
            
            tempObj = FindChild("Label_Title");  
            mTitle = tempObj.GetComponentInChildren<UILabel>();

            tempObj = FindChild("Label_Loading");
            mLoading = tempObj.GetComponentInChildren<UILabel>();
            // Stays hidden until a request is sent, because ClearRank shows it again.
            mLoading.gameObject.SetActive(false);

            tempObj = FindChild("Label_Score");
            mScoreDesc = tempObj.GetComponentInChildren<UILabel>();
            
            tempObj = FindChild("Label_CurScore");
            mCurScore = tempObj.GetComponentInChildren<UILabel>();
            
            tempObj = FindChild("PanelRank");  
            // GetComponentInChildren checks PanelRank itself first, so this is the panel's own
            // Transform. Rows are attached to it and cleared from it.
            mPanelRoot = tempObj.GetComponentInChildren<Transform>();
            mDragPanel = tempObj.GetComponentInChildren<UIDraggablePanel>();
            mPanelTable = tempObj.GetComponentInChildren<UITable>();

        }

        protected override void InitEvent()
        {
            base.InitEvent();

            mBtnClose.mOnClickBtn = OnClickClose;
            mCheckBoxes[(int)ECheckIdx.ECI_Power].onStateChange = OnStateChanged0;
            mCheckBoxes[(int)ECheckIdx.ECI_Level].onStateChange = OnStateChanged1;
            mCheckBoxes[(int)ECheckIdx.ECI_Attack].onStateChange = OnStateChanged2;
            mCheckBoxes[(int)ECheckIdx.ECI_Battle].onStateChange = OnStateChanged3;
            mCheckBoxes[(int)ECheckIdx.ECI_GodPower].onStateChange = OnStateChanged4;
            mCheckBoxes[(int)ECheckIdx.ECI_City].onStateChange = OnStateChanged5;
            // Paired with the unsubscribe in UnInitUI, which uses the same handler, so the
            // registration does not outlive the UI.
            Game.GetInstance().SubscribeNetNotify(RankInfoProtocol,HandleServerData);
            
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
            Game.GetInstance().UnsubscribeNetNotify(RankInfoProtocol,HandleServerData);
        }

        protected override void ResetVar()
        {
            // Each time the base class resets the window, this re-requests the category held in
            // mCurIndex, which is not reset here.
            RequestData();
        }

        void OnClickClose()
        {
            Hide();
        }

        /// <summary>
        /// Each wrapper binds a fixed index, since onStateChange passes only the checked state.
        /// </summary>
        void OnStateChanged0(bool check)
        {
            OnStateChanged(0, check);
        }

        void OnStateChanged1(bool check)
        {
            OnStateChanged(1, check);
        }

        void OnStateChanged2(bool check)
        {
            OnStateChanged(2, check);
        }

        void OnStateChanged3(bool check)
        {
            OnStateChanged(3, check);
        }

        void OnStateChanged4(bool check)
        {
            OnStateChanged(4, check);
        }

        void OnStateChanged5(bool check)
        {
            OnStateChanged(5, check);
        }

        void ClearRank()
        {
            mDragPanel.ResetPosition();
            mLoading.gameObject.SetActive(true);
            // Each child is detached before Destroy because Destroy only takes effect at the end
            // of the frame. A child that stayed attached would keep childCount above zero, and
            // this loop would never end.
            while (mPanelRoot.childCount > 0)
            {
                Transform child = mPanelRoot.GetChild(0);
                child.parent = null;
                GameObject.Destroy(child.gameObject);
            }
        }

        void RequestData()
        {
 	
            // Maps the tab index to the server's ranking_type. For example, index 3 (battle) sends
            // 6 and index 5 (city) sends 7, so the values do not follow the index order.
            int idx=mCurIndex;
            ReqRankingInfo sev = new ReqRankingInfo();
 		 	if(idx == 1)
            {
                sev.ranking_type = 1;
            }
            else if (idx == 2)
            {
                sev.ranking_type = 2;
            }
            else if (idx == 7)
            {
                sev.ranking_type = 3;
            }
            else if (idx == 3)
            {
                sev.ranking_type = 6;
            }
            else if (idx == 4)
            {
                sev.ranking_type = 5;
            }
            else if (idx == 5)
            {
                sev.ranking_type = 7;
            }
            else if (idx == 0)
            {
                sev.ranking_type = 3;
            }
            // Always asks for page 0.
            sev.page = 0;
            NetClient.GetInstance().SendData(sev.ToBin());
            // Clearing after sending means the old rows are gone and the loading label is visible
            // until HandleServerData runs.
            ClearRank();
        }
        void OnStateChanged(int index, bool check)
        {
            // Only a newly checked box acts. A false call, such as when a box is unchecked,
            // changes nothing and sends no request.
            if (check)
            {
                mCurIndex = index;
               
                if (index == 1)
                {
                    // Texts use NGUI color markup, where [c8c800] opens a color and [-] closes it.
                    mScoreDesc.text = "[c8c800]等级[-]";
                    mTitle.text = "[c8c800]前十名获得\"众神之巅\"称号";
                }
                else if (index == 2)
                {
                    mScoreDesc.text = "[c8c800]攻击[-]";
                    mTitle.text = "[c8c800]前十名获得\"攻无不克\"称号";
                }
                else if (index == 7)
                {
                    mScoreDesc.text = "[c8c800]防御[-]";
                    mTitle.text = "[c8c800]前十名获得\"坚不可摧\"称号";
                }
                else if (index == 3)
                {
                    mScoreDesc.text = "[c8c800]战功[-]";
                    mTitle.text = "[c8c800]前十名获得\"战功显赫\"称号";
                }
                else if (index == 4)
                {
                    mScoreDesc.text = "[c8c800]神力[-]";
                    mTitle.text = "[c8c800]前十名获得\"神之力量\"称号";
                }
                else if (index == 5)
                {
                    mScoreDesc.text = "[c8c800]封魔[-]";
                    mTitle.text = "[c8c800]前十名获得\"封魔使者\"称号";
                }
                else if (index == 0)
                {
                    mScoreDesc.text = "[c8c800]战力[-]";
                    mTitle.text = "[c8c800]前十名获得\"战力巅峰\"称号";
                }
                // Sent after mCurIndex is updated, so the request matches the new tab.
                RequestData();
            }
        }

        void HandleServerData(ushort protocol, byte[] data)
        {
            // Any other protocol delivered to this handler is ignored.
            if (protocol != RankInfoProtocol)
                return;
            // ClearRank turns the loading label on, so the label has to be hidden after this call
            // and not before it.
            ClearRank();
            mLoading.gameObject.SetActive(false);

            ByteArray byte2Arr = new ByteArray(data);
            NotifyRankingInfoBase msg = new NotifyRankingInfoBase();
            msg.FromBin(byte2Arr);

            // Ranks above 500 show the unranked text. A rank of 501 reads as unranked, while 500
            // is printed as is.
            if (msg.my_rank > 500)
            {
                mCurRank.text = "当前排名:  " + "未上榜";
            }
            else
            {
                mCurRank.text = "当前排名:  " + msg.my_rank;
            }

            // Picks the caption from the tab that is selected when the reply is handled.
            int idx = mCurIndex;
            if (idx == 1)
            {
                mCurScore.text = "当前等级: " + msg.my_value;
            }
            else if (idx == 2)
            {
                mCurScore.text = "当前攻击力: " + msg.my_value;
            }
            else if (idx == 7)
            {
                mCurScore.text = "当前防御力 :" + msg.my_value;
            }
            else if (idx == 3)
            {
                mCurScore.text = "当前战功 :" + msg.my_value;
            }
            else if (idx == 4)
            {
                mCurScore.text = "当前神力 :" + msg.my_value;
            }
            else if (idx == 5)
            {
                mCurScore.text = "封魔等级: " + msg.my_value;
            }
            else if (idx == 0)
            {
                mCurScore.text = "当前战力: " + msg.my_value;
            }

            
            // Builds one row per entry up to msg.count, reading items from index 0 to count - 1.
            for(int i=0;i<msg.count;++i)
            {
                GameObject go = Object.Instantiate(mRankItemPrefab) as GameObject;
                // Assigning parent keeps the world transform, so local position and scale are set
                // afterwards. The z value of -1 places the row slightly in front of the panel
                // plane.
                go.transform.parent = mPanelRoot;
                go.transform.localPosition = new Vector3(0f, 0f, -1.0f);
                go.transform.localScale = new Vector3(1f, 1f, 1f);           
                UILabel tempLable=go.transform.Find("Label_Level").GetComponent<UILabel>();
                tempLable.text = msg.items[i].score.ToString();
                tempLable = go.transform.Find("Label_Name").GetComponent<UILabel>();
                tempLable.text = msg.items[i].char_name;
                tempLable = go.transform.Find("Label_Rank").GetComponent<UILabel>();
                // The shown rank is the row's position, i + 1, and is not a value taken from the
                // message.
                tempLable.text = (i + 1).ToString();

            }
            // Lays out all the new rows in one pass after the loop.
            mPanelTable.Reposition();

        }

    }

}

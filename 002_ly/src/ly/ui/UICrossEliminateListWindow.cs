/*
 * Shows the cross-server elimination bracket, reading fight teams, support guesses and results
 * from CrossEliminateManager. RefreshFightTeamUI clones one battle item per team and adds a
 * lettered group label every four items. The buttons page through the list four items at a time,
 * open a player's stats (requested from the server), send a support guess or enter the ready room.
 * InitUI finds the child objects, InitEvent wires buttons and subscriptions, ResetUI rebuilds the
 * list on each show and HideUI destroys the clones. A Timer built from a hall-time message drives
 * the countdown label and forwards ticks to the ready window.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ly;
using zenvodor.protocol;
using Net;

namespace ly.ui
{
    public class UICrossEliminateListWindow : UIBaseWindow
    {
        /// <summary>
        /// Time left on the hall countdown, taken from mCountdownTime; 0 until a hall-time message
        /// has created the timer or after UnInitUI destroyed it.
        /// </summary>
        public float RemainHallTime
        {
            get
            {
                if (mCountdownTime != null)
                {
                    return mCountdownTime.Remain;
                }
                
                return 0;
            }
        }

        /// <summary>
        /// Collections start empty rather than null, so ClearFightTeamUI and the paging handlers
        /// can loop over them before the first refresh.
        /// </summary>
        public UICrossEliminateListWindow()
        {
            mPrefabName = "UICrossEliminateListWindow";

            mBattleItems = new GameObject[0];

            mTeamLabelObjs = new List<GameObject>();

            mFightTeam = new CrossEliminateManager.FightTeam[0];

            mGuessData = null;

            mFightResult = null;

            mCurCharId = 0;

            mCountdownTime = null;
        }

        protected override void InitUI()
        {
            base.InitUI();

            mAllHavenResult = false;

            GameObject playerListGridObj = FindChild("PlayerListGrid");
            mPlayersGrid = playerListGridObj.GetComponent<UIGrid>();
            mPlayersRollFixDis = playerListGridObj.GetComponent<UIRollFixedDis>();
            // Hidden template row under the grid; every battle item is a clone of it, placed under
            // the same parent so the grid positions the clones.
            mBattleItem0 = playerListGridObj.transform.FindChild("BattleItem0").gameObject;

            mDragPanel = FindChild("PlayerListPanel").GetComponent<UIDraggablePanel>();

            mLeftBtn = FindChild("LeftBtn").GetComponent<UIImageButton>();

            mRightBtn = FindChild("RightBtn").GetComponent<UIImageButton>();

            // Template for the group labels; clones are shifted along x per group in
            // RefreshFightTeamUI.
            mTeamLabelObj = FindChild("TeamLabel");

            mPlayerInfoPanel = FindChild("PlayerInfoPanel");
            mPlayerInfoCloseBtn = FindChild("InfoCloseBtn").GetComponent<UIImageButton>();

            mSupportBtn = FindChild("SupportBtn").GetComponent<UIImageButton>();

            mCloseBtn = FindChild("CloseBtn").GetComponent<UIImageButton>();

            mEnterReadyBtn = FindChild("EnterReadyBtn").GetComponent<UIImageButton>();
            mCountdownLabel = FindChild("CountdownLabel").GetComponent<UILabel>();

            mSupportLabel = FindChild("SupportLabel").GetComponent<UILabel>();
            mProcessLabel = FindChild("ProcessLabel").GetComponent<UILabel>();

            mRuleBtn = FindChild("RuleBtn").GetComponent<UIImageButton>();
            mRulePanel = FindChild("CrossRule");

            // Loads the rule panel prefab and parents it under mRulePanel with zero offset and
            // unit scale, so it fills the same spot each time the UI is built.
            UnityEngine.Object obj = UnityEngine.Resources.Load("UI/UICrossRulePanel");
            GameObject newBtn = UnityEngine.Object.Instantiate(obj) as GameObject;
            newBtn.name = "Rule";
            newBtn.transform.parent = mRulePanel.transform;
            newBtn.transform.localPosition = new Vector3(0f, 0f, 0f);
            newBtn.transform.localScale = new Vector3(1f, 1f, 1f);

            // The rule close button is looked up under mRulePanel and only hides the panel;
            // OnClickRuleBtn toggles it.
            UIButton ruleCloseBtn = mRulePanel.transform.FindChild("RuleCloseBtn").GetComponent<UIButton>();
            ruleCloseBtn.mOnClickBtn = new UIButton.OnClickBtn(OnClickRuleCloseBtn);
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
            
            // Destroying the timer here stops OnCountdownUpdate from writing to labels that no
            // longer exist.
            if (mCountdownTime != null)
            {
                mCountdownTime.Destroy();
                mCountdownTime = null;
            }
        }

        protected override void InitEvent()
        {
            base.InitEvent();

			mLeftBtn.mOnClickBtn = new UIImageButton.OnClickBtn(OnClickLeftBtn);

			mRightBtn.mOnClickBtn = new UIImageButton.OnClickBtn(OnClickRightBtn);

			mPlayerInfoCloseBtn.mOnClickBtn = new UIImageButton.OnClickBtn(OnClickInfoPanelCloseBtn);
			mSupportBtn.mOnClickBtn = new UIImageButton.OnClickBtn(OnClickSupportBtn);

			mCloseBtn.mOnClickBtn = new UIImageButton.OnClickBtn(OnClickCloseBtn);

			mEnterReadyBtn.mOnClickBtn = new UIImageButton.OnClickBtn(OnClickEnterReadyBtn);

            mRuleBtn.mOnClickBtn = new UIImageButton.OnClickBtn(OnClickRuleBtn);

            // Both server messages go to the single HanderServerData, which branches on the
            // protocol id.
            Game.GetInstance().SubscribeNetNotify((ushort)KMessage.KMSGIDX_REP_CROSS_WAR_PLAYER_DETAIL_INFO, HanderServerData);

            Game.GetInstance().SubscribeNetNotify((ushort)KMessage.KMSGIDX_NOTIFY_AUTO_JOIN_ROOM, HanderServerData);

            // A fight-list change and a guess-data change lead to the same full rebuild, because
            // checkboxes and win marks are set only while items are created.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CROSSELIMINATE_FIGHTLIST_CHANGE, OnFightListUpdate);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CROSSELIMINATE_GUESSDATA_CHANGE, OnFightListUpdate);
			// A war-state change refreshes only the stage text and group labels, not the items.
			ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CROSSELIMINATE_WARSTATE_CHANGE, OnWarStateUpdate);
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CROSSELIMINATE_FIGHTLIST_CHANGE, OnFightListUpdate);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CROSSELIMINATE_GUESSDATA_CHANGE, OnFightListUpdate);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CROSSELIMINATE_WARSTATE_CHANGE, OnWarStateUpdate);

            Game.GetInstance().UnsubscribeNetNotify((ushort)KMessage.KMSGIDX_REP_CROSS_WAR_PLAYER_DETAIL_INFO, HanderServerData);

            Game.GetInstance().UnsubscribeNetNotify((ushort)KMessage.KMSGIDX_NOTIFY_AUTO_JOIN_ROOM, HanderServerData);

			// Unhooking the callbacks keeps a destroyed window from receiving clicks.
			mLeftBtn.mOnClickBtn = null;

			mRightBtn.mOnClickBtn = null;

			mPlayerInfoCloseBtn.mOnClickBtn = null;

			mCloseBtn.mOnClickBtn = null;

			mEnterReadyBtn.mOnClickBtn = null;
            mRuleBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();

            // The stage texts are refreshed first, then the countdown shows zeros until the next
            // timer tick replaces it.
            SetProcessLable();

            mCountdownLabel.text = "00:00:00";

            mPlayerInfoPanel.SetActive(false);

            // Hidden before the rebuild; RefreshFightTeamUI turns it back on only when the local
            // player has a team and no result yet.
            mEnterReadyBtn.gameObject.SetActive(false);

            RefreshFightTeamUI();

            // Lays out the grid and returns the drag panel to its start position.
            mPlayersGrid.Reposition();
            mDragPanel.ResetPosition();

            mRulePanel.SetActive(false);
        }

        protected override void ResetVar()
        {
            base.ResetVar();

            // Clearing the viewed character means the support button sends nothing until a
            // player's info is opened again.
            mCurCharId = 0;
        }

        protected override void HideUI()
        {
            base.HideUI();

            mRulePanel.SetActive(false);

			// Clones are destroyed on hide; ResetUI rebuilds them on the next show.
			ClearFightTeamUI();
        }

        /// <summary>
        /// Destroys every cloned battle item and group label. mBattleItems keeps its length and
        /// references until RefreshFightTeamUI assigns a new array; the label list is emptied.
        /// </summary>
        private void ClearFightTeamUI()
        {
            for (int i = 0; i < mBattleItems.GetLength(0); i++)
            {
                Main.DestroyObjImmediate(mBattleItems[i]);
            }

			for (int i = 0; i < mTeamLabelObjs.Count; i++)
			{
				Main.DestroyObjImmediate(mTeamLabelObjs[i]);
			}

			mTeamLabelObjs.Clear();
        }

        private void RefreshFightTeamUI()
        {
            ClearFightTeamUI();

            // Takes the manager's current teams, guesses and results. The guess and result maps
            // are keyed by char_idx and may be null, which skips that marking.
            mFightTeam = CrossEliminateManager.GetInstance().FightTeams;
            mGuessData = CrossEliminateManager.GetInstance().GuessDatas;
            mFightResult = CrossEliminateManager.GetInstance().FightResults;

            // One battle item per team, stored at the same index as its team so the paging
            // handlers can step by index.
            int count = mFightTeam.GetLength(0);
            mBattleItems = new GameObject[count];

            int teamIdx = 0;
            int haveResultCount = 0;

            // Recomputed below from how many teams already have a winner.
            mAllHavenResult = false;

            for (int idx = 0; idx < count; idx++)
            {
                // Each clone copies the template's local position, rotation and scale; the grid
                // Reposition call after the loop places it.
                GameObject newBattleItem = UnityEngine.Object.Instantiate(mBattleItem0) as GameObject;
                newBattleItem.transform.parent = mBattleItem0.transform.parent;
                newBattleItem.transform.localPosition = mBattleItem0.transform.localPosition;
                newBattleItem.transform.localRotation = mBattleItem0.transform.localRotation;
                newBattleItem.transform.localScale = mBattleItem0.transform.localScale;

                Transform player0Transform = newBattleItem.transform.FindChild("Player0Btn");
                UIButton player0Btn = player0Transform.GetComponent<UIButton>();
                // The button carries the player's StrongInfo in Param, which OnClickPlayerInfoBtn
                // reads back. player0 is dereferenced without a check, so every team is expected
                // to have one.
                player0Btn.mOnClickBtnEx = new UIButton.OnClickBtnEx(OnClickPlayerInfoBtn);
				player0Btn.Param = mFightTeam[idx].player0;
                player0Transform.FindChild("Name").GetComponent<UILabel>().text = TextEncode.Convert.Utf82Unicode(mFightTeam[idx].player0.char_name);

                Transform player1Transform = newBattleItem.transform.FindChild("Player1Btn");
                UIButton player1Btn = player1Transform.GetComponent<UIButton>();
                // A missing player1 is a team without an opponent: the name is blank and the
                // button gets no click handler.
                if (mFightTeam[idx].player1 != null)
                {
                    player1Btn.mOnClickBtnEx = new UIButton.OnClickBtnEx(OnClickPlayerInfoBtn);
					player1Btn.Param = mFightTeam[idx].player1;
                    player1Transform.FindChild("Name").GetComponent<UILabel>().text = TextEncode.Convert.Utf82Unicode(mFightTeam[idx].player1.char_name);
                }
                else
                {
                    player1Transform.FindChild("Name").GetComponent<UILabel>().text = "";
                }

                if(mGuessData != null)
                {
                    // A player is shown as supported when their char_idx is a key in the guess
                    // map.
                    if(mGuessData.ContainsKey(mFightTeam[idx].player0.char_idx))
                    {
                        newBattleItem.transform.FindChild("Player0ChkBtn").GetComponent<UICheckbox>().isChecked = true;
                    }

                    if(mFightTeam[idx].player1 != null && mGuessData.ContainsKey(mFightTeam[idx].player1.char_idx))
                    {
                        newBattleItem.transform.FindChild("Player1ChkBtn").GetComponent<UICheckbox>().isChecked = true;
                    }
                }

                if(mFightResult != null)
                {
                    Transform WinSpriteTransform = newBattleItem.transform.FindChild("WinSprite");

                    // The WinSprite is moved to the world position of Win0 or Win1 for whichever
                    // player appears in the results; player0 is checked first. Only teams with a
                    // winner count toward haveResultCount.
                    if(mFightResult.ContainsKey(mFightTeam[idx].player0.char_idx))
                    {
                        WinSpriteTransform.position = newBattleItem.transform.FindChild("Win0").position;
                        WinSpriteTransform.gameObject.SetActive(true);

                        haveResultCount++;
                    }
                    else if(mFightTeam[idx].player1 != null && mFightResult.ContainsKey(mFightTeam[idx].player1.char_idx))
                    {
                        WinSpriteTransform.position = newBattleItem.transform.FindChild("Win1").position;
                        WinSpriteTransform.gameObject.SetActive(true);

                        haveResultCount++;
                    }
                    else
                    {
                        WinSpriteTransform.gameObject.SetActive(false);
                    }
                }
                
                string preStr;
                // Pads the index to two digits, for example 3 becomes mBattleItem03 and 12 stays
                // mBattleItem12, so names sort in index order for fewer than 100 items. The paging
                // buttons pass these names to Recenter.
                if(idx < 10)
                {
                    preStr = "0" + idx.ToString();
                }
                else
                {
                    preStr = idx.ToString();
                }

                newBattleItem.name = string.Format("mBattleItem{0}", preStr);

                newBattleItem.SetActive(true);
                
                mBattleItems[idx] = newBattleItem;


                // Items 0, 4, 8 … each start a group. Their label is shifted right by cellWidth *
                // teamIdx * 2; with cellWidth 200 the second group (teamIdx 1) sits 400 units from
                // the template.
                if (idx % 4 == 0)
                {
                    GameObject newTeamLabel = UnityEngine.Object.Instantiate(mTeamLabelObj) as GameObject;
                    newTeamLabel.transform.parent = mTeamLabelObj.transform.parent;
                    Vector3 newLabelPosition = mTeamLabelObj.transform.localPosition;
                    newLabelPosition.x = newLabelPosition.x + mPlayersGrid.cellWidth * teamIdx * 2;
                    newTeamLabel.transform.localPosition = newLabelPosition;
                    newTeamLabel.transform.localRotation = mTeamLabelObj.transform.localRotation;
                    newTeamLabel.transform.localScale = mTeamLabelObj.transform.localScale;
                    newTeamLabel.SetActive(true);

                    mTeamLabelObjs.Add(newTeamLabel);

					int strongNum = CrossEliminateManager.GetInstance().StrongNum;

					// The group letter is ASCII 65 plus the group index: group 0 is A, group 1 is
					// B.
					char text = (char)(teamIdx + 65);

					if (strongNum != 0 && strongNum % 2 == 0)
					{
						newTeamLabel.GetComponent<UILabel>().text = string.Format("{0}组", text);
					}
					else
					{
                        newTeamLabel.GetComponent<UILabel>().text = string.Format("{0}组", text);
					}

                    teamIdx++;
                }
            }

            // All teams have a result when the counts match. With no teams both are 0, so the flag
            // is set; with a null result map it is set only when there are no teams.
            if(haveResultCount == count)
            {
                mAllHavenResult = true;
            }

            mPlayersGrid.Reposition();
            mDragPanel.ResetPosition();

            // Centers the view on the first battle item so paging starts from the beginning.
            if (mBattleItems.GetLength(0) > 0)
            {
                mPlayersRollFixDis.Recenter(true, mBattleItems[0].name);
            }

            CrossEliminateManager.FightTeam localPlayerTeam = CrossEliminateManager.GetInstance().LocalPlayerTeam;
            uint localPlayerID = Game.GetInstance().LocalPlayerID.obj_idx;

			if (localPlayerTeam != null)
			{
                // The teammate slot becomes 0 when player1 is missing. The button is shown unless
                // the result map contains the local player's id or the team's player1 id.
                uint localPlayerTeamSecondId = (null == localPlayerTeam.player1) ? 0 : localPlayerTeam.player1.char_idx;
                if (mFightResult == null || (!mFightResult.ContainsKey(localPlayerID) && !mFightResult.ContainsKey(localPlayerTeamSecondId)))
                {
                    mEnterReadyBtn.gameObject.SetActive(true);
                }
			}
        }

        //设置倒计时
        public void SetCountdownTime(float remainTime)
        {
            // Writes the label once without a timer.
            mCountdownLabel.text = Timer.GetFMTTime2 (remainTime);
        }

        /// <summary>
        /// Timer tick. The timer is created with seconds * 1000, so remainTime is on that scale;
        /// ticks at or below 1000 update this label but are not forwarded to the ready window's
        /// callback.
        /// </summary>
        private void OnCountdownUpdate(float remainTime)
        {
            mCountdownLabel.text = Timer.GetFMTTime2(remainTime);

            if (remainTime > 1000f && UICrossEliminateReadyWindow.OnCountdownUpdateCallback != null) 
                UICrossEliminateReadyWindow.OnCountdownUpdateCallback(remainTime);
        }

        /// <summary>
        /// Puts "-" in every stat label so the previous player's numbers are not shown while the
        /// detail request is pending.
        /// </summary>
        private void InitPlayerInfo()
        {
            mPlayerInfoPanel.transform.FindChild("LabelStrength").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelIntellent").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelStunt").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelLife").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelStuntAtk").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelStuntDef").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelPhyAtk").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelPhyDef").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelManaAtk").GetComponent<UILabel>().text = "-";
            mPlayerInfoPanel.transform.FindChild("LabelManaDef").GetComponent<UILabel>().text = "-";
        }

        /// <summary>
        /// The support hint depends on CanGuess and EliminateProcess 1 or 2; any other stage leaves
        /// both labels as they were.
        /// </summary>
        private void SetProcessLable() 
        {
            if(CrossEliminateManager.GetInstance().CanGuess)
            {
                if(CrossEliminateManager.GetInstance().EliminateProcess == 1)
                {
                    mSupportLabel.text = "支持你认为能够进入四强的玩家，赢可得4倍奖励，输则返回50%";
                }
                else if(CrossEliminateManager.GetInstance().EliminateProcess == 2)
                {
                    mSupportLabel.text = "支持你认为能够获得冠军的玩家，赢可得8倍奖励，输则不返还";
                }
            }
            else
            {
                if(CrossEliminateManager.GetInstance().EliminateProcess == 1)
                {
                    mSupportLabel.text = "排位赛四强竞猜已经结束";
                }
                else if(CrossEliminateManager.GetInstance().EliminateProcess == 2)
                {
                    mSupportLabel.text = "排位赛冠军竞猜已经结束";
                }
            }
            
            int strongNum = CrossEliminateManager.GetInstance().StrongNum;
            if (CrossEliminateManager.GetInstance().EliminateProcess == 1)
            {
                // The stage text gives the field size and half of it with integer division:
                // StrongNum 16 gives 16 and 8, 5 gives 5 and 2.
                mProcessLabel.text = string.Format("当前赛程: 排位赛第一天，{0}进{1}", strongNum, (int)(strongNum / 2));   
            }
            else if (CrossEliminateManager.GetInstance().EliminateProcess == 2)
            {
                // On day two, 2 or fewer remaining players show the final text instead of "N to
                // N/2".
                if (strongNum <= 2)
                {
                    mProcessLabel.text = string.Format("当前赛程: 排位赛第二天，冠军争夺赛");
                }
                else
                {
                    mProcessLabel.text = string.Format("当前赛程: 排位赛第二天，{0}进{1}", strongNum, (int)(strongNum / 2));
                }
            }
        }

		private void OnClickPlayerInfoBtn(UIButton btn)
		{
            // Param holds the StrongInfo set in RefreshFightTeamUI; a button without one yields
            // null and the click does nothing.
            zenvodor.app.cross_war.StrongInfo info = (zenvodor.app.cross_war.StrongInfo)btn.Param;
            if(info == null)
            {
                return;
            }

            mPlayerInfoPanel.transform.FindChild("PlayerName").GetComponent<UILabel>().text = TextEncode.Convert.Utf82Unicode(info.char_name);

			InitPlayerInfo();

            mPlayerInfoPanel.SetActive(true);

            // Remembered for OnClickSupportBtn, which sends this id as the guess.
            mCurCharId = info.char_idx;

            zenvodor.protocol.c2ss.ReqCrossWarPlayerDetailInfo playerInfoMsg = new zenvodor.protocol.c2ss.ReqCrossWarPlayerDetailInfo();
            playerInfoMsg.char_idx = info.char_idx;
            // The reply comes back through HanderServerData to OnRepPlayerInfo. It is not matched
            // against mCurCharId, so the latest reply fills the panel.
            Net.NetClient.GetInstance().SendData(playerInfoMsg.ToBin());
		}

		private void OnClickInfoPanelCloseBtn()
		{
			mPlayerInfoPanel.SetActive(false);
		}

        private void OnClickSupportBtn()
        {
            // The guess limit is checked locally by counting entries in the manager's guess map:
            // at most 4 in stage 1 and 1 in stage 2. Example: in stage 1 with 3 guesses a click
            // still sends; once the map holds 4, clicks show a notice instead.
            if(CrossEliminateManager.GetInstance().CanGuess)
            {
                Dictionary<uint, bool> guessDatas = CrossEliminateManager.GetInstance().GuessDatas;

                if(CrossEliminateManager.GetInstance().EliminateProcess == 1)
                {
                    if(guessDatas.Count >= 4)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage("您已经进行了四强竞猜");
                        return;
                    }
                }
                else
                {
                    if(CrossEliminateManager.GetInstance().EliminateProcess == 2)
                    {
                        if(guessDatas.Count >= 1)
                        {
                            UINotifyMessageManager.GetInstance().ShowMessage("您已经进行了冠军竞猜");
                            return;
                        }
                    }
                }
                
                // 0 means no player has been opened since ResetVar, so no request is sent.
                if(mCurCharId != 0)
                {
                    zenvodor.protocol.c2ss.ReqCrossWarGuessWinPlayer playerInfoMsg = new zenvodor.protocol.c2ss.ReqCrossWarGuessWinPlayer();
                    playerInfoMsg.guess_win_id = mCurCharId;
                    Net.NetClient.GetInstance().SendData(playerInfoMsg.ToBin());
                }
            }
            else
            {
                if(CrossEliminateManager.GetInstance().EliminateProcess == 1)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage("排位赛四强竞猜已经结束");
                }
                else
                {
                    if(CrossEliminateManager.GetInstance().EliminateProcess == 2)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage("排位赛冠军竞猜已经结束");
                    }
                }
            }
        }

		private void OnClickCloseBtn()
		{
			Hide();
            // Closing the list also stops the cross-server integration, not just this window.
            CrossServerIntegration.GetInstance().Stop();
		}

		/// <summary>
		/// Called by the button and by the auto-join server notice, so both go through the same
		/// checks. A missing team or a team with only one player ends with a notice. A finished
		/// room or a bracket where every team has a winner ends likewise. Otherwise this window
		/// hides, the enter-room request is sent and the ready window is shown, created first if
		/// the manager has none.
		/// </summary>
		private void OnClickEnterReadyBtn()
        {
            CrossEliminateManager.FightTeam localPlayerTeam = CrossEliminateManager.GetInstance().LocalPlayerTeam;
            if (localPlayerTeam != null)
            {
                if (localPlayerTeam.player0 == null ||
                   localPlayerTeam.player1 == null)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage("当前小组赛中没有匹配的对手，您可以直接晋级");
                    return;
                }
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage("当前小组赛中没有找到您的参赛信息");
                return;
            }

            byte msgState = CrossEliminateManager.GetInstance().RoomState;
            // mAllHavenResult comes from the last RefreshFightTeamUI, so it reflects the data
            // shown at that time.
            if (msgState == (byte)zenvodor.app.cross_war.CrossWarRoomStatus.CROSS_WAR_RANK_ROOM_STAT_FINISH || mAllHavenResult)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("与对手的战斗已结束"); 

                return;
            }

            Hide();

            zenvodor.protocol.c2ss.ReqCrossWarEnterRoom readyEnterMsg = new zenvodor.protocol.c2ss.ReqCrossWarEnterRoom();
            Net.NetClient.GetInstance().SendData(readyEnterMsg.ToBin());

            UIBaseWindow readyWindow = UIManager.GetInstance().GetWindow("UICrossEliminateReadyWindow");
            if (readyWindow == null)
            {
                readyWindow = UIManager.GetInstance().CreateWindow("UICrossEliminateReadyWindow");
            }

            if (readyWindow != null)
            {
                readyWindow.Show();
            }
        }

        /// <summary>
        /// Finds the index of the centered battle item and moves back one group of four. Example:
        /// centered on item 6 recenters item 2; on item 2 the target is -2 and nothing happens.
        /// </summary>
        private void OnClickLeftBtn()
        {
            if (mPlayersRollFixDis.centeredObject == null)
            {
                return;
            }

            GameObject objCurPlayerShow = mPlayersRollFixDis.centeredObject;

            int fightTeamCount = mBattleItems.GetLength(0);
            GameObject pGoScrollItem;
            int index = 0;
            for (; index < fightTeamCount; index++)
            {
                pGoScrollItem = mBattleItems[index];
                if (objCurPlayerShow == pGoScrollItem.gameObject)
                {
                    break;
                }
            }

            // The step of 4 matches the size of a group under one team label.
            index -= 4;
            if (index >= 0)
            {
                pGoScrollItem = mBattleItems[index];

                mPlayersRollFixDis.Recenter(true, pGoScrollItem.name);
            }
        }

        /// <summary>
        /// Same search as OnClickLeftBtn, stepping forward four. Example: with 8 items, item 2
        /// moves to 6 and item 6 stays because 10 is out of range.
        /// </summary>
        private void OnClickRightBtn()
        {
            if (mPlayersRollFixDis.centeredObject == null)
            {
                return;
            }

            GameObject objCurPlayerShow = mPlayersRollFixDis.centeredObject;

            int fightTeamCount = mBattleItems.GetLength(0);
            GameObject pGoScrollItem;
            int index = 0;
            for (; index < fightTeamCount; index++)
            {
                pGoScrollItem = mBattleItems[index];
                if (objCurPlayerShow == pGoScrollItem.gameObject)
                {
                    break;
                }
            }

            index += 4;
            if (index < fightTeamCount)
            {
                pGoScrollItem = mBattleItems[index];

                mPlayersRollFixDis.Recenter(true, pGoScrollItem.name);
            }
        }

        private void OnClickRuleCloseBtn()
        {
            mRulePanel.SetActive(false);
        }

        private void OnClickRuleBtn()
        {
            // Toggles the rule panel; its own close button only hides it.
            mRulePanel.SetActive(!mRulePanel.activeSelf);
        }

		private void OnRepPlayerInfo(zenvodor.protocol.ss2c.RepCrossWarPlayerDetailInfo info)
		{
            // Replies that arrive while the window is hidden are dropped; the next click requests
            // them again.
            if(!IsShow)
            {
                return;
            }

			// Fills the ten stat labels that InitPlayerInfo set to "-".
			if (info != null)
			{
				mPlayerInfoPanel.transform.FindChild("LabelStrength").GetComponent<UILabel>().text = info.strength.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelIntellent").GetComponent<UILabel>().text = info.intelligence.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelStunt").GetComponent<UILabel>().text = info.stunt.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelLife").GetComponent<UILabel>().text = info.hp.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelStuntAtk").GetComponent<UILabel>().text = info.stunt_attack.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelStuntDef").GetComponent<UILabel>().text = info.stunt_defence.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelPhyAtk").GetComponent<UILabel>().text = info.physics_attack.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelPhyDef").GetComponent<UILabel>().text = info.physics_defence.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelManaAtk").GetComponent<UILabel>().text = info.magic_attack.ToString();
				mPlayerInfoPanel.transform.FindChild("LabelManaDef").GetComponent<UILabel>().text = info.magic_defence.ToString();
			}
		}

        // 组队列表有更新
        private void OnFightListUpdate(CEventBaseArgs data)
        {
            // Updates while hidden are ignored; ResetUI rebuilds from the manager when the window
            // is shown again.
            if(!IsShow)
            {
                return;
            }
            
            RefreshFightTeamUI();
        }

		private void OnWarStateUpdate(CEventBaseArgs data)
		{
            if(!IsShow)
            {
                return;
            }   

			SetProcessLable();
			int strongNum = CrossEliminateManager.GetInstance().StrongNum;

			// Relabels the existing group labels A, B, … in list order without rebuilding the
			// items; a StrongNum of 0 leaves them unchanged.
			if (strongNum != 0)
			{
				for (int teamIdx = 0; teamIdx < mTeamLabelObjs.Count; teamIdx++)
				{
                    char text = (char)(teamIdx + 65);
                    mTeamLabelObjs[teamIdx].GetComponent<UILabel>().text = string.Format("{0}组", text);
				}
			}
		}

        private void HanderServerData(ushort protocol, byte[] data)
        {
            // One ByteArray wraps the payload; each case decodes its own message type from it.
            Net.ByteArray msg = new Net.ByteArray(data);

            switch (protocol)
            {
                case (ushort)KMessage.KMSGIDX_NOTIFY_HALL_TIME:
                    {
                        zenvodor.protocol.ss2c.NotifyHallTime hallMsg = new zenvodor.protocol.ss2c.NotifyHallTime();
                        hallMsg.FromBin(msg);
                        Game.GetInstance().Log(">>>KMSGIDX_NOTIFY_HALL_TIME " + hallMsg.second);
                        // Any earlier timer is destroyed first so only one timer drives the label.
                        // The new one counts down from the sent seconds times 1000 and calls
                        // OnCountdownUpdate.
                        if (mCountdownTime != null)
                        {
                            mCountdownTime.Destroy();
                            mCountdownTime = null;
                        }

                        mCountdownTime = new Timer((int)hallMsg.second * 1000, false, 1000f, OnCountdownUpdate);
                    }
                    break;
                case (ushort)KMessage.KMSGIDX_REP_CROSS_WAR_PLAYER_DETAIL_INFO:
                    {
                        zenvodor.protocol.ss2c.RepCrossWarPlayerDetailInfo playerInfoMsg = new zenvodor.protocol.ss2c.RepCrossWarPlayerDetailInfo();
                        playerInfoMsg.FromBin(msg);
                        Game.GetInstance().Log(">>>KMSGIDX_REP_CROSS_WAR_PLAYER_DETAIL_INFO ");
                        OnRepPlayerInfo(playerInfoMsg);
                    }
                    break;
                case (ushort)KMessage.KMSGIDX_NOTIFY_AUTO_JOIN_ROOM:
                    {
                        Game.GetInstance().Log(">>>KMSGIDX_NOTIFY_AUTO_JOIN_ROOM ");

                        // The server asked the client to join the room, so it runs the same checks
                        // and steps as pressing the enter button.
                        OnClickEnterReadyBtn();
                    }
                    break;
                default:
                    break;
            }

        }

        private GameObject mTeamLabelObj;
        private GameObject mBattleItem0;
        private GameObject mPlayerInfoPanel;
        private GameObject mRulePanel;

        /// <summary>
        /// Clones for the current teams, same order as mFightTeam.
        /// </summary>
        private GameObject[] mBattleItems;
		/// <summary>
		/// One label for each group of four battle items.
		/// </summary>
		private List<GameObject> mTeamLabelObjs;

        private UIGrid mPlayersGrid;
        private UIRollFixedDis mPlayersRollFixDis;
        private UIDraggablePanel mDragPanel;

        private UIImageButton mLeftBtn;
        private UIImageButton mRightBtn;
        private UIImageButton mPlayerInfoCloseBtn;
        private UIImageButton mSupportBtn;
		private UIImageButton mCloseBtn;
        private UIImageButton mEnterReadyBtn;
        private UIImageButton mRuleBtn;

        private UILabel mCountdownLabel;
        private UILabel mSupportLabel;
        private UILabel mProcessLabel;
        
        private Timer mCountdownTime;

        private CrossEliminateManager.FightTeam[] mFightTeam;
        private Dictionary<uint, bool> mGuessData;
        private Dictionary<uint, bool> mFightResult;
        /// <summary>
        /// char_idx of the player whose info panel was last opened; 0 means none.
        /// </summary>
        private uint mCurCharId;
        /// <summary>
        /// True when every team in the last refresh has a winner; blocks entering the ready room.
        /// </summary>
        private bool mAllHavenResult;
    }
}

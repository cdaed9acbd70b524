/*
 * Runs a chat window with four channel tabs (world, guild, private and team), a player list for
 * each tab, a pop-up menu for acting on a chosen player, emoji and voice input, and a small notice
 * strip for the main screen. Incoming messages arrive through the CE_CHAT_RECVMSG client event and
 * are routed by chat type to a handler for that channel. The handler either draws the message into
 * that tab's message panel or, when the tab's HTML panel is inactive, queues it in UIChatMgr's
 * unresolved dictionary. Choosing a tab turns off every HTML panel and recenters the text-list
 * grid; when centering finishes, the centred tab's panel is turned back on, the send channel is
 * switched and that tab's queued messages are replayed. Player lists are rebuilt from UIChatMgr,
 * RelationManager, GuildManager and TeamManager data. Clicked message links are split on commas
 * into fields that select a player, join a room or play a voice clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using fsm;
using ly;
using zenvodor.data;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using zenvodor.app.chat;
using zenvodor.app.relation;
using zenvodor.app.guild;
using zenvodor.app.team;

namespace ly.ui
{

#region "聊天窗口"
/// <summary>
/// Keeps the widget references that InitUI finds once and that every handler shares; chat state
/// such as the whisper target, pages, private sessions and queued messages is read from UIChatMgr.
/// InitEvent must run after InitUI because it attaches handlers to those widgets.
/// </summary>
public class UIChatWindow : UIBaseWindow
{  
	/// <summary>
	/// Root of the full chat window. Its activeSelf gates every player-list refresh, and through
	/// IsHTMLActived it also decides whether channel messages are drawn or queued.
	/// </summary>
	private GameObject mChatWindowObj = null;
	/// <summary>
	/// Root of the notice strip. While it is inactive, CanResoloveMessage returns false for
	/// main-interface messages, so they are queued.
	/// </summary>
	private GameObject mChatMsgNoticeObj = null;
	/// <summary>
	/// Pop-up menu for a selected player. OnCheckPlayer or a player link shows it; UncheckPlayer
	/// and the menu actions hide it.
	/// </summary>
	private GameObject mChatPopMenuObj = null;
	private UIChatMsgNotice mChatMsgNotice = null;
	
	private ChatInput mChatInput = null;
	private UICheckbox mPrivateCheckbox = null;
	private UICheckbox mWorldCheckbox = null;
	private UICheckbox mGuildCheckbox = null;
    private UICheckbox mTeamCheckbox = null;
	
	/// <summary>
	/// Grid holding the text lists named TextList1 to TextList4, which serve world, guild, private
	/// and team in that order; every handler looks up its list by these names.
	/// </summary>
	private UITextListGrid mTextListGird = null;
	/// <summary>
	/// Centering helper on the text-list grid. Its onFinished callback is where tab switching
	/// actually completes.
	/// </summary>
	private UICenterOnChild mTextListCenter = null;
	public UIImageButton mSwitchChatBtn = null;
	private UIButton mPrivateChatBtn = null;
	private UIButton mAddFriendBtn = null;
	private UIButton mLookInfoBtn = null;
	private UIButton mBlockBtn = null;
	private UILabel labelOfBlockBtn = null;
	private UIImageButton mCloseBtn = null;
	private UIPanel panelSmiles = null;
	private UIButton buttonKeep = null;
	private UIButton buttonKeyboard = null;
	private UIButton buttonSpeech = null;
	private UIButton buttonSmiles = null;
	private UIButton buttonSend = null;
	private UIPanel panelEffect4Speech = null;
	/// <summary>
	/// Voice recorder and player on the window root. It is taken from the root, or added there, in
	/// InitUI.
	/// </summary>
	private YwVoice voiceController = null;
			
	private UIGrid gridPlayers = null;
	private UIGrid gridPlayers4Private = null;
	private UIGrid gridPlayers4Guild = null;
    private UIGrid gridPlayers4Team = null;
	/// <summary>
	/// Glow on the private tab. It is lit when someone else's private message arrives while the tab
	/// is unchecked, and cleared when the tab is checked.
	/// </summary>
	private GameObject effect4PrivateChat = null;
    
    private UIButton ButtonPagenext = null;
	private UIButton ButtonPageprev = null;
	private UILabel LabelPageinfo = null; 
	
	/// <summary>
	/// Tracks whether mChatWindowObj is shown. Each place that shows or hides the window sets this
	/// flag at the same time.
	/// </summary>
	private bool mIsShowFullWindow=false;

	public Transform ChatBtnPos;
	/// <summary>
	/// Player behind the last checked row. OnCheckPlayer sets it, OnClickPrivateChatBtn reads it
	/// and UncheckPlayer clears it.
	/// </summary>
	private NotifyOnlineCharInfo playerSelected = null;
    /// <summary>
    /// Row checkbox that UncheckPlayer must reset.
    /// </summary>
    private UICheckbox checkedPlayer = null;

    /// <summary>
    /// Set by OnClickPrivateChatBtn. UpdateSessionOfPrivateChatChanged rebuilds TextList3 only
    /// while it is true, then clears it.
    /// </summary>
    private bool isSessionOfPrivateChatChanged = false;
	
	public UIChatWindow()
	{
		mPrefabName = "UIChatWindow";
		mIsShowFullWindow = false;
	}

	/// <summary>
	/// Entry point for link clicks from the notice strip's HTML listener and from the message
	/// panels; it forwards to the link parser.
	/// </summary>
	public void OnLinkClick(GameObject senderGo, string linktext)
	{
        OnClikHyperLink(senderGo, linktext);
	}

	
	protected override void InitUI()
	{
        base.InitUI(); 
        
        // Sets global HTML engine hooks: a logger, the NGUI device, the link hover colour, the
        // pressed factor, and the function name that rendered links call.
        HTMLEngine.HtEngine.RegisterLogger(new HTMLEngine.Unity3D.Unity3DLogger());
		HTMLEngine.HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
		HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtColor.Parse("#FF4444");
		HTMLEngine.HtEngine.LinkPressedFactor = 0.2f;
		HTMLEngine.HtEngine.LinkFunctionName = "onLinkClicked";
		
		// SetBTNTransparent searches for the switch button's sprites beneath this anchor.
		ChatBtnPos = FindChild("BLAnchor").transform;
		
		mChatMsgNoticeObj = FindChild("ChatMsgNotice");
		
		// The notice object is turned on only while its UIChatMsgNotice is fetched, then hidden
		// until SetChatNoticeVisible shows it.
		mChatMsgNoticeObj.SetActive(true);
		mChatMsgNotice = mChatMsgNoticeObj.GetComponent<UIChatMsgNotice>();
		mChatMsgNoticeObj.SetActive(false);
		
		mChatWindowObj = FindChild("ChatWindow");
		
		// The window is forced active for the lookups below, because GetComponentInChildren
		// without includeInactive skips inactive objects. It is hidden again once the lookups
		// finish.
		if(mChatWindowObj.activeSelf == false)
		{
			mChatWindowObj.SetActive(true);
		}
			
		// Reuses a YwVoice that is already on the root and adds one only when none exists, so the
		// root ends up with a single recorder.
		voiceController =  mUIObject.GetComponent<YwVoice>();
		if(voiceController == null) {
			voiceController = mUIObject.AddComponent<YwVoice>();
		}
			
		GameObject obj = FindChild("PanelPlayers");
		gridPlayers = obj.GetComponentInChildren<UIGrid>();
		obj = FindChild("PanelPlayers4Private");		
		gridPlayers4Private = obj.GetComponentInChildren<UIGrid>();
		// Only the world grid starts visible; the tab handlers switch the other grids in.
		gridPlayers4Private.gameObject.SetActive(false);
		obj = FindChild("PanelPlayers4Guild");	
		gridPlayers4Guild = obj.GetComponentInChildren<UIGrid>();
		gridPlayers4Guild.gameObject.SetActive(false);
        obj = FindChild("PanelPlayers4Team");
        gridPlayers4Team = obj.GetComponentInChildren<UIGrid>();
        gridPlayers4Team.gameObject.SetActive(false);
		obj =  FindChild("ChatInput");
		mChatInput = obj.GetComponentInChildren<ChatInput>();
		obj = FindChild("PrivateCheckbox");
		mPrivateCheckbox = obj.GetComponentInChildren<UICheckbox>();
		// Glow child named Effect under the private checkbox, hidden at start.
		effect4PrivateChat = obj.transform.FindChild("Effect").gameObject;
		effect4PrivateChat.SetActive(false);
		obj = FindChild("GuildCheckbox");
		mGuildCheckbox = obj.GetComponentInChildren<UICheckbox>();
		obj = FindChild("WorldCheckbox");
		mWorldCheckbox = obj.GetComponentInChildren<UICheckbox>();
        obj = FindChild("TeamCheckbox");
        mTeamCheckbox = obj.GetComponentInChildren<UICheckbox>();
		obj = FindChild("TextListGrid");
		mTextListGird = obj.GetComponentInChildren<UITextListGrid>();
		mTextListCenter = obj.GetComponentInChildren<UICenterOnChild>();
		obj = FindChild("CloseBtn");
		mCloseBtn = obj.GetComponentInChildren<UIImageButton>();
		mChatPopMenuObj = FindChild("ChatPopMenu");
		// The pop menu is turned on only while its buttons and label are fetched, and turned off
		// again a few lines later.
		mChatPopMenuObj.SetActive(true);
		obj = FindChild("PrivateChatBtn");
		mPrivateChatBtn = obj.GetComponentInChildren<UIButton>();
		mAddFriendBtn = FindChild("AddFriendBtn").GetComponentInChildren<UIButton>();
		mLookInfoBtn = FindChild("LookInfoBtn").GetComponentInChildren<UIButton>();
		mBlockBtn = FindChild("BlockBtn").GetComponentInChildren<UIButton>();
		labelOfBlockBtn = mBlockBtn.GetComponentInChildren<UILabel>();
		mChatPopMenuObj.SetActive(false);
		obj = FindChild("ButtonPagenext");
		ButtonPagenext = obj.GetComponentInChildren<UIButton>();
		obj = FindChild("ButtonPageprev");
		ButtonPageprev = obj.GetComponentInChildren<UIButton>();
		obj = FindChild("LabelPageinfo");
		LabelPageinfo = obj.GetComponentInChildren<UILabel>();
        // The send and emoji buttons sit under the ChatInput object, so they are searched from
        // mChatInput rather than from the window root.
        obj = ((Transform)mChatInput.transform.FindChild("ButtonSend")).gameObject;
        buttonSend = obj.GetComponentInChildren<UIButton>();

        obj = ((Transform)mChatInput.transform.FindChild("ButtonSmiles")).gameObject;
        buttonSmiles = obj.transform.GetComponent<UIButton>();

        obj = FindChild("ButtonKeep");
        buttonKeep = obj.transform.GetComponent<UIButton>();

        obj = FindChild("ButtonKeyboard");
        buttonKeyboard = obj.transform.GetComponent<UIButton>();

        obj = FindChild("ButtonSpeech");
        buttonSpeech = obj.transform.GetComponent<UIButton>();

		obj = FindChild("PanelEffect4Speech");
		panelEffect4Speech = obj.transform.GetComponent<UIPanel>();
		// Speech effect panel stays hidden until OnButtonKeep starts a recording.
		panelEffect4Speech.gameObject.SetActive(false);
		obj = FindChild("PanelSmiles");
		if(obj != null) {
			panelSmiles = obj.GetComponent<UIPanel>();
			
			Transform itemsTransform = obj.transform.FindChild("Items");
			if(itemsTransform != null) {
				Transform itemTransformNew = null;
				// Button00 is the model that missing emoji buttons are cloned from.
				GameObject itemGoModel = itemsTransform.FindChild(string.Format("Button{0:D2}", 0)).gameObject;
				if(itemGoModel != null) {
					// Makes sure buttons Button00 to Button29 exist. A missing one is cloned from
					// Button00 with its local position, scale and rotation. Button i's Background
					// sprite is then named br plus two digits, so button 7 shows br07.
					int nCount = 30;
					for(int i = 0; i < nCount; ++i) {
						// create items
						string itemName = string.Format("Button{0:D2}", i);
						itemTransformNew = itemsTransform.FindChild(itemName);
						if(itemTransformNew == null) {
							GameObject itemGoNew = UnityEngine.Object.Instantiate(itemGoModel) as GameObject;
							itemGoNew.name = itemName;
							itemGoNew.transform.parent = itemsTransform;
							itemGoNew.transform.localPosition = itemGoModel.transform.localPosition;
							itemGoNew.transform.localScale = itemGoModel.transform.localScale;
							itemGoNew.transform.localRotation = itemGoModel.transform.localRotation;
							itemTransformNew = itemGoNew.transform;
						}
						
						Transform background = itemTransformNew.FindChild("Background");
						if(background != null) {
							UISprite sprite = background.GetComponent<UISprite>();
							if(sprite != null) {
								sprite.spriteName = string.Format("br{0:D2}", i);
							}
						}
					}
				}
				
				// Lays out the cloned buttons in the Items grid.
				itemsTransform.GetComponent<UIGrid>().Reposition();
			}
			
			// hide by default
			if((bool)panelSmiles) {
				panelSmiles.gameObject.SetActive(false);
			}
		}
		
		// Hides the full window once the lookups are done. The switch button, SetChatWindowVisible
		// or WhisperOther show it later.
		mChatWindowObj.SetActive(false);
		
		obj = FindChild("SwitchChatBtn");
		mSwitchChatBtn = obj.GetComponentInChildren<UIImageButton>();
		
		mbIsDestroyWhenHide = false;
}
	
    /// <summary>
    /// Appends the clicked button's emoji code to the input text. Param holds the index set in
    /// InitEvent, so button 3 appends /br03, which matches the br03 sprite given to that button in
    /// InitUI.
    /// </summary>
    private void OnButtonSmile(UIButton btn)
    {
    	if(btn == null) {
    		return;
    	}
    	
    	UIInput input = mChatInput.GetComponent<UIInput>();
    	if(input == null) {
    		return;
    	}
    	
    	int no = (int)btn.Param;
    	input.text += string.Format("/br{0:D2}", no);
    }
    
    private void OnChatTextSubmit(string str)
    {
        OnSubmitChatText();
    }
    
    /// <summary>
    /// Puts the input area back to its default state: emoji panel and speech effect hidden, keep
    /// and keyboard buttons hidden, speech button and text input shown.
    /// </summary>
    private void ResetControllers()
    {
    	panelSmiles.gameObject.SetActive(false);
    	panelEffect4Speech.gameObject.SetActive(false);
        buttonKeep.gameObject.SetActive(false);
        buttonKeyboard.gameObject.SetActive(false);
        buttonSpeech.gameObject.SetActive(true);
    	mChatInput.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Push-to-talk on the keep button. It is ignored while a clip is playing. A press starts
    /// recording unless one is already running; a release stops it. Stopping leads to YwVoice's
    /// recordFinished callback, which uploads the clip.
    /// </summary>
    private void OnButtonKeep(GameObject go, bool pressed)
    {
    	if(voiceController.Playing) {
    		return;
    	}
    	
    	if(pressed) {
			if(!voiceController.Recording)
			{
				voiceController.StartRecording();	
				panelEffect4Speech.gameObject.SetActive(true);	
			}
    	} else {
    		if(voiceController.Recording) {
    			panelEffect4Speech.gameObject.SetActive(false);
    			
    			voiceController.StopRecording();
    		}
    	}
    }
    
    private void OnButtonKeyboard()
    {
        // nothing
    }
    
    private void OnButtonSpeech()
    {
        // nothing
    }
    
    private void OnButtonSmiles()
    {
        // nothing
    }

    /// <summary>
    /// Acts only when a row becomes checked. UICheckbox.current is the checkbox raising the event,
    /// and its Param is the NotifyOnlineCharInfo stored by UpdatePlayersWithGrid.
    /// </summary>
    private void OnCheckPlayer(bool state)
    {
        if (state)
        {
            //得着用户信息
            UICheckbox thisCheck = UICheckbox.current;
            if (thisCheck.Param != null)
            {
                playerSelected = thisCheck.Param as NotifyOnlineCharInfo;
                // The chosen row becomes the whisper target, which the menu actions (block, add
                // friend, look info) read back from UIChatMgr.
                UIChatMgr.GetInstance().SetWhisperTarget(playerSelected.char_idx, playerSelected.char_name);
    
                // The block button's label follows the current block state, and OnClickBlockBtn
                // acts on that same state.
                if (UIChatMgr.GetInstance().IsBlockedOf(playerSelected.char_idx))
                {
                    labelOfBlockBtn.text = "取消屏蔽";
                } else
                {
                    labelOfBlockBtn.text = "屏蔽玩家";
                }

                mChatPopMenuObj.SetActive(true);

                checkedPlayer = thisCheck;
            }
        }
    }

    /// <summary>
    /// Clears the row selection and hides the pop menu. Every pop-menu action, a tap on the menu,
    /// and closing the window call it.
    /// </summary>
    private void UncheckPlayer()
    {
        // uncheck the previous checked
        if (checkedPlayer != null)
        {
            checkedPlayer.isChecked = false;
        }
        playerSelected = null;

        mChatPopMenuObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills one player row. The level is shown as Lv plus the number, so 12 gives Lv 12. With
    /// showRelation on, the type label marks a friend when IsFriend returns 1 and a temporary
    /// contact otherwise. The Effect child shows the highlight.
    /// </summary>
    private void UpdatePlayerItem(Transform item, string playerName, uint playerId, int playerLevel, bool showRelation, bool higlight)
    {
        UILabel labelOfName = (item.FindChild("Name")).GetComponent<UILabel>();
        UILabel labelOfLevel = (item.FindChild("Level")).GetComponent<UILabel>();
        UILabel labelOfType = (item.FindChild("Type")).GetComponent<UILabel>();
        
        labelOfName.text = playerName;
        if (showRelation)
        {
            bool isOfFriend = (RelationManager.GetInstance().IsFriend(playerId) == 1);
            labelOfType.text = isOfFriend ? "(好友)" : "(临时)";
        } else
        {
            labelOfType.text = "";
        }
        labelOfLevel.text = "Lv " + playerLevel;

        Transform effect = item.FindChild("Effect");
        if (effect != null)
        {
            effect.gameObject.SetActive(higlight);
        }
    }

    private void UpdatePlayerItem(Transform item, NotifyOnlineCharInfo player, bool showRelation, bool higlight)
    {
        UpdatePlayerItem(item, player.char_name, player.char_idx, player.char_level, showRelation, higlight);
    }

    private void UpdatePlayerItem(Transform item, NotifyOnlineCharInfo player, bool showRelation)
    {
        UpdatePlayerItem(item, player, showRelation, false);
    }

    private void UpdatePlayersWithGrid(List<NotifyOnlineCharInfo> players, UIGrid grid)
    {
        UpdatePlayersWithGrid(players, grid, false, false);
    }

    /// <summary>
    /// Shows at most 50 players, in rows named Item 0, Item 1 and so on under the grid. Rows from
    /// the player count upward are hidden, and missing rows are cloned from the template child
    /// Item. For example, 3 players with 10 existing rows hides Item 3 onward and refills Items 0
    /// to 2; 60 players show only the first 50.
    /// </summary>
    private void UpdatePlayersWithGrid(List<NotifyOnlineCharInfo> players, UIGrid grid, bool showRelation, bool higlightFirst)
    {

        // update player number with maximize 
        int playerNo = players.Count;
        if (playerNo > 50)
        {
            playerNo = 50;
        }

        // hide invalid item in list 
        int gridItemNo = grid.transform.childCount;
        for (int i = playerNo; i < gridItemNo; ++i)
        {
            Transform gridItemTransform = grid.transform.FindChild(string.Format("Item {0:D}", i));
            if (gridItemTransform != null)
            {
                gridItemTransform.gameObject.SetActive(false);
            }
        }

        // create item with full fill, as default gird item is invalid for display
        Transform itemTransformTmp = grid.transform.FindChild("Item");
        // The template is active while rows are cloned from it and is hidden again after the loop,
        // so it never shows as a row itself.
        itemTransformTmp.gameObject.SetActive(true);

        for (int i = 0; i < playerNo; i++)
        {
            NotifyOnlineCharInfo player = players[i];

            string item_name = string.Format("Item {0:D}", i);
            Transform item = grid.transform.FindChild(item_name);
            if (item == null)
            {
                CreatePlayerItem(ref item, itemTransformTmp, item_name);
            }

            item.gameObject.SetActive(true);
            UICheckbox radio = item.GetComponent<UICheckbox>();
            // Param carries the player to OnCheckPlayer. onStateChange is assigned rather than
            // added, so rebuilding a row does not stack handlers.
            radio.Param = player;
            radio.onStateChange = OnCheckPlayer;

            // Only row 0 can be highlighted, and only when higlightFirst is set.
            UpdatePlayerItem(item, player, showRelation, higlightFirst && i == 0);
        }
            
        // invalis item in prefab section
        itemTransformTmp.gameObject.SetActive(false);
        
        // Lays the rows out again after rows were shown, hidden or cloned.
        grid.Reposition();
    }

    private void UpdatePlayersWithGrid(List<NotifyOnlineCharInfo> players, UIGrid grid, bool showRelation)
    {
        UpdatePlayersWithGrid(players, grid, false, false);
    }
    
    /// <summary>
    /// Does nothing while the full window is hidden. Otherwise it writes the pager as
    /// current/total, for example 2/5, and lists the players from OnlinePlayersSorted for the given
    /// player.
    /// </summary>
    public void UpdatePlayers4World(NotifyOnlineCharInfo fisrtPlayer)
    {
        if(mChatWindowObj.gameObject.activeSelf == false) {
    		// do nothing
    		return;
    	}
    	
        // update pager
    	UIChatMgr mgr = UIChatMgr.GetInstance();

        LabelPageinfo.text = mgr.CurrentPage.ToString() + "/" + mgr.TotalPage.ToString();
            
        UpdatePlayersWithGrid(UIChatMgr.GetInstance().OnlinePlayersSorted(fisrtPlayer), gridPlayers);
    }

    public void UpdatePlayers4Pravte()
    {
        UpdatePlayers4Pravte(null);
    }

    /// <summary>
    /// Builds the private list in this order: firstPlayer, then session players other than
    /// firstPlayer, then online friends (is_online equal to 1) not already in the list. Relation
    /// tags are always shown. The first row is highlighted only when firstPlayer is given, as
    /// HandlePrivateMessage does for an incoming sender.
    /// </summary>
    public void UpdatePlayers4Pravte(NotifyOnlineCharInfo firstPlayer)
    {
        if (mChatWindowObj.gameObject.activeSelf == false)
    	{
    		// do nothing
    		return;
    	}
    	
    	// update list
		List<NotifyOnlineCharInfo> players = new List<NotifyOnlineCharInfo>();
		
	    // the first one has been personally whispered
    	if(firstPlayer != null) {
    		players.Add(firstPlayer);
    	}
		
		// the second and following if available
		foreach (NotifyOnlineCharInfo player in UIChatMgr.GetInstance().PrivatePlayers)
		{
            if (firstPlayer == null || player.char_idx != firstPlayer.char_idx)
			{
				players.Add(player);
			}
		}
		
		// append friend
		foreach (RelationInfoForClient rif in RelationManager.GetInstance().GetAllRelations().Values)
		{
            if (firstPlayer == null || firstPlayer.char_idx != rif.obj_id)
			{
				if(rif.is_online == 1) {
					
					NotifyOnlineCharInfo online = new NotifyOnlineCharInfo();
					online.char_idx = rif.obj_id;
					online.char_level = rif.level;
					online.char_name = rif.name;
					
					if(players.Contains(online) == false) {
						players.Add(online);
					}
				}
			}
		}

        {
            // show those are chatting with me
            bool showRelation = false;
            if (firstPlayer == null)
            {
                firstPlayer = playerSelected;
            } else
            {
                showRelation = true;
            }

            UpdatePlayersWithGrid(players, gridPlayers4Private, true, showRelation);
        }
    }

    /// <summary>
    /// Guild list: firstPlayer first, then guild members other than the local player and
    /// firstPlayer whose online_pass_time is zero. Does nothing while the full window is hidden.
    /// </summary>
    private void UpdatePlayers4Guild(NotifyOnlineCharInfo firstPlayer)
    {
    	if(mChatWindowObj.gameObject.activeSelf == false) {
    		// do nothing
    		return;
    	}
		
		// update list
		List<NotifyOnlineCharInfo> players = new List<NotifyOnlineCharInfo>();
		
	    // the first one has been personally whispered
    	if(firstPlayer != null) {
    		players.Add(firstPlayer);
    	}
		
		// the second and following if available
		NotifyOnlineCharInfo temp; 
		foreach (GuildMemberInfo member in GuildManager.GetInstance().GetMemberList().Values)
		{
			if (member.char_id != Game.GetInstance().LocalPlayerID.obj_idx)
			{
                if (firstPlayer == null || firstPlayer.char_idx != member.char_id)
                {
					if(member.online_pass_time == 0) {
						temp = new NotifyOnlineCharInfo();
						temp.char_idx = member.char_id;
						temp.char_level = member.char_level;
						temp.char_name = member.char_name;
						
						players.Add(temp);
					}
				}
			}
		}
		
		UpdatePlayersWithGrid(players, gridPlayers4Guild);
	}

    /// <summary>
    /// Team list: firstPlayer first, then team members other than the local player and firstPlayer
    /// whose online_flag is zero. Does nothing while the full window is hidden.
    /// </summary>
    private void UpdatePlayers4Team(NotifyOnlineCharInfo firstPlayer)
    {
        if (mChatWindowObj.gameObject.activeSelf == false)
        {
            // do nothing
            return;
        }

        // update list
        List<NotifyOnlineCharInfo> players = new List<NotifyOnlineCharInfo>();

        // the first one has been personally whispered
        if (firstPlayer != null)
        {
            players.Add(firstPlayer);
        }

        // the second and following if available
        NotifyOnlineCharInfo temp;
        foreach (TeamMemberInfoForClient member in TeamManager.GetInstance().GetMemberList().Values)
        {
            if (member.char_idx != Game.GetInstance().LocalPlayerID.obj_idx)
            {
                if (firstPlayer == null || firstPlayer.char_idx != member.char_idx)
                {
                    if (member.online_flag == 0)
                    {
                        temp = new NotifyOnlineCharInfo();
                        temp.char_idx = member.char_idx;
                        temp.char_level = member.char_level;
                        temp.char_name = member.char_name;

                        players.Add(temp);
                    }
                }
            }
        }

        UpdatePlayersWithGrid(players, gridPlayers4Team);
    }
    /// <summary>
    /// Clones the template row under the same parent, renames it and copies its local transform;
    /// the new row is handed back through the ref parameter.
    /// </summary>
    private void CreatePlayerItem(ref Transform item, Transform itemTmp, string item_name)
    {
        // create item
        item = UnityEngine.Object.Instantiate(itemTmp) as Transform;
        item.parent = itemTmp.parent;
        item.name = item_name;

        item.localPosition = itemTmp.localPosition;
        item.localScale = itemTmp.localScale;
        item.localRotation = itemTmp.localRotation;

    }
    
    /// <summary>
    /// Toggles blocking for the current whisper target. Unblocking happens at once with a notice.
    /// Blocking first hides the menu and asks for confirmation in a dialog; both OK and Cancel
    /// clear the selection, and only OK blocks.
    /// </summary>
    private void OnClickBlockBtn()
    {
        // toggle blocking 
        if (UIChatMgr.GetInstance().IsBlockedOf(UIChatMgr.GetInstance().WhisperId))
        {
            UIChatMgr.GetInstance().UnblockPlayer(UIChatMgr.GetInstance().WhisperId);

            UINotifyMessageManager.GetInstance().ShowMessage("取消屏蔽成功");

            UncheckPlayer();
        } else
        {
            mChatPopMenuObj.gameObject.SetActive(false);
            
            UIManager.GetInstance().ShowNoticeDlg(
                "注意!屏蔽后将无法查看该玩家发送的所有聊天信息",
                new UIManager.OnNoticeDlgOK (
                    // OK
                    (param)=> {
                        UIChatMgr.GetInstance().BlockPlayer(UIChatMgr.GetInstance().WhisperId);

                        UncheckPlayer();
                    }),
                new UIManager.OnNoticeDlgCancel (
                    // Cancel
                    (param)=> {
                        UncheckPlayer();
                    })
            );
        }
    }

    public void OnCharListUpdate()
    {
        UpdatePlayers4World(null);
    }

    private void CheckUpdateWithWorldPlayers()
    {
    }
    
    /// <summary>
    /// Sends a request only when the target page differs from the current one. The new page comes
    /// back through charListUpdateCallback, then OnCharListUpdate and UpdatePlayers4World.
    /// </summary>
    private void PerformPageChanged(uint targetPage)
    {
    	if(targetPage != UIChatMgr.GetInstance().CurrentPage)
    	{
    		UIChatMgr.GetInstance().SendReqOnlineCharList(targetPage);
    	}
    }
    
    /// <summary>
    /// Wraps forward: on page 3 of 3 the target 4 exceeds the total, so it becomes 1. With a single
    /// page the target equals the current page, so no request is sent.
    /// </summary>
    private void OnButtonPagenext()
    {
    	uint targetPage = UIChatMgr.GetInstance().CurrentPage + 1;
    	if(targetPage > UIChatMgr.GetInstance().TotalPage) {
    		targetPage = 1;
    	}
    	
    	PerformPageChanged(targetPage);
    }
    
    /// <summary>
    /// Wraps backward: from page 1 the target 0 is below 1, so it becomes TotalPage, for example 5.
    /// </summary>
    private void OnButtonPageprev()
    {
    	uint targetPage = UIChatMgr.GetInstance().CurrentPage - 1;
    	if(targetPage < 1) {
    		targetPage = UIChatMgr.GetInstance().TotalPage;
    	}
    	
    	PerformPageChanged(targetPage);
    }

	/// <summary>
	/// Attaches handlers for paging, relation, team, guild and char-list callbacks, the input
	/// widgets, tab checkboxes, menu buttons, emoji buttons, HTML link listeners and the
	/// chat-receive event. UnInitEvent detaches most of these.
	/// </summary>
	protected override void InitEvent()
	{			
        base.InitEvent();

        ButtonPagenext.mOnClickBtn += OnButtonPagenext;
        ButtonPageprev.mOnClickBtn += OnButtonPageprev;

        // Both a full relation list and a single relation update rebuild the private list.
        RelationManager.GetInstance().RelationListCallback += OnRelationCallback;
        RelationManager.GetInstance().RelationUpdateCallback += OnRelationCallback;
        TeamManager.GetInstance().OnRepTeamMemberListCallback += OnTeamMemberListCallback;
        GuildManager.GetInstance().OnRepGuildMemberListCallback += OnGuildMemberListCallback;
        // Refreshes the world list whenever UIChatMgr receives a page of online players.
        UIChatMgr.GetInstance().charListUpdateCallback += OnCharListUpdate;

        UIButton popMenuButton = mChatPopMenuObj.GetComponent<UIButton>();
        // A tap on the pop menu itself clears the selection.
        popMenuButton.mOnClickBtn += UncheckPlayer;
        
		mSwitchChatBtn.mOnClickBtn += OnClickSwitchBtn;
		buttonSend.mOnClickBtn += OnSubmitChatText;
		mChatInput.onChatTextSubmit += OnChatTextSubmit;
		
		// perform call back
        voiceController.recordFinished = OnRecordFinished ;
        voiceController.playFinished = OnPlayFinished ;
		mPrivateCheckbox.onStateChange += OnPrivateCheckboxChanged;
		mGuildCheckbox.onStateChange += OnGuildCheckboxChanged;
		mWorldCheckbox.onStateChange += OnWorldCheckboxChanged;
		mTeamCheckbox.onStateChange += OnTeamCheckboxChanged;
		mPrivateChatBtn.mOnClickBtn = OnClickPrivateChatBtn;
		mAddFriendBtn.mOnClickBtn = OnClickAddFriendBtn;
		mLookInfoBtn.mOnClickBtn = OnClickLookInfoBtn;
		mBlockBtn.mOnClickBtn = OnClickBlockBtn;
		mCloseBtn.mOnClickBtn += OnClickCloseBtn;
		mTextListCenter.onFinished = OnTextListCenterFinished;
		

		UIEventListener.Get(buttonKeep.gameObject).onPress += OnButtonKeep;
		buttonKeyboard.mOnClickBtn += OnButtonKeyboard;
		buttonSpeech.mOnClickBtn += OnButtonSpeech;
		buttonSmiles.mOnClickBtn += OnButtonSmiles;
		
		// smile section
		if((bool)panelSmiles) {
			Transform itemsTransform = panelSmiles.transform.FindChild("Items");
			if(itemsTransform != null) {
				Transform itemTransformNew = null;
					int nCount = itemsTransform.childCount;
					for(int i = 0; i < nCount; ++i) {
						string itemName = string.Format("Button{0:D2}", i);
						itemTransformNew = itemsTransform.FindChild(itemName);
						if(itemTransformNew != null) {
							UIButton btn = itemTransformNew.GetComponent<UIButton>();
							if(btn) {
								btn.mOnClickBtnEx += OnButtonSmile;
								btn.Param = i;
							}
						}
					}
			}
		}
		// The notice strip's HTML node reports link clicks to OnLinkClick.
		Transform transformTestOfHtml = mChatMsgNoticeObj.transform.Find("HTML/HTMLPanel/Test");
		UIHtmlEventListener htmlListener = null;
		if(transformTestOfHtml != null) {
			htmlListener = transformTestOfHtml.GetComponent<UIHtmlEventListener>();
			if(htmlListener != null) {
				htmlListener.onLickClick = OnLinkClick;
			}
		}
		// Each text list's message panel reports both link clicks and sender-avatar clicks.
		for (int i = 0, nCount=mTextListGird.transform.childCount; i < nCount; ++i) {
			Transform tsfParent = mTextListGird.transform.GetChild(i);
			if(tsfParent == null) {
				continue;
			}
			Transform tsfTest = tsfParent.Find("HTML/UIMessagePanel");
			if(tsfTest == null) {
				continue;
			}
			UIMessagePanel messagePanel = tsfTest.GetComponent<UIMessagePanel>();
			if(messagePanel == null) {
				continue;
			}
			messagePanel.onLinkCliced = OnLinkClick;
			messagePanel.onSenderClicked = OnSenderClicked;
		}
		
		// From here on, received chat messages reach OnRecvChatMsg.
		ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CHAT_RECVMSG, OnRecvChatMsg);
		
		UIChatMgr.GetInstance().ProcessRecords();
	}

    /// <summary>
    /// Handles a click on a sender avatar. Its Param holds the tag 0,&lt;id&gt;,&lt;name&gt; set by
    /// the message handlers, so it goes through the same parser as a player link.
    /// </summary>
    private void OnSenderClicked(UIButton btn)
    {
        if (btn == null || btn.Param == null)
        {
            return;
        }

        string hyperLinkStr = btn.Param as string;
        this.OnLinkClick(btn.gameObject, hyperLinkStr);
    }

    private void OnRelationCallback()
    {
        this.UpdatePlayers4Pravte();
    }

    private void OnRelationCallback(uint obj_id)
    {
        this.UpdatePlayers4Pravte();
    }

    /// <summary>
    /// A team member list reply refreshes the team list with no highlighted player.
    /// </summary>
    private void OnTeamMemberListCallback()
    {
        UpdatePlayers4Team(null);
    }

    /// <summary>
    /// A guild member list reply refreshes the guild list with no highlighted player.
    /// </summary>
    private void OnGuildMemberListCallback()
    {
        UpdatePlayers4Guild(null);
    }
	/// <summary>
	/// Detaches the handlers attached in InitEvent and clears the HTML link callbacks on the notice
	/// strip and the message panels.
	/// </summary>
	protected override void UnInitEvent()
	{
		base.UnInitEvent();

        ButtonPagenext.mOnClickBtn -= OnButtonPagenext;
        ButtonPageprev.mOnClickBtn -= OnButtonPageprev;

        RelationManager.GetInstance().RelationListCallback -= OnRelationCallback;
        RelationManager.GetInstance().RelationUpdateCallback -= OnRelationCallback;
        TeamManager.GetInstance().OnRepTeamMemberListCallback -= OnTeamMemberListCallback;
        GuildManager.GetInstance().OnRepGuildMemberListCallback -= OnGuildMemberListCallback;
        UIChatMgr.GetInstance().charListUpdateCallback -= OnCharListUpdate;

        UIButton popMenuButton = mChatPopMenuObj.GetComponent<UIButton>();
        popMenuButton.mOnClickBtn -= UncheckPlayer;

		// event
		ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CHAT_RECVMSG, OnRecvChatMsg);
		
        mChatInput.onChatTextSubmit -= OnChatTextSubmit;
        voiceController.recordFinished = null;
		mSwitchChatBtn.mOnClickBtn -= OnClickSwitchBtn;
		mPrivateChatBtn.mOnClickBtn -= OnClickPrivateChatBtn;
		buttonSend.mOnClickBtn -= OnSubmitChatText;
		mPrivateCheckbox.onStateChange -= OnPrivateCheckboxChanged;
        mGuildCheckbox.onStateChange -= OnGuildCheckboxChanged;
        mWorldCheckbox.onStateChange -= OnWorldCheckboxChanged;
        mTeamCheckbox.onStateChange -= OnTeamCheckboxChanged;
		mCloseBtn.mOnClickBtn -= OnClickCloseBtn;
		mTextListCenter.onFinished = null;
		UIEventListener.Get(buttonKeep.gameObject).onPress -= OnButtonKeep;
		buttonKeyboard.mOnClickBtn -= OnButtonKeyboard;
		buttonSpeech.mOnClickBtn -= OnButtonSpeech;
		buttonSmiles.mOnClickBtn -= OnButtonSmiles;
		
		// smile section
		if((bool)panelSmiles) {
			Transform itemsTransform = panelSmiles.transform.FindChild("Items");
			if(itemsTransform != null) {
				Transform itemTransformNew = null;
					int nCount = itemsTransform.childCount;
					for(int i = 0; i < nCount; ++i) {
						string itemName = string.Format("Button{0:D2}", i);
						itemTransformNew = itemsTransform.FindChild(itemName);
						if(itemTransformNew) {
							UIButton btn = itemTransformNew.GetComponent<UIButton>();
							if(btn) {
								btn.mOnClickBtnEx -= OnButtonSmile;
							}
						}
					}
			}
		}
		Transform transformTestOfHtml = mChatMsgNoticeObj.transform.Find("HTML/HTMLPanel/Test");
		UIHtmlEventListener htmlListener = null;
		if(transformTestOfHtml != null) {
			htmlListener = transformTestOfHtml.GetComponent<UIHtmlEventListener>();
			if(htmlListener != null) {
				htmlListener.onLickClick = null;
			}
		}
		for (int i = 0, nCount=mTextListGird.transform.childCount; i < nCount; ++i) {
			Transform tsfParent = mTextListGird.transform.GetChild(i);
			if(tsfParent == null) {
				continue;
			}
			Transform tsfTest = tsfParent.Find("HTML/UIMessagePanel");
			if(tsfTest == null) {
				continue;
			}
			UIMessagePanel messagePanel = tsfTest.GetComponent<UIMessagePanel>();
			if(messagePanel == null) {
				continue;
			}
			messagePanel.onLinkCliced = null;
            messagePanel.onSenderClicked = null;
		}
	}
	
	protected override void UnInitUI()
	{
        base.UnInitUI();
	}
	
	/// <summary>
	/// Re-broadcasts each RepChat queued in UnResolveChatMsg as a CE_CHAT_RECVMSG event, in list
	/// order, so each one goes through OnRecvChatMsg; the list is then emptied.
	/// </summary>
	protected override void ResetUI()
	{
		base.ResetUI();
		
		// display all of these page
		List<RepChat> smgList = UIChatMgr.GetInstance().UnResolveChatMsg;
		
		for(int i = 0; i < smgList.Count; ++i) {
			RepChat rc = smgList[i];
			CEventChatArgs newArgs = new CEventChatArgs(rc);
			// broadcast 
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CHAT_RECVMSG, newArgs);
		}
		
		smgList.Clear();
	}
	
	/// <summary>
	/// Showing the window also checks the world tab, whose handler recenters onto TextList1 and
	/// refreshes the world list.
	/// </summary>
	public void SetChatWindowVisible(bool isShow)
	{
		mChatWindowObj.SetActive(isShow);
		mIsShowFullWindow = isShow;
		if(isShow)
		{
			mWorldCheckbox.isChecked = true;
		}
	}

    /// <summary>
    /// Waits until the end of the current frame, then checks the private tab, which fires
    /// OnPrivateCheckboxChanged.
    /// </summary>
    private IEnumerator _DoPrivateChat()
    {
        yield return new WaitForEndOfFrame();
        mPrivateCheckbox.isChecked = true;
    }
	
	/// <summary>
	/// Opens the full window if needed and fires CE_CHATWND_CHANGE. It then sets the whisper target
	/// and adds the player to the private session. The private tab is selected one frame later by a
	/// coroutine hosted on the AssetManager instance.
	/// </summary>
	public void WhisperOther(uint playerId, string playerName, ushort playerLevel)
	{
		if(mIsShowFullWindow == false)
		{
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CHATWND_CHANGE, new CEventWndArgs(this));
			mChatWindowObj.SetActive(true);
			mIsShowFullWindow = true;
		}
		
		// select player
        UIChatMgr.GetInstance().SetWhisperTarget(playerId, playerName);
        // add to private chatting session
        UIChatMgr.GetInstance().AddPrivatePlayer(new NotifyOnlineCharInfo() {
            char_idx = playerId,
            char_name = playerName,
            char_level = playerLevel
        });
		
		AssetManager.GetInstance().StartCoroutine(_DoPrivateChat());
	}
	
	/// <summary>
	/// Replays the messages queued for one show type through the matching handler, then empties
	/// that queue. Callers turn on the target display first, so the handlers draw the messages
	/// instead of queueing them again.
	/// </summary>
	private void ProcessUnresoloveMsg(MessageShowType showType)
	{
		List<RepChat> repChats = UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[showType];
		if(repChats.Count > 0) {
			switch(showType) {
				case MessageShowType.World:
				{
					foreach(RepChat rc in repChats) {
						HandleWorldMessage(rc);
					}
					repChats.Clear();
				}
					break;
				case MessageShowType.Guild:
				{
					foreach(RepChat rc in repChats) {
						HandleGuildMessage(rc);
					}
					repChats.Clear();
				}
					break;
				case MessageShowType.Private:
				{
					foreach(RepChat rc in repChats) {
						HandlePrivateMessage(rc);
					}
					repChats.Clear();
				}
					break;
				case MessageShowType.System:
				{
					foreach(RepChat rc in repChats) {
						HandleSystemMessage(rc);
					}
					repChats.Clear();
				}
					break;
                case MessageShowType.Team:
                    {
                        foreach (RepChat rc in repChats)
                        {
                            HandleTeamMessage(rc);
                        }

                        repChats.Clear();
                    }
                    break;
                case MessageShowType.MainInterface:
				{
					foreach(RepChat rc in repChats) {
						HandleMaininterfaceMessage(rc);
					}
					repChats.Clear();
				}
					break;
			}
		}
	}
	
	/// <summary>
	/// When the notice strip is shown, the main-interface messages that were queued while it was
	/// hidden are drawn.
	/// </summary>
	public void SetChatNoticeVisible(bool isShow)
	{
		if(mChatMsgNoticeObj != null)
		{
			mChatMsgNoticeObj.SetActive(isShow);
		}
		
		if(isShow) {
			ProcessUnresoloveMsg(MessageShowType.MainInterface);
		}
	}
	
	/// <summary>
	/// Toggles the full window and relabels the on-screen keyboard's return key to match. Opening
	/// also fires CE_CHATWND_CHANGE, selects the world tab and requests the current page of online
	/// players.
	/// </summary>
	private void OnClickSwitchBtn()
	{
		if(mIsShowFullWindow)
		{
			veltalix.UIKeyboardHelper.RenameReturnToDone();	
            mChatWindowObj.SetActive(false);
			mIsShowFullWindow = false;
		}
		else
		{
			veltalix.UIKeyboardHelper.RenameReturnToSend();	
			ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CHATWND_CHANGE, new CEventWndArgs(this));
			mChatWindowObj.SetActive(true);
			mIsShowFullWindow = true;
			mWorldCheckbox.isChecked = true;
			UIChatMgr.GetInstance().SendReqOnlineCharList(UIChatMgr.GetInstance().CurrentPage);
		}
	}
    /// <summary>
    /// Clears the selection, hides the window, resets the input controls and sets SSwitchWindowName
    /// to the main map window. ShowActorPanel sets the same static to this window.
    /// </summary>
    private void OnClickCloseBtn()
    {
        UncheckPlayer();

        mChatWindowObj.SetActive(false);
        mIsShowFullWindow = false;
        
        ResetControllers();

        
        UIAutoAlignWindow.SSwitchWindowName = "UIMainmapWindow";
    }

	/// <summary>
	/// Runs the forbidden-keyword filter when that table is loaded, caps the text at 75 UTF-8
	/// bytes, sends it on the current channel and clears the input.
	/// </summary>
	private void OnSubmitChatText()
    {
        // 发送前进行过滤操作 
        string sendstr = mChatInput.InputWidget.text;
        DBForbiddenKeyword ForbiddenKeyword = DBManager.GetInstance().GetDB<DBForbiddenKeyword>();
        if (ForbiddenKeyword != null)
            sendstr = ForbiddenKeyword.CheckedKeyword(sendstr); 
        // 过滤文字超过限制处理
        byte[] binfo = System.Text.Encoding.UTF8.GetBytes(sendstr);
        int ilen = binfo.GetLength(0);
        const int maxb = 75;//单次可以发送的最大byte
        // The cap is in bytes, not characters. For example, 30 three-byte characters make 90
        // bytes, so the text is cut to the byte count returned by GetSubWordsLen(75) and decoded
        // from that many leading bytes.
        if (ilen > maxb)
        { 
            Utf8Parse getSpriteTag = new Utf8Parse(sendstr); 
            int cutlen = getSpriteTag.GetSubWordsLen(maxb);
            sendstr = System.Text.Encoding.UTF8.GetString(binfo, 0, cutlen);
        }

        UIChatMgr.GetInstance().SendMsg(sendstr);
		//清除输入
		mChatInput.ClearInput();
    }
    
    /// <summary>
    /// Turns the HTML child of the named text list on or off; nothing happens when the list or
    /// child is missing. Turning it on also runs CheckScroll on its message panel.
    /// </summary>
    private void SetHTMLActive(string textlist, bool active)
    {
    	UITextList tl = mTextListGird.GetTextList(textlist);
    	if(tl == null) {
    		return;
    	}
    	Transform tfHtml = tl.transform.FindChild("HTML");
        if (tfHtml == null)
        {
            return;
        }

    	tfHtml.gameObject.SetActive(active);

        if (active)
        {
            Transform tfPanel = tfHtml.FindChild("UIMessagePanel");
            if (tfPanel)
            {
                UIMessagePanel panel = tfPanel.GetComponent<UIMessagePanel>();
                if (panel)
                {
                    panel.CheckScroll();
                }
            }
        }
    }
    
	/// <summary>
	/// Acts only when the tab becomes checked. It starts recentering onto TextList3 and turns every
	/// HTML panel off, so messages are queued until OnTextListCenterFinished turns the centred one
	/// back on. It then shows the private grid, and either rebuilds the list from cached relations
	/// and session players or requests the relation list, whose callback rebuilds it.
	/// </summary>
	private void OnPrivateCheckboxChanged(bool check)
	{	
		if(check)
		{
            mTextListCenter.Recenter(true, "TextList3");
			
			SetHTMLActive("TextList1", false);
			SetHTMLActive("TextList2", false);
			SetHTMLActive("TextList3", false);
			SetHTMLActive("TextList4", false);
			
			gridPlayers.gameObject.SetActive(false);
			gridPlayers4Private.gameObject.SetActive(true);
			gridPlayers4Guild.gameObject.SetActive(false);
            gridPlayers4Team.gameObject.SetActive(false);
			
			if(RelationManager.GetInstance().GetAllRelations().Count > 0 || UIChatMgr.GetInstance().PrivatePlayers.Count > 0) {
				UpdatePlayers4Pravte();
			} else {
				RelationManager.GetInstance().SendRequestRelationList();
			}
			
			// Opening the private tab clears its new-message glow.
			effect4PrivateChat.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Guild counterpart of the private tab handler. With no cached members it requests the guild
	/// member list, and the reply callback fills the grid.
	/// </summary>
	private void OnGuildCheckboxChanged(bool check)
	{	
		if(check)
		{
            mTextListCenter.Recenter(true, "TextList2");
			
			SetHTMLActive("TextList1", false);
			SetHTMLActive("TextList2", false);
			SetHTMLActive("TextList3", false);
			SetHTMLActive("TextList4", false);
			
			gridPlayers.gameObject.SetActive(false);
			gridPlayers4Private.gameObject.SetActive(false);
			gridPlayers4Guild.gameObject.SetActive(true);
            gridPlayers4Team.gameObject.SetActive(false);
			if(GuildManager.GetInstance().GetMemberList().Count>0) {
				UpdatePlayers4Guild(null);
			} else {
				GuildManager.SendReqGuildMemberList();
			}
		}
	}	
	
	/// <summary>
	/// Checking the world tab refreshes the world list and shows the pager; unchecking it hides the
	/// pager.
	/// </summary>
	private void OnWorldCheckboxChanged(bool check)
	{
		if(check)
		{
            mTextListCenter.Recenter(true, "TextList1");
			
			SetHTMLActive("TextList1", false);
			SetHTMLActive("TextList2", false);
			SetHTMLActive("TextList3", false);
			SetHTMLActive("TextList4", false);
			
			gridPlayers.gameObject.SetActive(true);
			gridPlayers4Private.gameObject.SetActive(false);
			gridPlayers4Guild.gameObject.SetActive(false);
            gridPlayers4Team.gameObject.SetActive(false);
			UpdatePlayers4World(null);
			
			ButtonPagenext.gameObject.SetActive(true);
			ButtonPageprev.gameObject.SetActive(true);
			LabelPageinfo.gameObject.SetActive(true);
		}
		else
		{
			ButtonPagenext.gameObject.SetActive(false);
			ButtonPageprev.gameObject.SetActive(false);
			LabelPageinfo.gameObject.SetActive(false);
		}
	}
	
    /// <summary>
    /// Team counterpart of the guild tab handler. It requests the team member list when none is
    /// cached.
    /// </summary>
    private void OnTeamCheckboxChanged(bool check)
    {
        if (check)
        {
            mTextListCenter.Recenter(true, "TextList4");

            SetHTMLActive("TextList1", false);
            SetHTMLActive("TextList2", false);
            SetHTMLActive("TextList3", false);
            SetHTMLActive("TextList4", false);

            gridPlayers.gameObject.SetActive(false);
            gridPlayers4Private.gameObject.SetActive(false);
            gridPlayers4Guild.gameObject.SetActive(false);
            gridPlayers4Team.gameObject.SetActive(true);

            if (TeamManager.GetInstance().GetMemberList().Count > 0)
            {
                UpdatePlayers4Team(null);
            } else
            {
                // request 
                TeamManager.SendReqTeamMemberList();
            }
        }
    }
    //点击聊天列表中头像
    private void OnClickPrivateChatBtn()
    {
        // add player to session
        if (playerSelected != null)
        {
            // Adds the selected player to the private session, switches to the private tab and
            // hides the menu. It then flags and rebuilds the session view before clearing the
            // selection.
            UIChatMgr.GetInstance().AddPrivatePlayer(playerSelected);
        }

        // select private box
        mPrivateCheckbox.isChecked = true;

        // hide pop menu
        mChatPopMenuObj.SetActive(false);

        isSessionOfPrivateChatChanged = true;
        UpdateSessionOfPrivateChatChanged();

        UncheckPlayer();
	}
	
	private void OnClickAddFriendBtn()
	{
		// Sends a friend request using the whisper target's name rather than its id.
		RelationManager.GetInstance().SendRelationAdd(UIChatMgr.GetInstance().WhisperName, 0, RelatoinType.RELATION_TYPE_FRIEND);

        UncheckPlayer();
	}
	
	/// <summary>
	/// Runs once the other player's info has arrived, through the doShowActorPanel hook set by
	/// OnClickLookInfoBtn. Clearing the hook first makes it fire only once per request.
	/// </summary>
	public void ShowActorPanel(uint playerId)
	{
        UncheckPlayer();

		ItemManager.GetInstance().doShowActorPanel = null;
		UIAutoAlignWindowManager mgr = UIAutoAlignWindowManager.GetInstance();
		UIActorMainWindow actorMainWindow = mgr.GetActorMainWindow();
		actorMainWindow.Param.id = playerId;
		actorMainWindow.Param.flag = 1;
		mgr.InitActorMainBagPair();
		UIAutoAlignWindow autoAlignWin = mgr.GetAutoAlignWindow();
		UIAutoAlignWindow.SSwitchWindowName = "UIChatWindow";
		Vector3 vp = actorMainWindow.UIObject.transform.localPosition;
		// Places the actor window at a depth derived from this window. For example, a chat window
		// at z 0 inside a UI root at z -10 gives -16.
		vp.z = mChatWindowObj.transform.localPosition.z + this.UIObject.transform.localPosition.z - 6.0f;
		actorMainWindow.UIObject.transform.localPosition = vp;
		autoAlignWin.SwitchWindow(actorMainWindow);
	}

    /// <summary>
    /// Registers ShowActorPanel as the reply hook, then requests the whisper target's info by name.
    /// </summary>
    private void OnClickLookInfoBtn()
    {		
		ItemManager.GetInstance().doShowActorPanel = ShowActorPanel;
		ItemManager.SendReqOtherPlayerInfo(UIChatMgr.GetInstance().WhisperName);
        
        return;
	}

    /// <summary>
    /// Clears TextList3 and refills it from the stored messages of the current private session. If
    /// the private tab's HTML is inactive at that moment, HandlePrivateMessage queues each message
    /// instead of drawing it.
    /// </summary>
    private void UpdateSessionOfPrivateChatChanged()
    {
        if(isSessionOfPrivateChatChanged) { 
            // get reference
            UITextList tl = mTextListGird.GetTextList("TextList3");
            if (tl == null)
            {
                return;
            }
            UIMessagePanel panel = tl.GetComponentInChildren<UIMessagePanel>();
            if (panel == null)
            {
                return;
            }
            // clear out
            panel.RemoveAll();
            // update with current session
            List<RepChat> msgList = UIChatMgr.GetInstance().GetPrivateMsgList(UIChatMgr.GetInstance().SessionIdOfCurrentPrivateChat());
            if (msgList != null)
            {
                for (int x = 0, count = msgList.Count; x < count; x++)
                {
                    HandlePrivateMessage(msgList[x]);
                }
            }

            isSessionOfPrivateChatChanged = false;
        }
    }

	
	/// <summary>
	/// Completes a tab switch once centering stops. It hides the pop menu if the centred list
	/// changed and turns on the centred list's HTML. It then syncs the tab checkbox, points the
	/// input at that list, sets the send channel and replays the queued messages.
	/// </summary>
	private void OnTextListCenterFinished()
	{
        // 处理好友菜单弹出问题
        if (mTextListCenter != null)
        {
            if (mTextListCenter.centerOjectChanged)
            {
                mChatPopMenuObj.SetActive(false);
            }

			string centeredName = mTextListCenter.centeredObject.name;

			// This has to come before ProcessUnresoloveMsg. Otherwise CanResoloveMessage would
			// still report the panel inactive and the replayed messages would be queued again.
			SetHTMLActive(centeredName, true);
			
	        switch(centeredName) {
				case "TextList1":
				{
					mWorldCheckbox.SetChecked = true;
					UITextList textList = mTextListGird.GetTextList("TextList1");
					if(textList != null)
					{
						mChatInput.TextList = textList;
					}
					UIChatMgr.GetInstance().CurrentChannel = zenvodor.app.chat.ChatType.CT_WORLD;
					
					ProcessUnresoloveMsg(MessageShowType.World);
				}
					break;
				case "TextList2":
				{
					mGuildCheckbox.SetChecked = true;
					UITextList textList = mTextListGird.GetTextList("TextList2");
					if(textList != null)
					{
						mChatInput.TextList = textList;
					}
					UIChatMgr.GetInstance().CurrentChannel = zenvodor.app.chat.ChatType.CT_GUILD;
					
					ProcessUnresoloveMsg(MessageShowType.Guild);
				}
					break;
				case "TextList3":
				{
					mPrivateCheckbox.SetChecked = true;
					UITextList textList = mTextListGird.GetTextList("TextList3");
					if(textList != null)
					{
						mChatInput.TextList = textList;
					}
					UIChatMgr.GetInstance().CurrentChannel = zenvodor.app.chat.ChatType.CT_PRIVATE;
					
					ProcessUnresoloveMsg(MessageShowType.Private);

	                // For the private tab, it also rebuilds the session view when
	                // OnClickPrivateChatBtn has flagged it.
	                UpdateSessionOfPrivateChatChanged();
				}
					break;
	            case "TextList4":
	            {
	                mTeamCheckbox.SetChecked = true;
	                UITextList textList = mTextListGird.GetTextList("TextList4");
	                if (textList != null)
	                {
	                    mChatInput.TextList = textList;
	                }
	                UIChatMgr.GetInstance().CurrentChannel = zenvodor.app.chat.ChatType.CT_TEAM;

	                ProcessUnresoloveMsg(MessageShowType.Team);
	            }
	                break;
				default:
					break;
			}
        }
	}

	/// <summary>
	/// Returns false whenever the full window is hidden or the list is missing; otherwise it
	/// returns the activeSelf of the list's HTML child.
	/// </summary>
	private bool IsHTMLActived(string parent)
	{
		if(mChatWindowObj != null && mChatWindowObj.gameObject.activeSelf) {
			UITextList tl = mTextListGird.GetTextList(parent);
			if(tl!=null) {
		    	Transform tfHtml = tl.transform.FindChild("HTML");
				return tfHtml.gameObject.activeSelf;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Maps each show type to the display it needs: the notice strip for MainInterface, TextList1
	/// for world and system, TextList2 for guild, TextList3 for private and TextList4 for team. Any
	/// other type returns false.
	/// </summary>
	public bool CanResoloveMessage(MessageShowType type)
	{
		switch(type)
		{
			case MessageShowType.MainInterface:
			{
				if(mChatMsgNoticeObj != null && mChatMsgNoticeObj.activeSelf) {
					return true;
				}
				break;
			}
			case MessageShowType.System:
			case MessageShowType.World:
			{
				return IsHTMLActived("TextList1");				
			}
			case MessageShowType.Guild:
			{
				return IsHTMLActived("TextList2");				
			}
			case MessageShowType.Private:
			{
				return IsHTMLActived("TextList3");				
			}
            case MessageShowType.Team:
                {
                    return IsHTMLActived("TextList4");
                }
        }
		
		return false;
	}

    /// <summary>
    /// Maps a VIP flag to a colour string in bands: 1 to 3, 4 to 6 and 7 to 9 share a value, 10 has
    /// its own, and every other value, 0 included, gets FFFFFF.
    /// </summary>
    private static String toColor(uint viplevel)
    {
        switch (viplevel)//判定vip级别
        {
            case 1:
            case 2:
            case 3:
                return "00FF00";
            case 4:
            case 5:
            case 6:
                return "00CCFF";
            case 7:
            case 8:
            case 9:
                return "FF23FA";
            case 10:
                return "FFFF00";
            default:
                return "FFFFFF";
        }
    }

	/// <summary>
	/// Draws a world or system message into TextList1, or queues it when that panel cannot show it.
	/// </summary>
	private void HandleWorldMessage(RepChat repChat)
    {
		MessageShowType dt = MessageShowType.World;
		
		if(CanResoloveMessage(dt) == false)
		{
			// The Contains check keeps the same RepChat from being queued twice.
			if(UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Contains(repChat) == false)
			{
				UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Add(repChat);
			}
			
			return;
		}
		
		UITextList textList = mTextListGird.GetTextList("TextList1");
		
        string[] names = new string[] {
			"[ffff99]",
            repChat.chat_txt,
			"[-]"
        };
		
        UIMessagePanel msgPanel = textList.GetComponentInChildren<UIMessagePanel>(); ;
        UIMessagePanel.MessageItem mi = msgPanel.CreateMessage();
		
        // An empty sender name marks a system message and gets the fixed 系统 title.
        string title = string.Format("[c9ff26]{0}:[-]", repChat.sender_name != "" ? repChat.sender_name : "系统");
        mi.Label.text = title;

        if (repChat.sender_name != "")
        {
            // This tag is what OnSenderClicked passes to the link parser when the avatar is
            // clicked, for example 0,1234,<name>.
            string tag = string.Format("0,{0},{1}", repChat.sender_idx.ToString(), repChat.sender_name);
            string iconPath = UIManager.GetPlayerIcon(repChat.sender_type_idx, (byte)3);
            ItemManager.GetInstance().GetItemIcon(mi.Texture, iconPath);
            mi.Texture.GetComponent<UIButton>().Param = tag;
            uint local_idx = Game.GetInstance().LocalPlayerID.obj_idx;
            if (repChat.sender_idx == local_idx)
            {
                // right align
                mi.AlignType = UIMessagePanel.MessageItem.Align.Right;
                mi.Label.text = "我:";
            } else
            {
                // left align
                mi.AlignType = UIMessagePanel.MessageItem.Align.Left;
                // update 
                NotifyOnlineCharInfo player = new NotifyOnlineCharInfo();
                player.char_idx = repChat.sender_idx;
                player.char_level = repChat.sender_level;
                player.char_name = repChat.sender_name;
                // A message from another player puts that player at the top of the world list.
                UpdatePlayers4World(player);
            }

            // A positive VIP flag shows the badge and colours the title. For example, flag 5 wraps
            // it as [00CCFF]title[-].
            if (repChat.sender_chat_flag > 0)
            {
                mi.ShowVIP((int)repChat.sender_chat_flag);
                mi.Label.text = string.Format("[{0}]", toColor(repChat.sender_chat_flag)) + mi.Label.text + "[-]";//调整vip颜色设置 
            }
        } else
        {
            // Messages with no sender use the fixed icon path 4.
            ItemManager.GetInstance().GetItemIcon(mi.Texture, "4");
        }
        mi.Html.html = UIChatMgr.WrapText2HTMLFormat(String.Join("", names)); 
        mi.SetActiveLabelSpriteTexture(false);
    }

    /// <summary>
    /// Draws a guild message into TextList2, or queues it. The title falls back to 军团 when the
    /// sender id is 0 or the name is empty.
    /// </summary>
    private void HandleGuildMessage(RepChat repChat)
    {
		MessageShowType dt = MessageShowType.Guild;
		
		if(CanResoloveMessage(dt) == false)
		{
			if(UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Contains(repChat) == false)
			{
				UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Add(repChat);
			}
			
			return;
		}
		UITextList textList = mTextListGird.GetTextList("TextList2");
		
        string[] names = new string[] {
			"[ffff99]",
            repChat.chat_txt,
			"[-]"
        };
		
        UIMessagePanel msgPanel = textList.GetComponentInChildren<UIMessagePanel>(); ;
        UIMessagePanel.MessageItem mi = msgPanel.CreateMessage();
		
        string title = string.Format("[c9ff26]{0}:[-]", repChat.sender_idx != 0 && repChat.sender_name != "" ? repChat.sender_name : "军团");
        mi.Label.text = title;

        if (repChat.sender_name != "")
        {
            string tag = string.Format("0,{0},{1}", repChat.sender_idx.ToString(), repChat.sender_name);
            string iconPath = UIManager.GetPlayerIcon(repChat.sender_type_idx, (byte)3);
            ItemManager.GetInstance().GetItemIcon(mi.Texture, iconPath);
            mi.Texture.GetComponent<UIButton>().Param = tag;
            uint local_idx = Game.GetInstance().LocalPlayerID.obj_idx;
            if (repChat.sender_idx == local_idx)
            {
                // right align
                mi.AlignType = UIMessagePanel.MessageItem.Align.Right;
                mi.Label.text = "我:";
            } else
            {
                // left align
                mi.AlignType = UIMessagePanel.MessageItem.Align.Left;
                // update
                NotifyOnlineCharInfo player = new NotifyOnlineCharInfo();
                player.char_idx = repChat.sender_idx;
                player.char_level = repChat.sender_level;
                player.char_name = repChat.sender_name;
                // Another member's message puts that member at the top of the guild list.
                UpdatePlayers4Guild(player);	
            }
            if (repChat.sender_chat_flag > 0)
            {
                mi.ShowVIP((int)repChat.sender_chat_flag);
                mi.Label.text = string.Format("[{0}]", toColor(repChat.sender_chat_flag)) + mi.Label.text + "[-]";//调整vip颜色设置 
            }
        } else
        {
            ItemManager.GetInstance().GetItemIcon(mi.Texture, "4");
        }
        mi.Html.html = UIChatMgr.WrapText2HTMLFormat(String.Join("", names));
        mi.SetActiveLabelSpriteTexture(false);
    }

    /// <summary>
    /// Refreshes the private list even when the message must be queued. Someone else's message also
    /// lights the tab glow when the tab is unchecked.
    /// </summary>
    private void HandlePrivateMessage(RepChat repChat)
    {
		uint localPlayerId = Game.GetInstance().LocalPlayerID.obj_idx;
		
		// update list
		if((uint)repChat.sender_idx != localPlayerId) {
			
			if(!mPrivateCheckbox.isChecked) {
				effect4PrivateChat.gameObject.SetActive(true);
			}
			
			NotifyOnlineCharInfo temp = new NotifyOnlineCharInfo();
        	temp.char_idx = repChat.sender_idx;
			temp.char_level = repChat.sender_level;
			temp.char_name = repChat.sender_name;
			UpdatePlayers4Pravte(temp);
		}
		
		MessageShowType dt = MessageShowType.Private;
		
		// A queued message is not stored in UIChatMgr yet; AddPrivateMsg runs when it is replayed.
		if(CanResoloveMessage(dt) == false)
		{
			if(UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Contains(repChat) == false)
			{
				UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Add(repChat);
			}
			return;
		}
		// store message
		UIChatMgr.GetInstance().AddPrivateMsg(repChat);
		// Stored messages from other sessions are not drawn; they show when their session becomes
		// current and the view is rebuilt.
		ulong chatSessionId = UIChatMgr.SessionIdOfPrivateChat(repChat);
		if(chatSessionId != UIChatMgr.GetInstance().SessionIdOfCurrentPrivateChat()) {
			return;
		}
		UITextList textList = mTextListGird.GetTextList("TextList3");
        string[] names = new string[] {
			"[ffff99]",
            repChat.chat_txt,
			"[-]"
        };
		
        UIMessagePanel msgPanel = textList.GetComponentInChildren<UIMessagePanel>(); ;
        UIMessagePanel.MessageItem mi = msgPanel.CreateMessage();
		
		string title = string.Format("[c9ff26]{0}:[-]", repChat.sender_name);
		mi.Label.text = title;
		
        if (repChat.sender_name != "")
        {
			string tag = string.Format("0,{0},{1}", repChat.sender_idx.ToString(), repChat.sender_name);
            string iconPath = UIManager.GetPlayerIcon(repChat.sender_type_idx, (byte)3);
            ItemManager.GetInstance().GetItemIcon(mi.Texture, iconPath);
            mi.Texture.GetComponent<UIButton>().Param = tag;
            uint local_idx = Game.GetInstance().LocalPlayerID.obj_idx;
            if (repChat.sender_idx == local_idx)
            {
                // right align
                mi.AlignType = UIMessagePanel.MessageItem.Align.Right;
                mi.Label.text = "我:";
            } else
            {
                // left align
                mi.AlignType = UIMessagePanel.MessageItem.Align.Left;
            }
            
            if(repChat.sender_chat_flag>0) {
                mi.ShowVIP((int)repChat.sender_chat_flag);
                mi.Label.text = string.Format("[{0}]", toColor(repChat.sender_chat_flag)) + mi.Label.text + "[-]";//调整vip颜色设置  
            }
        } else
        {
			// With no sender, the avatar is hidden instead of getting the fallback icon used by
			// the other channels.
			mi.Texture.gameObject.SetActive(false);
        }
        mi.Html.html = UIChatMgr.WrapText2HTMLFormat(String.Join("", names));   
        mi.SetActiveLabelSpriteTexture(false);
    }

	/// <summary>
	/// System messages share TextList1 and the world drawing path.
	/// </summary>
	private void HandleSystemMessage(RepChat repChat)
	{
		HandleWorldMessage(repChat);
	}

    /// <summary>
    /// Draws a one-line summary on the notice strip, or queues it while the strip is hidden. Each
    /// chat type gets its own coloured tag; system messages omit the sender; any other chat type
    /// adds nothing.
    /// </summary>
    private void HandleMaininterfaceMessage(RepChat repChat)
    {
		MessageShowType dt = MessageShowType.MainInterface;
		
		if(CanResoloveMessage(dt) == false)
		{
			if(UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Contains(repChat) == false)
			{
				UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Add(repChat);
			}
			
			return;
		}
		
		
		// A world message builds [00bb00][世界][-], then the sender name, 说：, and the text, and the
		// result is wrapped into HTML format.
		if(repChat.chat_type == ChatType.CT_WORLD) {
			string[] names = new string[] {
				"[00bb00][世界][-]",
				repChat.sender_name,
				repChat.sender_name==""?"":"说：",
			};
			string str = string.Join("", names);
			str += repChat.chat_txt;
			str = UIChatMgr.WrapText2HTMLFormat(str);
			mChatMsgNotice.AddMsg(str);		
		} else if (repChat.chat_type == ChatType.CT_SYSTEM) {
			string[] names = {
				"[bb0000][系统][-]",
			};
			string str = string.Join("", names);
			str += repChat.chat_txt;
			str = UIChatMgr.WrapText2HTMLFormat(str);
			mChatMsgNotice.AddMsg(str);				
		} else if (repChat.chat_type == ChatType.CT_GUILD) {
			string[] names = new string[] {
				"[00bb00][军团][-]",
				repChat.sender_name,
				repChat.sender_name==""?"":"说：",
			};
			string str = string.Join("", names);
			str += repChat.chat_txt;
			str = UIChatMgr.WrapText2HTMLFormat(str);
			mChatMsgNotice.AddMsg(str);		
		} else if (repChat.chat_type == ChatType.CT_PRIVATE) {
			string[] names = new string[] {
				"[00bb00][私聊][-]",
                repChat.sender_name,
				repChat.sender_name==""?"":"说："
			};
			string str = string.Join("", names);
			str += repChat.chat_txt;
			str = UIChatMgr.WrapText2HTMLFormat(str);
			mChatMsgNotice.AddMsg(str);		
		} else if (repChat.chat_type == ChatType.CT_TEAM) {
            string[] names = new string[] {
                "[00bb00][战队][-]",
                repChat.sender_name,
                repChat.sender_name==""?"":"说："
            };
            string str = string.Join("", names);
            str += repChat.chat_txt;
            str = UIChatMgr.WrapText2HTMLFormat(str);
            mChatMsgNotice.AddMsg(str);
        }
    }

    /// <summary>
    /// Draws a team message into TextList4, or queues it; the title falls back to 战队 when the
    /// sender name is empty.
    /// </summary>
    private void HandleTeamMessage(RepChat repChat)
    {
        MessageShowType dt = MessageShowType.Team;

        if (CanResoloveMessage(dt) == false)
        {
            if (UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Contains(repChat) == false)
            {
                UIChatMgr.GetInstance().UnresoloveChatMsgDictionary[dt].Add(repChat);
            }

            return;
        }
        UITextList textList = mTextListGird.GetTextList("TextList4");

        string[] names = new string[] {
			"[ffff99]",
            repChat.chat_txt,
			"[-]"
        };

        UIMessagePanel msgPanel = textList.GetComponentInChildren<UIMessagePanel>(); ;
        UIMessagePanel.MessageItem mi = msgPanel.CreateMessage();

        string title = string.Format("[c9ff26]{0}:[-]", repChat.sender_name == "" ? "战队" : repChat.sender_name);
        mi.Label.text = title;

        if (repChat.sender_name != "")
        {
            string tag = string.Format("0,{0},{1}", repChat.sender_idx.ToString(), repChat.sender_name);
            string iconPath = UIManager.GetPlayerIcon(repChat.sender_type_idx, (byte)3);
            ItemManager.GetInstance().GetItemIcon(mi.Texture, iconPath);
            mi.Texture.GetComponent<UIButton>().Param = tag;
            uint local_idx = Game.GetInstance().LocalPlayerID.obj_idx;
            if (repChat.sender_idx == local_idx)
            {
                // right align
                mi.AlignType = UIMessagePanel.MessageItem.Align.Right;
                mi.Label.text = "我:";
            }
            else
            {
                // left align
                mi.AlignType = UIMessagePanel.MessageItem.Align.Left;
                // update
                NotifyOnlineCharInfo player = new NotifyOnlineCharInfo();
                player.char_idx = repChat.sender_idx;
                player.char_level = repChat.sender_level;
                player.char_name = repChat.sender_name;
                // Another member's message puts that member at the top of the team list.
                UpdatePlayers4Team(player);
            }
            if (repChat.sender_chat_flag > 0)
            {
                mi.ShowVIP((int)repChat.sender_chat_flag);
                mi.Label.text = string.Format("[{0}]", toColor(repChat.sender_chat_flag)) + mi.Label.text + "[-]";//调整vip颜色设置 
            }
        }
        else
        {
            ItemManager.GetInstance().GetItemIcon(mi.Texture, "4");
        }
        mi.Html.html = UIChatMgr.WrapText2HTMLFormat(String.Join("", names));
        mi.SetActiveLabelSpriteTexture(false);
    }

    /// <summary>
    /// Routes each received message to its channel handler by chat type. Every message is then also
    /// passed to the notice strip handler.
    /// </summary>
    private void OnRecvChatMsg(CEventBaseArgs args)
    {
		CEventChatArgs argsReal = (CEventChatArgs)args;
        RepChat repReal = argsReal.RepChat;
        UnityEngine.Debug.Log("OnRecvChatMsg: " + repReal.chat_txt);

        switch (repReal.chat_type)
        {
            case ChatType.CT_WORLD:
                {
                    HandleWorldMessage(repReal);
                }
                break;
            case ChatType.CT_GUILD:
                {
                    HandleGuildMessage(repReal);
                }
                break;
            case ChatType.CT_PRIVATE:
                {
                    HandlePrivateMessage(repReal);
                }
                break;
            case ChatType.CT_SYSTEM:
                {
                    HandleSystemMessage(repReal);
                }
                break;
            case ChatType.CT_TEAM:
                {
                    HandleTeamMessage(repReal);
                }
                break;
		}
		
		HandleMaininterfaceMessage(repReal);
	}

    // upload the recorded file and send it as a voice message
    private void UploadRecord(string filename)
    {
        // A recorded length of exactly 0 is treated as a failed recording and nothing is sent.
        double timeinterval = YwVoice.RecordedTimeInterval();
        Debug.Log(string.Format("UploadRecord [{0},{1:f2}]", filename, timeinterval));
        if(timeinterval == 0.0) {
        	Debug.Log("failed to recording voice. timeinterval == 0");
        	return;
        }
        
        AssetManager mgr = veltalix.Game.GetInstance().MainInterface.GetAssetManager();
        mgr.StartDownloadFile("file://" + filename, (data, downloaderror, downloadObj)=> { 
        	if(downloaderror != null) {
        		return;
        	}
        	Debug.Log(string.Format("StartDownloadFile [{0},{1:D}]", filename, data.Length));
        	
        	// upload to service 
        	mgr.StartUploadFile("voice.spx", data, (feedback, uploaderror, uploadObj)=>
    		{
    			if(uploaderror != null)
    			{
    				Debug.Log("StartUploadFile error " + uploaderror);
    			}
        		
        		// send as HTML 
        		string msg = UIChatMgr.WrapText2VoiceFormat(feedback, timeinterval);
        		// The upload feedback and the clip length are wrapped into voice format and sent
        		// as an ordinary chat message on the current channel.
        		UIChatMgr.GetInstance().SendMsg(msg);
        	});
        });
    }

    private void OnRecordFinished(string filename)
    {
    	UploadRecord(filename);
    }

    private void OnPlayFinished(string filename)
    {
    	FinishedVoiceEffect();
    }
    
    /// <summary>
    /// linkInfo is the split voice link: index 1 is the server URL and index 2 is the file name.
    /// Fewer than three fields is ignored.
    /// </summary>
    private void HandleVoiceLinkClick(string[] linkInfo)
    {
    	Debug.Log("HandleVoiceLinkClick: " + linkInfo);
    	
    	if(linkInfo.Length < 3) {
    		return;
    	}
    	
    	string filename = AssetManager.GetLocalPathNoPrefix(linkInfo[2]);
    	// The resolved local name must fall under the local asset directory; otherwise the click
    	// is ignored.
    	if(!IsInsideLocalPath(filename)) {
    		Debug.Log("HandleVoiceLinkClick. invalid file name " + linkInfo[2]);
    		return;
    	}
    	
    	// A cached copy is played at once; otherwise the clip is downloaded, written to the local
    	// path and then played.
    	if(AssetManager.IsFileExist(filename)) {
    		Debug.Log(string.Format("file: exist.", filename));
    		voiceController.PlayRecording(filename);
    		return;
    	}
    	
    	string serverUrl = linkInfo[1];
    	AssetManager mgr = veltalix.Game.GetInstance().MainInterface.GetAssetManager();
    	mgr.StartDownloadFile(serverUrl, (voice, error, obj)=>{
    		if(error != null) {
    			Debug.Log("StartDownloadFile. error" + error);
    			return;
    		}
    			
    		mgr.WriteFile(filename, voice);
    		
    		// play
    		voiceController.PlayRecording(filename);
    	});
    }
    
    /// <summary>
    /// Both paths go through Path.GetFullPath, so segments such as .. are resolved before
    /// comparing. A separator is appended to the base, so a base of /data/voice matches
    /// /data/voice/a.spx but not /data/voice2/a.spx.
    /// </summary>
    private static bool IsInsideLocalPath(string path)
    {
    	string baseDir = System.IO.Path.GetFullPath(AssetManager.GetLocalPathNoPrefix(string.Empty));
    	string fullPath = System.IO.Path.GetFullPath(path);
    	if(!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) &&
    	   !baseDir.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())) {
    		baseDir += System.IO.Path.DirectorySeparatorChar;
    	}
    	return fullPath.StartsWith(baseDir, StringComparison.Ordinal);
    }
    
    /// <summary>
    /// Stops any running effect, then sets the target sprite to fill horizontally with a 0.15
    /// cooldown and one-third padding and plays it. The object is remembered so OnPlayFinished can
    /// stop it.
    /// </summary>
    private void PlayVoiceEffect(GameObject go)
    {
    	if(voiceEffect != null) {
    		FinishedVoiceEffect();
    	}
    	
    	if(null != go)
    	{
    		UISpeechEffect sp = UISpeechEffect.Get(go);
    		sp.Target.type = UISprite.Type.Filled;
    		sp.Target.fillDirection = UISprite.FillDirection.Horizontal;
    		sp.Cooldown = 0.15f;
    		sp.Padding = 1.00f / 3.0f;
    		sp.Play();
    	}
    	
    	voiceEffect = go;
    }
    
    /// <summary>
    /// Stops the effect on the remembered object. The reference is kept, so the next
    /// PlayVoiceEffect stops it again before starting a new one.
    /// </summary>
    private void FinishedVoiceEffect()
    {
    	if((bool)voiceEffect)
    	{
    		UISpeechEffect sp = UISpeechEffect.Get(voiceEffect);
    		sp.Stop();
    	}
    }
    
    /// <summary>
    /// Object whose speech effect is currently playing, set by PlayVoiceEffect.
    /// </summary>
    private GameObject voiceEffect = null;

    #region NGUI HTML callback

    /// <summary>
    /// A null link hides the menu. Otherwise the menu is hidden and the link is split on commas:
    /// type 0 selects a player, type 1 joins a room and type 3 plays a voice clip.
    /// </summary>
    private void OnClikHyperLink(GameObject senderGo, string hyperLinkStr)
    {
    	if(hyperLinkStr == null) {
    		mChatPopMenuObj.SetActive(false);
    		return;
    	}
    	
        if (mChatPopMenuObj.activeSelf)
        {
            mChatPopMenuObj.SetActive(false);
        }

        // parse input 
        string[] strArrayInfo = hyperLinkStr.Split(new char[] { ',' });
        // Links with fewer than two fields do nothing.
        if (strArrayInfo.Length >= 2)
        {
            uint type = uint.Parse(strArrayInfo[0]);
            if (type == 0)// player
            {
                uint player_id = uint.Parse(strArrayInfo[1]);
                // Clicking one's own name does nothing.
                if (player_id == Game.GetInstance().LocalPlayerID.obj_idx)
                {
                    // self
                } else
                {
                    // A player link carries the name as its third field, and it becomes the
                    // whisper target behind the menu.
                    string player_name = strArrayInfo[2];
                    mChatPopMenuObj.SetActive(true);
                    UIChatMgr.GetInstance().SetWhisperTarget(player_id, player_name);
                }
            } else if (type == 1)// team
            {
            	//<a href=’1,｛target｝,m_roomname’>邀请玩家加入 点击加入军团</a>
                fsm.Machine.State curState = Game.GetInstance().GetFSM().GetCurState();
                // Type 1 links carry a room number in their second field; what happens depends on
                // the current scene and state.
                if (curState != null)
                {
                    uint prev_frame_id = Game.GetInstance().CurSceneTypeID;
                    uint level_frame_id = UIHallMgr.GetInstance().FakeSceneID;
                    // check mainmap section
                    if (prev_frame_id == level_frame_id)
                    {
                        // table no.
                        uint roomNo = uint.Parse(strArrayInfo[1]);

                        // send request 
                        ReqGVEGroupJoin req = new ReqGVEGroupJoin();
                        // In the hall scene, the join request goes straight to the server with the
                        // room number as the table number.
                        req.table_number = (byte)roomNo;
                        Net.NetClient.GetInstance().SendData(req.ToBin());

                    } else if (curState.GetID() == 4)
                    {
                        // table no.
                        uint roomNo = uint.Parse(strArrayInfo[1]);

                        // to scene
                        uint sceneId = UIHallMgr.GetInstance().FakeSceneID;

                        // When the state machine's current state has id 4, the room number is
                        // stored and the hall scene is entered with UIHallWindow.
                        UIHallMgr.GetInstance().EnterRoomId = (int)roomNo;
                        Game.GetInstance().EnterFakeScene(sceneId, "UIHallWindow");
                    } else
                    {
                        // In every other case, the player is told to leave the instance first.
                        UINotifyMessageManager.GetInstance().ShowMessage("您只有在退出副本后才能加入这支队伍");
                    }
                }
            } else if(type == 3) {
        		// voice link 
        		HandleVoiceLinkClick(strArrayInfo);
        		// The clicked object gets the speech effect while the clip plays.
        		PlayVoiceEffect(senderGo);
            }
        }

    }

    #endregion

    /// <summary>
    /// Sets the alpha of every sprite under ChatBtnPos/SwitchChatBtn beneath the BLAnchor
    /// transform, leaving their colour unchanged.
    /// </summary>
    public void SetBTNTransparent(float fAlpha)
    {
        Transform candidate = ChatBtnPos.Find("ChatBtnPos/SwitchChatBtn");

        foreach (UISprite sprite in candidate.GetComponentsInChildren<UISprite>())
        {
            Color cl = sprite.color;
            cl.a = fAlpha;
            sprite.color = cl;
        }
     }
    }//cls
#endregion
}

/*
 * Shows a scrollable list of guilds taken from GuildManager, with one prefab row per guild id, and
 * lets the player apply to or withdraw from a guild, open the create-guild window, or open their
 * own guild window. InitEvent hooks the buttons and the GuildManager callbacks, then asks the
 * server for the list. Each callback sends the reply to AddOrUpdateOneGuild, UpdateGuildRank or
 * the full Update. Rows are cached in mItems by guild id and reused. The shared IsGuildListChange
 * flag gates full rebuilds: UpdateGuildList clears it when it runs, and UnInitUI sets it so the
 * next opening rebuilds. UnInitEvent removes every subscription that InitEvent adds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using zenvodor.app;
using zenvodor.app.guild;
using ly;

namespace ly.ui {
	public class UIGuildListWindow : UIBaseWindow{
		/// <summary>
		/// The row prefab is loaded through Resources.Load only when the first new row is needed,
		/// then cached in GuildListItemObject for later rows.
		/// </summary>
		public static string ItemPrefabName = "UI/UIGuildListItem";

		public UIImageButton ButtonClose;
		public UIImageButton ButtonCreate;
		public UIImageButton ButtonMyGuild;

		public Transform GuildListRoot;
		public UITable GuildTable;
		public UIMyScrollPanel ScrollPanel;

		public UILabel LabelStatus;

		public UILabel LabelButtonStatus;
		public UILabel LabelRank;

		/// <summary>
		/// Holds references to one row's widgets, found by child name when the row is instantiated.
		/// A label that is absent from the prefab stays null, so each update checks every label
		/// before writing to it.
		/// </summary>
		public class ItemElem
		{
			public Transform Root;
			public UILabel LabelCount;
			public UILabel LabelGuildName;
			public UILabel LabelLeaderName;
			public UILabel LabelStatus;
			public UILabel LabelLevel;
			public UILabel LabelRank;
			public UIMyDragObject udo;
			public UICheckbox checkbox;
			public UIImageButton button;
			public UILabel LabelButton;
		}
		/// <summary>
		/// Keyed by the guild's obj_idx. Entries are added here and never removed; a deleted guild
		/// keeps its entry with its root deactivated.
		/// </summary>
		private Dictionary<UInt64,ItemElem>	mItems = new Dictionary<UInt64, ItemElem>();
		/// <summary>
		/// Zero means nothing is selected. Update resets it to zero, and the join and cancel
		/// handlers set it.
		/// </summary>
		private UInt64 mCurSelectedGuildId = 0;

		/// <summary>
		/// Created on the first My Guild click and reused on later clicks.
		/// </summary>
		UIGuildWindow	mGuildWindow = null;
		UnityEngine.Object GuildListItemObject = null;

		public UIGuildListWindow()
		{
			mPrefabName = "UIGuildListWindow";
		}

		override protected void InitUI()
		{
			base.InitUI();

			mFadeInFlag = UIBaseWindow.EFade.F_AlphaScrollUp;
			mFadeOutFlag = UIBaseWindow.EFade.F_AlphaScrollDown;

			// find widget gui;
			Transform child = mUIObject.transform.Find("Panel/ButtonClose");
			if (null != child) {
				ButtonClose = child.GetComponent<UIImageButton> ();
			}

			child = mUIObject.transform.Find("Panel/ButtonCreate");
			if (null != child) {
				ButtonCreate = child.GetComponent<UIImageButton> ();
			}

			child = mUIObject.transform.Find("Panel/ButtonMyGuild");
			if (null != child) {
				ButtonMyGuild = child.GetComponent<UIImageButton> ();
			}

			GuildListRoot = mUIObject.transform.Find("Panel/PanelView/PanelTable");
			if (null != GuildListRoot) {
				GuildTable = GuildListRoot.GetComponent<UITable>();
				ScrollPanel = GuildListRoot.GetComponent<UIMyScrollPanel>();
			}

			LabelStatus = mUIObject.transform.Find("Panel/PanelLabels/LabelStatus").GetComponent<UILabel>();


			LabelRank = FindChild ("LabelRank").GetComponent<UILabel> ();
		}
		override protected void InitEvent()
		{
			if (null != ButtonClose) {
				ButtonClose.mOnClickBtn += OnClickCloseButton;
			}
			if (null != ButtonCreate) {
				ButtonCreate.mOnClickBtn += OnClickCreateButton;
			}
			if (null != ButtonMyGuild) {
				ButtonMyGuild.mOnClickBtn += OnClickMyGuildButton;
			}

			GuildManager.GetInstance().OnNotifyCharGuildInfoCallback += this.OnNotifyCharGuildInfo;
			GuildManager.GetInstance().OnUpdateGuildListInfoCallback += this.OnUpdateGuildListInfo;
			GuildManager.GetInstance().OnRepGuildListCallback += this.OnRepGuildList;
			GuildManager.GetInstance().OnRepGuildMemberListCallback += this.OnRepGuildMemberList;
			GuildManager.GetInstance().OnRepSkillListCallback += this.OnRepSkillList;
			GuildManager.GetInstance().OnUpdateGuildInfoCallback += this.OnUpdateGuildInfo;
			GuildManager.GetInstance().OnNotifyGuildUpdateMemberCallback += this.OnNotifyGuildUpdateMember;
			GuildManager.GetInstance().OnNotifyGuildNoticeUpdatedCallback += this.OnNotifyGuildNoticeUpdated;
			GuildManager.GetInstance().OnNotifyApplyGuildResultCallback += this.OnNotifyApplyGuildResult;
			GuildManager.GetInstance().OnNotifyGuildRemoveMemberCallback += this.OnNotifyGuildRemoveMember;
			GuildManager.GetInstance().OnNotifyGuildRemoveApplyMemberCallback += this.OnNotifyGuildRemoveApplyMember;
			GuildManager.GetInstance().OnNotifyGuildDeleteCallback += this.OnNotifyGuildDelete;
			GuildManager.GetInstance().OnNotifyGuildSkillUpdateCallback += this.OnNotifyGuildSkillUpdate;
			GuildManager.GetInstance().OnNotifyCharGuildDataCallback += this.OnNotifyCharGuildData;
			GuildManager.GetInstance().OnIWasRemovedCallback += this.OnIWasRemoved;
			// Sent after the callbacks are registered, so the reply reaches OnRepGuildList.
			GuildManager.SendReqGuildList ();
		}
		override protected void UnInitUI()
		{
			// Setting the flag here makes the next UpdateGuildList rebuild the rows instead of
			// returning early.
			GuildManager.GetInstance().IsGuildListChange = true;
		}
		override protected void UnInitEvent()
		{
			if (null != ButtonClose) {
				ButtonClose.mOnClickBtn -= OnClickCloseButton;
			}
			if (null != ButtonCreate) {
				ButtonCreate.mOnClickBtn -= OnClickCreateButton;
			}
			if (null != ButtonMyGuild) {
				ButtonMyGuild.mOnClickBtn -= OnClickMyGuildButton;
			}
			GuildManager.GetInstance().OnNotifyCharGuildInfoCallback -= this.OnNotifyCharGuildInfo;
			GuildManager.GetInstance().OnUpdateGuildListInfoCallback -= this.OnUpdateGuildListInfo;
			GuildManager.GetInstance().OnRepGuildListCallback -= this.OnRepGuildList;
			GuildManager.GetInstance().OnRepGuildMemberListCallback -= this.OnRepGuildMemberList;
			GuildManager.GetInstance().OnRepSkillListCallback -= this.OnRepSkillList;
			GuildManager.GetInstance().OnUpdateGuildInfoCallback -= this.OnUpdateGuildInfo;
			GuildManager.GetInstance().OnNotifyGuildUpdateMemberCallback -= this.OnNotifyGuildUpdateMember;
			GuildManager.GetInstance().OnNotifyGuildNoticeUpdatedCallback -= this.OnNotifyGuildNoticeUpdated;

			GuildManager.GetInstance().OnNotifyApplyGuildResultCallback -= this.OnNotifyApplyGuildResult;

			GuildManager.GetInstance().OnNotifyGuildRemoveMemberCallback -= this.OnNotifyGuildRemoveMember;
			GuildManager.GetInstance().OnNotifyGuildRemoveApplyMemberCallback -= this.OnNotifyGuildRemoveApplyMember;
			GuildManager.GetInstance().OnNotifyGuildDeleteCallback -= this.OnNotifyGuildDelete;
			GuildManager.GetInstance().OnNotifyGuildSkillUpdateCallback -= this.OnNotifyGuildSkillUpdate;
			GuildManager.GetInstance().OnNotifyCharGuildDataCallback -= this.OnNotifyCharGuildData;
			GuildManager.GetInstance().OnIWasRemovedCallback -= this.OnIWasRemoved;
		}
		/// <summary>
		/// Reuses Update, so each reset clears the selection and refreshes both the list and the
		/// buttons.
		/// </summary>
		override protected void ResetVar()
		{
			Update();
		}
		protected void Update()
		{
			mCurSelectedGuildId = 0;

			UpdateGuildList ();

			ResetButtons ();
		}
		/// <summary>
		/// Exactly one of Create and My Guild is shown. Create is shown only when GetMyGuildInfo
		/// returns null, and My Guild is shown only when it returns a value.
		/// </summary>
		protected void ResetButtons()
		{
			GuildInfo myinfo = GuildManager.GetInstance ().GetMyGuildInfo ();

			bool hasGuild = false;
			if (null == myinfo) {
				hasGuild = false;
			} else {
				hasGuild = true;
			}

			if (null != ButtonCreate) {
				ButtonCreate.gameObject.SetActive(!hasGuild);
			}
			if (null != ButtonMyGuild) {
				ButtonMyGuild.gameObject.SetActive(hasGuild);
			}
		}
		protected void UpdateStatus()
		{

		}
		/// <summary>
		/// Null input is ignored. An existing row is reattached to GuildListRoot and refreshed. An
		/// unknown id gets a new row instantiated from the prefab, wired up and stored in mItems
		/// before it is filled. If the prefab cannot be loaded, item stays null.
		/// </summary>
		protected void AddOrUpdateOneGuild(GuildInfoForList guild)
		{
			if (null == guild) {
				return;
			}

			ItemElem item = null;
			if(mItems.ContainsKey(guild.obj_idx) )
			{
				item = mItems[guild.obj_idx];
				item.Root.parent = GuildListRoot;
			}
			else
			{
				if (null == GuildListItemObject) {
					GuildListItemObject = UnityEngine.Resources.Load (ItemPrefabName);
				}
				if (null != GuildListItemObject) {
					GameObject obj = (GameObject)UnityEngine.Object.Instantiate (GuildListItemObject);
					// The index is zero-padded to five digits so row names compare in rank order
					// as strings, e.g. index 7 gives "Item00007", which sorts before "Item00012".
					string name = "Item" + guild.index.ToString ("D5");

					obj.name = name;
					obj.transform.parent = GuildListRoot;
					obj.transform.localScale = Vector3.one;
					Vector3 pos = Vector3.zero;
					pos.z = -1;
					obj.transform.localPosition = pos;
					obj.layer = LayerMask.NameToLayer ("UI");

					item = new ItemElem();

					item.Root = obj.transform;
					item.checkbox = obj.GetComponent<UICheckbox>();

					item.udo = obj.GetComponent<UIMyDragObject>();
					if (null != item.udo) {
						item.udo.Target = GuildListRoot;
					}

					if (null != item.checkbox) {
						item.checkbox.radioButtonRoot = GuildListRoot;
					}

					UILabel[] txts = obj.GetComponentsInChildren<UILabel> ();
					foreach (UILabel txt in txts) {
						if (txt.name == "LabelCount") {
							item.LabelCount = txt;
						} else if (txt.name == "LabelGuildName") {
							item.LabelGuildName = txt;
						} else if (txt.name == "LabelLeaderName") {
							item.LabelLeaderName = txt;
						} else if (txt.name == "LabelLevel") {
							item.LabelLevel = txt;
						} else if (txt.name == "LabelRank") {
							item.LabelRank = txt;
						} else if (txt.name == "LabelStatus") {
							item.LabelStatus = txt;
						}
					}

					Transform trButton = obj.transform.Find("ButtonOp");
					item.button = trButton.GetComponent<UIImageButton>();
					// Stores the guild id on the button. OnClickJoinButton reads it back through
					// caller.Param to learn which guild was clicked.
					item.button.Param = guild.obj_idx;
					item.button.mOnClickBtnEx += this.OnClickJoinButton;
					trButton = trButton.Find("Label");
					item.LabelButton = trButton.GetComponent<UILabel>();

					mItems.Add (guild.obj_idx, item);

				}
			}

			// Any UIPanel component on the row root is destroyed each time the row is added or
			// updated; UpdateGuildRank does the same after reparenting.
			UIPanel oldUIPanel = item.Root.GetComponent<UIPanel> ();
			if (null != oldUIPanel) {
				UnityEngine.Object.Destroy (oldUIPanel);
			}

			UpdateOneGuildInfo (guild, item);
		}
		/// <summary>
		/// Copies one guild's list data into the row's labels. It also renames the row by index and
		/// puts the guild id on its drag object.
		/// </summary>
		protected void UpdateOneGuildInfo(GuildInfoForList guild, ItemElem item)
		{
			DBGuildWarTemplate dbGuildWar = DBManager.GetInstance().GetDB<DBGuildWarTemplate>();

			if (null == guild || null == item) {
				return;
			}

			if (null != item.udo) {
				item.udo.CommonParam = guild.obj_idx;
			}
			item.Root.gameObject.name = "Item" + guild.index.ToString ("D5");
			if (null != item.LabelRank) {
				item.LabelRank.text = guild.index.ToString();
			}
			if (null != item.LabelGuildName) {
				item.LabelGuildName.text = guild.guild_name;
			}
			if (null != item.LabelLevel) {
				item.LabelLevel.text = guild.level.ToString();
			}
			if (null != item.LabelLeaderName) {
				item.LabelLeaderName.text = guild.leader_name;
			}
			if (null != item.LabelButton) {
				// The button text comes from the guild's is_apply state, the same field
				// OnClickJoinButton uses to choose between applying and cancelling.
				item.LabelButton.text = GuildManager.GetStatusName(guild.is_apply);
			}
			// Member capacity depends on the guild level. If no type info exists for that level,
			// the capacity shows as 0. For example, 12 members at a level with capacity 30 shows
			// "12/30", and an unknown level shows "12/0".
			GuildTypeInfoDB guildTypeInfoDB = GuildManager.GetInstance ().GetGuildTypeInfoByLevel (guild.level);
			UInt16 maxmembercnt = 0;
			if (null != guildTypeInfoDB) {
				maxmembercnt = guildTypeInfoDB.max_have_member_count;
			}

			if (null != item.LabelCount) {
				item.LabelCount.text = string.Format ("{0}/{1}", guild.member_count, maxmembercnt);
			}
		}
		/// <summary>
		/// Does nothing unless IsGuildListChange is set. It clears the flag first, so repeated
		/// calls are no-ops until something sets the flag again. It then adds or updates a row for
		/// every guild in the manager's list and repositions the table. Rows for guilds missing
		/// from the list are left as they are.
		/// </summary>
		protected void UpdateGuildList()
		{
			if (false == GuildManager.GetInstance ().IsGuildListChange) {
				return;
			}
			else
			{
				GuildManager.GetInstance ().IsGuildListChange = false;
			}

			Dictionary<UInt64, GuildInfoForList> guilds = GuildManager.GetInstance().GetGuildList ();
			foreach (GuildInfoForList guild in guilds.Values) {
				AddOrUpdateOneGuild (guild);
			}
			if (null != GuildTable) {
				GuildTable.repositionNow = true;
				GuildTable.Reposition ();
			}

			// The rank label shows the player's own guild index when they belong to one, and is
			// blank otherwise.
			GuildInfo myinfo = GuildManager.GetInstance ().GetMyGuildInfo ();
			if (null != myinfo) {
				LabelRank.text = string.Format ("你所在的军团当前排名: {0}", myinfo.index);
			} else {
				LabelRank.text = "";
			}
				
		}
		/// <summary>
		/// Refreshes only the rank-dependent parts of rows that already exist; guilds without a row
		/// are skipped. Clearing the parent and setting it again moves the row to the end of
		/// GuildListRoot's children. After that the table is repositioned.
		/// </summary>
		protected void UpdateGuildRank()
		{
			Dictionary<UInt64, GuildInfoForList> guilds = GuildManager.GetInstance().GetGuildList ();
			foreach (GuildInfoForList guild in guilds.Values) {
				if (mItems.ContainsKey (guild.obj_idx)) {
					ItemElem item = mItems [guild.obj_idx];
					if (null != item.Root) {
						item.Root.parent = null;
						item.Root.gameObject.name = "Item" + guild.index.ToString ("D5");
						item.Root.parent = GuildListRoot;

						UIPanel oldUIPanel = item.Root.GetComponent<UIPanel> ();
						if (null != oldUIPanel) {
							UnityEngine.Object.Destroy (oldUIPanel);
						}
					}
					if (null != item.LabelRank) {
						item.LabelRank.text = guild.index.ToString ();
					}
					if (null != item.LabelStatus) {
						item.LabelStatus.text = GuildManager.GetStatusName (guild.is_apply);
					}
				}
			}

			if (null != GuildTable) {
				GuildTable.repositionNow = true;
				GuildTable.Reposition ();
			}
		}
		/// <summary>
		/// When My Guild is hidden, meaning the player has no guild, Close hides this window.
		/// Otherwise Close opens the player's guild window instead.
		/// </summary>
		protected void OnClickCloseButton()
		{
			if (false == ButtonMyGuild.gameObject.activeSelf) {
				Hide ();
			} else {
				OnClickMyGuildButton ();
			}
		}
		/// <summary>
		/// Needs the main map window and does nothing without it. The create window is created only
		/// once, attached as a child of the main map, and then shown.
		/// </summary>
		protected void OnClickCreateButton()
		{
			UIMainmapWindow mainMapUi = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
			if (null == mainMapUi) {
				return;
			}
			UIManager um = UIManager.GetInstance ();
			UIGuildCreateWindow createUi = um.GetWindow<UIGuildCreateWindow> ();
			if (null == createUi) {
				createUi = UIManager.GetInstance ().CreateWindow<UIGuildCreateWindow> ();
				if (null != mainMapUi) {
					mainMapUi.AddChildWindow (createUi);
				}
			}

			if (null != createUi) {
				createUi.Show ();
			}
		}
		/// <summary>
		/// First checks server cooldown 201. Both 0 and UInt32.MaxValue count as no cooldown.
		/// Otherwise the remaining milliseconds are divided by 1000 before being split, e.g.
		/// 90061000 ms is passed on as 90061 seconds. The day-prefixed format is used only when the
		/// day part is nonzero, and the message is shown without sending any request.
		/// </summary>
		protected void OnClickJoinButton(UIImageButton caller)
		{
			UInt32 remainTime = Game.GetInstance ().mServerCDCtrl.GetCDRemainTime (201);
			if (0 != remainTime && UInt32.MaxValue != remainTime) {
				UInt32 day, hour, min, sec;
				Maths.TimeTraslateHMS.Second2DHMS (remainTime / 1000, out day, out hour, out min, out sec);
				string strRemainTime = "";
				if (day > 0) {
					strRemainTime = string.Format ("{0}天{1:D2}:{2:D2}:{3:D2}", day, hour, min, sec);
				} else {
					strRemainTime = string.Format ("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
				}
				string msg = string.Format ("由于你主动退出军团，{0}后才可申请加入军团", strRemainTime);
				UINotifyMessageManager.GetInstance ().ShowMessage (msg);
				return;
			}

			GuildInfo myinfo = GuildManager.GetInstance().GetMyGuildInfo();
			// Players who already have a guild cannot apply, so the click is ignored silently.
			if (null != myinfo)
			{
				return;
			}
			mCurSelectedGuildId = (UInt64)caller.Param;

			GuildInfoForList guildinfo = GuildManager.GetInstance().GetGuildInfo(mCurSelectedGuildId);
			if(null != guildinfo)
			{
				// An is_apply of 0 sends a join request and 1 sends a cancel request. Any other
				// value, or a guild missing from the manager, sends nothing.
				if(0 == guildinfo.is_apply)
				{
					GuildManager.SendReqGuildJoin(mCurSelectedGuildId);
				}
				else if(1 == guildinfo.is_apply)
				{
					GuildManager.SendReqGuildCancelApply(mCurSelectedGuildId);
				}
			}
		}
		/// <summary>
		/// Scans the row checkboxes, and the last checked one in dictionary order becomes the
		/// selection. The selection is not reset before the scan, so an earlier selection survives
		/// when no box is checked. Message 31 is shown only when the selection is still 0.
		/// </summary>
		protected void OnClickCancelJoinButton()
		{
			foreach(UInt64 guildId in mItems.Keys )
			{
				if((null != mItems[guildId].checkbox) && 
					(mItems[guildId].checkbox.isChecked))
				{
					mCurSelectedGuildId = guildId;
				}
			}
			
			if (0 == mCurSelectedGuildId)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(31);
				return;
			}
			GuildManager.SendReqGuildCancelApply(mCurSelectedGuildId);
		}

		/// <summary>
		/// Creates the guild window once, attaching it to the main map when that exists. Each click
		/// makes it the main map's current child and shows it.
		/// </summary>
		protected void OnClickMyGuildButton()
		{
			UIMainmapWindow mainMapUi = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");

			if (null == mGuildWindow) {
				UIGuildWindow ui = (UIGuildWindow)UIManager.GetInstance().CreateWindow ("UIGuildWindow");
				if (null != mainMapUi) {
					mainMapUi.AddChildWindow (ui);
				}
				mGuildWindow = ui;
			}

			if (null != mGuildWindow) {
				if (null != mainMapUi) {
					mainMapUi.SetCurChildWnd (mGuildWindow);
				}
				mGuildWindow.Show ();
			}
		}

		protected void OnClickStatusButton()
		{

		}
		public void OnNotifyCharGuildInfo()
		{
			
		}
		/// <summary>
		/// Refreshes that one guild's row, then recomputes names and ranks for all rows, since one
		/// change can shift the others.
		/// </summary>
		public void OnUpdateGuildListInfo(UInt64 guild_idx)
		{
			GuildInfoForList info = GuildManager.GetInstance().GetGuildInfo(guild_idx);
			AddOrUpdateOneGuild(info);
			UpdateGuildRank ();
		}
		/// <summary>
		/// Goes through the IsGuildListChange gate, so a reply while the flag is clear leaves the
		/// rows unchanged.
		/// </summary>
		public void OnRepGuildList()
		{
			UpdateGuildList();
		}
		public void OnRepGuildMemberList()
		{

		}
		public void OnRepSkillList()
		{

		}
		/// <summary>
		/// Runs the full refresh: clears the selection, rebuilds the list if the flag is set, and
		/// switches the Create and My Guild buttons.
		/// </summary>
		public void OnUpdateGuildInfo()
		{
			Update();
		}
		public void OnNotifyGuildUpdateMember(UInt32 id)
		{

		}
		public void OnUpdateMyInfo()
		{

		}
		public void OnNotifyGuildNoticeUpdated()
		{

		}
		/// <summary>
		/// Refreshes only the affected guild's row, whose button text follows the new is_apply. A
		/// guild the manager no longer knows gives null, which AddOrUpdateOneGuild ignores.
		/// </summary>
		public void OnNotifyApplyGuildResult(UInt64 guild_idx)
		{
			GuildInfoForList info = GuildManager.GetInstance().GetGuildInfo(guild_idx);
			AddOrUpdateOneGuild(info);
		}
		public void OnNotifyGuildRemoveMember(GuildMemberInfo member)
		{

		}
		/// <summary>
		/// Same single-row refresh as the apply result, for the guild whose applicant list changed.
		/// </summary>
		public void OnNotifyGuildRemoveApplyMember(UInt64 guild_idx, UInt32 char_idx)
		{
			GuildInfoForList info = GuildManager.GetInstance().GetGuildInfo(guild_idx);
			AddOrUpdateOneGuild(info);
		}
		/// <summary>
		/// Hides the deleted guild's row but keeps it in mItems, then refreshes ranks for the rows
		/// that remain and repositions the table.
		/// </summary>
		public void OnNotifyGuildDelete(UInt64 guild_idx)
		{
			if(mItems.ContainsKey(guild_idx))
			{
				ItemElem item = mItems[guild_idx];
				item.Root.gameObject.SetActive(false);
			}

			UpdateGuildRank();

			if (null != GuildTable) 
			{
				GuildTable.repositionNow = true;
				GuildTable.Reposition ();
			}
		}
		public void OnNotifyGuildSkillUpdate(UInt32 dst_skill_idx)
		{

		}
		/// <summary>
		/// A change to the player's guild data can switch between having and lacking a guild, so
		/// the full Update also resets the buttons.
		/// </summary>
		public void OnNotifyCharGuildData()
		{
			Update();
		}
		/// <summary>
		/// After removal from a guild, the full Update shows Create again and hides My Guild.
		/// </summary>
		public void OnIWasRemoved()
		{
			Update();
		}
	}
}

/*
 * Shows the guild skills as a selectable list with a detail panel, in two modes picked by a pair
 * of radio checkboxes: personal learning (Learn) or guild research (Study). InitUI finds the
 * widgets by hierarchy path. InitEvent wires the buttons and GuildManager callbacks, then requests
 * the skill list. Replies rebuild the entries in mItems, which are keyed by skill type. mThisItem
 * mirrors the chosen skill, and its udo.Param.id is the selection that the Learn and Research
 * buttons send. A skill-upgrade notification refreshes one entry and replays a sprite effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using zenvodor.app.guild;

namespace ly.ui
{		
	public class UIGuildSkillWindow : UIBaseWindow
	{
		/// <summary>
		/// Widget references for one skill entry. mThisItem uses the same shape for the detail
		/// view, where Root and checkbox stay unset.
		/// </summary>
		public class GuildSkillItemElem {
			public Transform Root;
			public UITexture tex;
			public UILabel label;
			public UIMyDragObject udo;
			public UICheckbox checkbox;
		}

		/// <summary>
		/// Resources path of the list-entry prefab, which is loaded into SkillItemObject the first
		/// time an entry must be created.
		/// </summary>
		public static string SkillItemPrefabName = "UI/UIGuildSkillItem";

		public UIImageButton ButtonClose;
		public UIImageButton ButtonLearn;
		public UIImageButton ButtonResearch;	

		public Transform SkillListRoot;
		public Transform PanelRoot;
		public UIGrid SkillTable;

		public UILabel LabelSkillName;
		public UILabel LabelSkillDes;
		public UILabel LabelLearn;

		public UISpriteAnimation Effect;

		public UICheckbox CheckboxLearn;
		public UICheckbox CheckboxStudy;

		/// <summary>
		/// Widgets of the selected-skill panel. Its udo.Param.id holds the selected skill type, and
		/// 0 means nothing is chosen yet.
		/// </summary>
		private GuildSkillItemElem mThisItem = new GuildSkillItemElem();
		/// <summary>
		/// List entries keyed by SkillInfo.SkillType, so refreshing a known type updates its entry
		/// instead of instantiating a second one.
		/// </summary>
		private Dictionary<uint, GuildSkillItemElem> mItems = new Dictionary<uint, GuildSkillItemElem>();

        /// <summary>
        /// Cached prefab. If Resources.Load fails it stays null, no entries are created, and each
        /// later new entry retries the load.
        /// </summary>
        private UnityEngine.Object SkillItemObject;	
		
		public UIGuildSkillWindow ()
		{
			mPrefabName = "UIGuildSkillWindow";
		}

        /// <summary>
        /// Most lookups leave the field unchanged when the path is absent, which is why later code
        /// guards them with null checks.
        /// </summary>
        protected override void InitUI()
		{
			base.InitUI();
			mFadeInFlag = EFade.F_AlphaScrollUp;
			mFadeOutFlag = EFade.F_AlphaScrollDown;

            PanelRoot = mUIObject.transform.Find("Panel");

            Transform go = mUIObject.transform.Find("Panel/ButtonClose");
            if (null != go)
            {
                ButtonClose = go.GetComponent<UIImageButton>();
            }

            go = mUIObject.transform.Find("Panel/PanelRight/ButtonLearn");
            if (null != go)
            {
                ButtonLearn = go.GetComponent<UIImageButton>();
            }

            go = mUIObject.transform.Find("Panel/PanelRight/ButtonResearch");
            if (null != go)
            {
                ButtonResearch = go.GetComponent<UIImageButton>();
            }

            go = mUIObject.transform.Find("Panel/PanelLeft/PanelTable");
            if (null != go)
            {
                SkillListRoot = go;
                SkillTable = go.GetComponent<UIGrid>();
            }

            go = mUIObject.transform.Find("Panel/PanelRight/ThisSkill");
            if (null != go)
            {
                mThisItem.udo = go.GetComponent<UIMyDragObject>();
                mThisItem.tex = go.GetComponentInChildren<UITexture>();
                mThisItem.label = go.GetComponentInChildren<UILabel>();
            }

            go = mUIObject.transform.Find("Panel/PanelRight/LabelSkillName");
            if (null != go)
            {
                LabelSkillName = go.GetComponent<UILabel>();
            }

            go = mUIObject.transform.Find("Panel/PanelRight/LabelSkillDes");
            if (null != go)
            {
                LabelSkillDes = go.GetComponent<UILabel>();
            }		

            go = mUIObject.transform.Find("Panel/PanelRight/LabelLearn");
            if (null != go)
            {
                LabelLearn = go.GetComponent<UILabel>();
            }

            go = mUIObject.transform.Find("Panel/PanelEffect/Sprite");
            if (null != go)
            {
                Effect = go.GetComponent<UISpriteAnimation>();
            }
            if (null != Effect)
            {
                // The effect starts hidden. OnNotifyGuildSkillUpdate shows and restarts it, and
                // OnFinishPlay hides it again when the animation ends.
                Effect.gameObject.SetActive(false);
            }

            go = mUIObject.transform.Find("Panel/CheckboxLearn");
            CheckboxLearn = go.GetComponent<UICheckbox>();

            go = mUIObject.transform.Find("Panel/CheckboxStudy");
            CheckboxStudy = go.GetComponent<UICheckbox>();

            // Both mode checkboxes share PanelRoot as their radio group. The text builders branch
            // on CheckboxLearn first, then CheckboxStudy, and write mode text only when one of
            // them is ticked.
            CheckboxLearn.radioButtonRoot = PanelRoot;
            CheckboxStudy.radioButtonRoot = PanelRoot;   

		}

        /// <summary>
        /// Each subscription here is undone by an equal delegate in UnInitEvent. Removal matches on
        /// target and method, so the separately created delegate instances still detach. Keep both
        /// lists in step, because the GuildManager singleton would otherwise keep calling this
        /// window.
        /// </summary>
        protected override void InitEvent()
		{
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn += new UIImageButton.OnClickBtn(this.OnClickCloseButton);
            }

            if (null != ButtonLearn)
            {
                ButtonLearn.mOnClickBtn += new UIImageButton.OnClickBtn(OnClickLearnButton);
            }

            if (null != ButtonResearch)
            {
                ButtonResearch.mOnClickBtn += new UIImageButton.OnClickBtn(OnClickResourchButton);
            }

            if (null != Effect)
            {
                Effect.OnFinishCallback += new UISpriteAnimation.deleOnFinishCallback(OnFinishPlay);
            }

            if (null != CheckboxLearn)
            {
                CheckboxLearn.onStateChange += new UICheckbox.OnStateChange(OnCheckboxStateChange);
            }

            if (null != CheckboxStudy)
            {
                CheckboxStudy.onStateChange += new UICheckbox.OnStateChange(OnCheckboxStateChange);
            }

            GuildManager.GetInstance().OnNotifyCharGuildInfoCallback += new GuildManager.deleVoid(OnNotifyCharGuildInfo);
            GuildManager.GetInstance().OnUpdateGuildListInfoCallback += new GuildManager.deleOnUpdateGuildListInfo(OnUpdateGuildListInfo);
            GuildManager.GetInstance().OnRepGuildListCallback += new GuildManager.deleVoid(OnRepGuildList);
            GuildManager.GetInstance().OnRepGuildMemberListCallback += new GuildManager.deleVoid(OnRepGuildMemberList);
            GuildManager.GetInstance().OnRepSkillListCallback += new GuildManager.deleVoid(OnRepSkillList);
            GuildManager.GetInstance().OnUpdateGuildInfoCallback += new GuildManager.deleVoid(OnUpdateGuildInfo);
            GuildManager.GetInstance().OnNotifyGuildUpdateMemberCallback += new GuildManager.deleNotifyGuildMemberUpdate(OnNotifyGuildUpdateMember);
            GuildManager.GetInstance().OnNotifyGuildNoticeUpdatedCallback += new GuildManager.deleVoid(OnNotifyGuildNoticeUpdated);
            GuildManager.GetInstance().OnNotifyApplyGuildResultCallback += new GuildManager.deleNotifyApplyGuildResult(OnNotifyApplyGuildResult);
            GuildManager.GetInstance().OnNotifyGuildRemoveMemberCallback += new GuildManager.deleNotifyGuildRemoveMember(OnNotifyGuildRemoveMember);
            GuildManager.GetInstance().OnNotifyGuildRemoveApplyMemberCallback += new GuildManager.deleNotifyGuildRemoveApplyMember(OnNotifyGuildRemoveApplyMember);
            GuildManager.GetInstance().OnNotifyGuildDeleteCallback += new GuildManager.deleNotifyGuildDelete(OnNotifyGuildDelete);
            GuildManager.GetInstance().OnNotifyGuildSkillUpdateCallback += new GuildManager.deleNotifyGuildSkillUpdate(OnNotifyGuildSkillUpdate);
            GuildManager.GetInstance().OnUpdateMyInfoCallback += new GuildManager.deleVoid(OnUpdateMyInfo);
            GuildManager.GetInstance().OnIWasRemovedCallback += new GuildManager.deleVoid(OnIWasRemoved);
            GuildManager.GetInstance().OnMyGuildWasRemovedCallback += new GuildManager.deleVoid(OnMyGuildWasRemoved);
            // The reply is delivered through OnRepSkillListCallback, whose handler builds the
            // entries and picks a default selection.
            GuildManager.SendReqGuildSkillList();
		}

        protected override void UnInitUI()
		{
		}

        protected override void UnInitEvent()
		{
            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn -= new UIImageButton.OnClickBtn(this.OnClickCloseButton);
            }

            if (null != ButtonLearn)
            {
                ButtonLearn.mOnClickBtn -= new UIImageButton.OnClickBtn(OnClickLearnButton);
            }

            if (null != ButtonResearch)
            {
                ButtonResearch.mOnClickBtn -= new UIImageButton.OnClickBtn(OnClickResourchButton);
            }

            if (null != Effect)
            {
                Effect.OnFinishCallback -= new UISpriteAnimation.deleOnFinishCallback(OnFinishPlay);
            }

            if (null != CheckboxLearn)
            {
                CheckboxLearn.onStateChange -= new UICheckbox.OnStateChange(OnCheckboxStateChange);
            }

            if (null != CheckboxStudy)
            {
                CheckboxStudy.onStateChange -= new UICheckbox.OnStateChange(OnCheckboxStateChange);
            }

           GuildManager.GetInstance().OnNotifyCharGuildInfoCallback -= new GuildManager.deleVoid(OnNotifyCharGuildInfo);             
           GuildManager.GetInstance().OnUpdateGuildListInfoCallback -= new GuildManager.deleOnUpdateGuildListInfo(OnUpdateGuildListInfo);
           GuildManager.GetInstance().OnRepGuildListCallback -= new GuildManager.deleVoid(OnRepGuildList);
           GuildManager.GetInstance().OnRepGuildMemberListCallback -= new GuildManager.deleVoid(OnRepGuildMemberList);
           GuildManager.GetInstance().OnRepSkillListCallback -= new GuildManager.deleVoid(OnRepSkillList);
           GuildManager.GetInstance().OnUpdateGuildInfoCallback -= new GuildManager.deleVoid(OnUpdateGuildInfo);
           GuildManager.GetInstance().OnNotifyGuildUpdateMemberCallback -= new GuildManager.deleNotifyGuildMemberUpdate(OnNotifyGuildUpdateMember);
           GuildManager.GetInstance().OnNotifyGuildNoticeUpdatedCallback -= new GuildManager.deleVoid(OnNotifyGuildNoticeUpdated);
           GuildManager.GetInstance().OnNotifyApplyGuildResultCallback -= new GuildManager.deleNotifyApplyGuildResult(OnNotifyApplyGuildResult);
           GuildManager.GetInstance().OnNotifyGuildRemoveMemberCallback -= new GuildManager.deleNotifyGuildRemoveMember(OnNotifyGuildRemoveMember);
           GuildManager.GetInstance().OnNotifyGuildRemoveApplyMemberCallback  -= new GuildManager.deleNotifyGuildRemoveApplyMember(OnNotifyGuildRemoveApplyMember);
           GuildManager.GetInstance().OnNotifyGuildDeleteCallback -= new GuildManager.deleNotifyGuildDelete(OnNotifyGuildDelete);
           GuildManager.GetInstance().OnNotifyGuildSkillUpdateCallback -= new GuildManager.deleNotifyGuildSkillUpdate(OnNotifyGuildSkillUpdate);
           GuildManager.GetInstance().OnUpdateMyInfoCallback -= new GuildManager.deleVoid(OnUpdateMyInfo);
           GuildManager.GetInstance().OnIWasRemovedCallback -= new GuildManager.deleVoid(OnIWasRemoved);
           GuildManager.GetInstance().OnMyGuildWasRemovedCallback -= new GuildManager.deleVoid(OnMyGuildWasRemoved);
		}

        /// <summary>
        /// Re-requests the list, then renders from the data GuildManager already holds. The window
        /// shows cached skills at once and refreshes again when OnRepSkillList fires.
        /// </summary>
        protected override void ResetVar()
		{	
			GuildManager.SendReqGuildSkillList();
			UpdateSkillList();
			InitSelectSkill();
			UpdateCurSelectSkill();
		}

        /// <summary>
        /// Chooses a default only when the selection is 0 and entries exist. The first entry in
        /// dictionary enumeration order that has a drag object gets its checkbox ticked and its
        /// type copied into mThisItem. That order is not the skill-type order.
        /// </summary>
        protected void InitSelectSkill()
		{
			if( mThisItem.udo.Param.id == 0u && mItems.Values.Count > 0)
			{
				foreach(GuildSkillItemElem elem in mItems.Values)
				{
					if( null != elem.udo && null != mThisItem.udo)
					{
						if( null != elem.checkbox)
						{
							elem.checkbox.SetChecked = true;
						}

						mThisItem.udo.Param.id = elem.udo.Param.id;
						break;
					}
				}
				UpdateCurSelectSkill();
			}
		}

        /// <summary>
        /// Does nothing while the selection is 0 or names a type with no list entry. Otherwise it
        /// rebuilds the detail panel from GuildManager's current data for that type.
        /// </summary>
        protected void UpdateCurSelectSkill() 
		{
			if( null != mThisItem.udo && mItems.ContainsKey(mThisItem.udo.Param.id) )
			{
				UpdateCurSkillInfo(mItems[mThisItem.udo.Param.id], GuildManager.GetInstance().GetSkillInfoByType(mThisItem.udo.Param.id ));
			}
		}

        /// <summary>
        /// Adds or updates an entry for every skill in GuildManager's map, but never removes
        /// entries. Reposition re-lays the grid so newly parented children are arranged.
        /// </summary>
        protected void UpdateSkillList()
		{
			Dictionary<uint, GuildManager.SkillInfo> skill_list = GuildManager.GetInstance().GetSkillMap();
			foreach(GuildManager.SkillInfo info in skill_list.Values)
			{
				AddOrUpdateOneSkill(info);
			}
			UpdateCurSelectSkill();
			SkillTable.Reposition();
		}

        /// <summary>
        /// Reuses the entry for this skill type, or instantiates the prefab under SkillListRoot,
        /// wires its click and radio group, and registers it. Either way SetSkillItem then fills it
        /// in. If the prefab fails to load, item stays null and SetSkillItem leaves it alone.
        /// </summary>
        protected void AddOrUpdateOneSkill(GuildManager.SkillInfo info)
		{
			if( info == null ) return;
			GuildSkillItemElem item = null;
			if( mItems.ContainsKey(info.SkillType))
			{
				item= mItems[info.SkillType];
			}
			else
			{
                if (null == SkillItemObject)
                {
                    SkillItemObject = Resources.Load(SkillItemPrefabName);
				}
                if (null != SkillItemObject)
				{
                    GameObject go = (GameObject)UnityEngine.Object.Instantiate(SkillItemObject);
					// The object name comes from info.index, so for example index 3 gives "Item3".
					string strName = "Item" + info.index;
					go.name = strName;
					go.transform.parent = SkillListRoot;
					go.transform.localScale = Vector3.one;
					Vector3 pos = Vector3.zero;
					// A local z of -1 sets the entry one unit off the list root's plane along z.
					pos.z = -1;
					go.transform.localPosition = pos;
					go.layer = LayerMask.NameToLayer("UI");
					if( null != go)
					{
						item = new GuildSkillItemElem();
						item.Root = go.transform;
						item.udo = go.GetComponent<UIMyDragObject>();
						if( null != item.udo)
						{
							// A click reaches OnClickItem, which reads back Param.id, the skill
							// type set in SetSkillItem.
							item.udo.Target = SkillListRoot;
							item.udo.OnClickCallBack += OnClickItem;
						}
						item.checkbox = go.GetComponent<UICheckbox>();
						if( null != item.checkbox)
						{
							// All entries share SkillListRoot as their radio root, so they form
							// one radio group, separate from the mode checkboxes.
							item.checkbox.radioButtonRoot = SkillListRoot;
						}
						item.label = go.GetComponentInChildren<UILabel>();
						item.tex = go.GetComponentInChildren<UITexture>();
						mItems.Add(info.SkillType, item);
					}
				}
			}
			SetSkillItem(item, info);
		}
			
        /// <summary>
        /// The label reads "name\n(a/b)". In Learn mode, a is the player's level and b is the
        /// guild's researched level. In Study mode, a is the guild's researched level and b is the
        /// guild's own level. A missing MySkill or GuildSkill counts as 0: a skill researched to 2
        /// but never learned shows (0/2) in Learn mode. With no guild info, nothing changes.
        /// </summary>
        protected void SetSkillItem(GuildSkillItemElem item, GuildManager.SkillInfo info)
		{
			if( info == null ) return;
			if( item != null)
			{
				GuildInfo my_guild_info = GuildManager.GetInstance().GetMyGuildInfo();
				if( null == my_guild_info ) return;
				byte my_level = 0;
				byte guild_level = 0;
				if( info.MySkill != null)
				{
					my_level = info.MySkill.mbtSkillLevel;
				}
				if( info.GuildSkill != null)
				{
					guild_level = info.GuildSkill.mbtSkillLevel;
				}
				
				if( null != item.udo)
				{
					// Setting Param.id here also makes the skill the selection when the target is
					// mThisItem.
					item.udo.Param.id = info.SkillType;
				}

				if( null != info.ConfigSkill )
				{					
					string name = "";										
					// If neither mode box is ticked, name stays empty and the label is cleared.
					if( CheckboxLearn.isChecked)
						name = string.Format("{0}\n({1}/{2})",info.ConfigSkill.mstrName, my_level, guild_level);
					else if(CheckboxStudy.isChecked)
						name = string.Format("{0}\n({1}/{2})",info.ConfigSkill.mstrName, guild_level, my_guild_info.level);
					if( null != item.label)
					{
						item.label.text = name;    
					}
					ItemManager.GetInstance().GetItemIcon(item.tex, info.SkillData.Image);                                                           
				}
			}
		}

        /// <summary>
        /// Rebuilds the detail panel for one skill: the mirrored entry, name, description,
        /// requirement text, and which action button is shown and enabled. It returns early with no
        /// changes when info or the player's guild info is null.
        /// </summary>
        protected void UpdateCurSkillInfo(GuildSkillItemElem item, GuildManager.SkillInfo info)
		{
			if(info == null) return;
			GuildInfo my_guild_info = GuildManager.GetInstance().GetMyGuildInfo();
			if( null == my_guild_info ) return;

			// Copying into mThisItem sets its udo.Param.id to info.SkillType. This is how a list
			// click becomes the selection used by the Learn and Research handlers.
			SetSkillItem(mThisItem, info);
			
			byte my_level = 0;
			byte guild_level = 0;
			if( info.MySkill != null)
			{
				my_level = info.MySkill.mbtSkillLevel;
			}
			if( info.GuildSkill != null)
			{
				guild_level = info.GuildSkill.mbtSkillLevel;
			}
			if( null != info.ConfigSkill )
			{					
				if (CheckboxLearn.isChecked)
					LabelSkillName.text = string.Format("{0}({1}/{2})",info.ConfigSkill.mstrName, my_level, guild_level);
				else if (CheckboxStudy.isChecked)
					LabelSkillName.text = string.Format("{0}({1}/{2})",info.ConfigSkill.mstrName, guild_level, my_guild_info.level);
			}

			if( null != LabelSkillDes )
			{
				// In Learn mode, shows the effect the player has if the skill is learned.
				// Otherwise it previews the config entry's level and description.
				if (CheckboxLearn.isChecked)
				{
					if (info.MySkill != null)
					{
						LabelSkillDes.text = string.Format("[f08c00]当前效果[-]\n{0}",info.MySkill.mstrDestription);
					}
					else
					{
						if( null != info.ConfigSkill )
							LabelSkillDes.text = string.Format("[f08c00]{0}级效果[-]\n{1}", info.ConfigSkill.mbtSkillLevel, info.ConfigSkill.mstrDestription);
					}
				}
				else if (CheckboxStudy.isChecked)
				{
					// In Study mode, shows the guild's researched effect, or the config entry's
					// text when the guild has none.
					if (info.GuildSkill != null)
					{
						LabelSkillDes.text = string.Format("[f08c00]{0}级效果[-]\n{1}", info.GuildSkill.mbtSkillLevel, info.GuildSkill.mstrDestription);
					}
					else
					{
						LabelSkillDes.text = string.Format("[f08c00]{0}级效果[-]\n{1}", info.ConfigSkill.mbtSkillLevel, info.ConfigSkill.mstrDestription);
					}
				}
			}
			byte my_now_lvl = 0;
			byte guild_now_lvl = 0;
			if( info.MySkill != null)
			{
				my_now_lvl = info.MySkill.mbtSkillLevel;
			}
			if( info.GuildSkill != null)
			{
				guild_now_lvl = info.GuildSkill.mbtSkillLevel;
			}

			// enable starts true. Each unmet requirement clears it and wraps its number in a red
			// colour tag. For example, a required fund of 5000 against a guild fund of 3000 shows
			// "[ff0000]5000[-]" and disables Research.
			bool enable = true;
			string guild_info = "";
			string my_info = "";
			GuildInfo myinfo =  GuildManager.GetInstance().GetMyGuildInfo();
			if( null != myinfo)
			{
				if (info.GuildNextSkillInfo != null)
				{
					string str_fund = info.GuildNextSkillInfo.research_require_fund.ToString();
					if( myinfo.fund < info.GuildNextSkillInfo.research_require_fund)
					{
						str_fund = "[ff0000]" + str_fund + "[-]";
						enable = false;
					}
					string str_level = info.GuildNextSkillInfo.research_require_level.ToString();
					if( myinfo.level < info.GuildNextSkillInfo.research_require_level)
					{
						str_level = "[ff0000]" + str_level + "[-]";
						enable = false;
					}
					guild_info = string.Format("等级上限: [8c8c00]{0}[-]\n\n研发等级: [8c8c00]{1}[-]\n\n资金消耗: [8c8c00]{2}[-]\n\n军团资金: [8c8c00]{3}[-]", 
					                           myinfo.level, guild_now_lvl, str_fund, Maths.Util.MakeItTenThousand(myinfo.fund));  					
				}
				else
				{
					// With no next research level, the costs are replaced by a final-level line
					// and enable stays true. The GuildNextSkillInfo check at the end of the method
					// disables Research anyway.
					guild_info = string.Format("等级上限: [8c8c00]{0}[-]\n\n研发等级: [8c8c00]{1}[-]\n\n已达到最高等级", myinfo.level, guild_now_lvl );  
				}
				if( null != ButtonResearch)
				{
				    ButtonResearch.isEnabled = enable;
					ButtonResearch.enabled = enable;
				}
			}
			
			// Reset so the learning requirements are judged apart from the research ones.
			enable = true;
			GuildMemberInfo minfo = GuildManager.GetInstance().GetMyMemberInfo();
			if( null != myinfo)
			{
				if (info.MyNextSkillInfo != null)
				{
					string str_silver = info.MyNextSkillInfo.learn_require_silver.ToString();
					if( DBActor.LocalActorInfo.silver < info.MyNextSkillInfo.learn_require_silver)
					{
						str_silver = "[ff0000]" + str_silver + "[-]";
						enable = false;
					}
					string str_honor = info.MyNextSkillInfo.learn_require_honor.ToString();
					if( DBActor.LocalActorInfo.honor < info.MyNextSkillInfo.learn_require_honor)
					{
						str_honor = "[ff0000]" + str_honor + "[-]";
						enable = false;
					}
					string str_contri = "";
					// Contribution is checked only when member info is available. Without it, the
					// contribution cost shows empty and does not block learning.
					if( null != minfo)
					{
						str_contri = info.MyNextSkillInfo.learn_require_contribute.ToString();
						if( minfo.guild_contribute_total < info.MyNextSkillInfo.learn_require_contribute)
						{
							str_contri = "[ff0000]" + str_contri + "[-]";
							enable = false;
						}
					}
					my_info = string.Format("技能上限: [8c8c00]{0}[-]\n\n当前等级: [8c8c00]{1}[-]\n\n贡献消耗: [8c8c00]{2}[-]\n\n银币消耗: [8c8c00]{3}[-]\n\n战功消耗: [8c8c00]{4}[-]", 
					                        guild_now_lvl, my_now_lvl,
					                        str_contri,
					                        str_silver, 
					                        str_honor);  					
				}
				else
				{
					my_info = string.Format("技能上限: [8c8c00]{0}[-]\n\n当前等级: [8c8c00]{1}[-]\n\n已达到最高等级", guild_now_lvl, my_now_lvl );  
				}

				
				// The player's level may not pass the guild's researched level. For example, my
				// level 3 against guild level 3 disables Learn even when every cost is met.
				if( my_now_lvl >= guild_now_lvl)
				{
					enable = false;
				}
				// The mode picks the text and hides the other action button outright rather than
				// disabling it.
				if( CheckboxLearn.isChecked)
				{
					LabelLearn.text = my_info;  
					ButtonLearn.gameObject.SetActive(true);
					ButtonResearch.gameObject.SetActive(false);
				}
				else if( CheckboxStudy.isChecked)
				{
					LabelLearn.text = guild_info;  
					ButtonLearn.gameObject.SetActive(false);
					ButtonResearch.gameObject.SetActive(true);
				}
				if( null != ButtonLearn)
				{
					ButtonLearn.isEnabled = enable;
					ButtonLearn.enabled = enable;
				}
			}

			// With no next guild level, Research is disabled whatever the mode or funds.
			if( null == info.GuildNextSkillInfo)
			{
				ButtonResearch.isEnabled = false;
				ButtonResearch.enabled = false;
			}
		}

        /// <summary>
        /// Hides this window, then calls OnClickGuildBtn on the main map window if it is
        /// registered.
        /// </summary>
        protected void OnClickCloseButton()
        {
            Hide();
            UIMainmapWindow window = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (window != null)
            {
                window.OnClickGuildBtn();
            }
        }

        /// <summary>
        /// Sends the selected type. This can be 0 if no selection was ever made. The only local
        /// gate is the button's enabled state set in UpdateCurSkillInfo.
        /// </summary>
        protected void OnClickLearnButton()
        {		
			if( mThisItem != null && null != mThisItem.udo)
			{
				GuildManager.SendReqGuildSkillUp(mThisItem.udo.Param.id);
			}
        }

        /// <summary>
        /// Research needs bit 0x20 set in the rights value for the player's rank. Without member
        /// info, or without that bit, notification message 70 is shown and nothing is sent.
        /// </summary>
        protected void OnClickResourchButton()
        {	
			GuildMemberInfo my_info = GuildManager.GetInstance().GetMyMemberInfo();
			bool rights = false;
			if( null != my_info)
			{
				if( (0x20 & GuildDef.GetGuildMemberRights(my_info.rank_idx)) == 0)
				{
					rights = false;
				}
				else
				{
					rights = true;
				}
			}
			if( !rights)
			{
				UINotifyMessageManager.GetInstance().ShowMessage(70);
				return;
			}
			
			if( mThisItem != null && null != mThisItem.udo)
			{
				GuildManager.SendReqGuildSkillResearch(mThisItem.udo.Param.id);
			}
        }
				
		/// <summary>
		/// Rebuilding the detail panel goes through SetSkillItem(mThisItem, …), so the clicked
		/// skill also becomes the selection.
		/// </summary>
		protected void OnClickItem(UIMyDragObject caller)
		{
			if( mItems.ContainsKey(caller.Param.id))
			{
				UpdateCurSkillInfo(mItems[caller.Param.id], GuildManager.GetInstance().GetSkillInfoByType(caller.Param.id ));
			}
		}

        /// <summary>
        /// A change of either mode box re-renders every entry label and the detail panel, because
        /// both depend on which box is ticked.
        /// </summary>
        protected void OnCheckboxStateChange(bool state)
		{
			UpdateSkillList();
			UpdateCurSelectSkill();
		}

		/// <summary>
		/// These handlers have empty bodies. The events reach the window but change nothing.
		/// </summary>
		public void OnNotifyCharGuildInfo()
		{

		}
		
		public void OnUpdateGuildListInfo(ulong guild_idx)
		{
		}
		
		public void OnRepGuildList()
		{}
		
		public void OnRepGuildMemberList()
		{}
		
		/// <summary>
		/// Handles the skill list reply: it builds the entries, picks a default if none is chosen,
		/// and refreshes the detail panel.
		/// </summary>
		public void OnRepSkillList()
		{	
			UpdateSkillList();
			InitSelectSkill();			
			UpdateCurSelectSkill();
		}
		
		/// <summary>
		/// Guild fund and level feed the research requirements and the Study-mode text, so the
		/// detail panel is recomputed.
		/// </summary>
		public void OnUpdateGuildInfo()
		{
			UpdateCurSelectSkill();
		}
		
		public void OnNotifyGuildUpdateMember(uint id)
		{
		}
		
		/// <summary>
		/// Runs the full reset, which includes another skill-list request to the server.
		/// </summary>
		public void OnUpdateMyInfo()
		{	
			ResetVar();
		}

		public void OnNotifyGuildNoticeUpdated()
		{
		}
		
		public void OnNotifyApplyGuildResult(ulong guild_idx)
		{
		}
		
		public void OnNotifyGuildRemoveMember(GuildMemberInfo member)
		{
		}
		
		public void OnNotifyGuildRemoveApplyMember(ulong guild_idx, uint char_idx)
		{
		}
		
		public void OnNotifyGuildDelete(ulong guild_idx)
		{
		}
		
		/// <summary>
		/// The notification carries a skill index, which is mapped to a type because entries are
		/// keyed by type. Only that entry and the detail panel refresh. The effect is reactivated
		/// and restarted from its first frame.
		/// </summary>
		public void OnNotifyGuildSkillUpdate(uint dst_skill_idx)
		{	
			uint type = SkillManager.GetInstance().GetSkillType(dst_skill_idx);
			GuildManager.SkillInfo info = GuildManager.GetInstance().GetSkillInfoByType(type);
			AddOrUpdateOneSkill(info);
			UpdateCurSelectSkill();
			if( null != Effect)
			{
				Effect.gameObject.SetActive(true);
				Effect.Reset();
				Effect.enabled = true;
			}
		}
		
		/// <summary>
		/// Losing membership, or the guild itself, closes the window.
		/// </summary>
		public void OnIWasRemoved()
		{
			Hide();
		}
		
		public void OnMyGuildWasRemoved()
		{
			Hide();
		}

        /// <summary>
        /// Deactivating the object keeps the effect hidden until the next skill update turns it
        /// back on.
        /// </summary>
        protected void OnFinishPlay(UISpriteAnimation caller)
		{
			caller.gameObject.SetActive(false);
		}
	}
}

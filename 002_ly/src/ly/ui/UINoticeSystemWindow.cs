/*
 * Shows a window that lists system mails from the mail manager and shows the selected mail's
 * subject, body and up to four prop slots on the right. InitUI finds each control by its hierarchy
 * path. It then builds one list row per mail of message type 7 or 2 by cloning a template row, and
 * selects the first row built. Selecting a row fills the detail pane. If EMAILFLAG_NONATTACH is
 * set, it shows the pick button with the prop slots; otherwise it shows the delete and go buttons.
 * It also marks the mail read locally and on the server. Delete, go and pick each send a request
 * to the server, and rows are destroyed when the mail manager raises the deletion callback
 * subscribed in InitEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ly;
using zenvodor.app.mail;

namespace ly.ui
{
	public class UINoticeSystemWindow : UIBaseWindow
	{
		public UIImageButton ButtonClose;
		public UIImageButton ButtonDelete;
		public UIImageButton ButtonGo;
		public UIImageButton ButtonPick;
		/// <summary>
		/// Table that lays out the cloned mail rows; it is repositioned after rows are added or
		/// destroyed.
		/// </summary>
		public UITable TableItem;

		public UILabel RightTitle;
		public UILabel RightDes;

		/// <summary>
		/// Icon textures for the four prop slots in fill order: mail items take the first slots,
		/// and modulus values continue in the slots after them.
		/// </summary>
		public UITexture Tex0;
		public UITexture Tex1;
		public UITexture Tex2;
		public UITexture Tex3;

		/// <summary>
		/// Clickable prop slots. Each Param holds the ItemTypeInfo shown there, or null for a
		/// modulus value, and OnClickPropBtn reads it to open the item popup.
		/// </summary>
		public UIButton ButtonTex0;
		public UIButton ButtonTex1;
		public UIButton ButtonTex2;
		public UIButton ButtonTex3;

		/// <summary>
		/// Count labels for the slots, left empty unless an item amount or modulus value is greater
		/// than 1.
		/// </summary>
		public UILabel ButtonLabel0;
		public UILabel ButtonLabel1;
		public UILabel ButtonLabel2;
		public UILabel ButtonLabel3;
		
		/// <summary>
		/// Item detail popup, fetched on the first prop click and reused after that.
		/// </summary>
		UIPropPopUpDlg PropPopUpDlg = null;

		public Transform ItemRoot;
		/// <summary>
		/// Template row that UpdateNotice clones; it is inactive outside the build loop, so it
		/// never shows as a row itself.
		/// </summary>
		public GameObject ItemGameObject;	
		public UIMyScrollPanel ScrollPanel;

		#region Item
		/// <summary>
		/// Handles for one cloned list row; the row button's Param points back to this object so a
		/// click can recover MailID.
		/// </summary>
		public class ItemElem
		{
			public Transform Root;
			public UIImageButton Button;
			public UILabel LabelTitle;
			public UILabel LabelFlag;
			public UInt64 MailID;
		}

		#endregion

		/// <summary>
		/// Mails of message type 7 or 2 keyed by message index, filled by OnAddedMail and emptied
		/// by OnDeletedMail, which hides the window when no entries remain.
		/// </summary>
		private Dictionary<UInt64, zenvodor.protocol.ss2c.NotifyMailInfo> mNoticeRewardItems = new Dictionary<UInt64, zenvodor.protocol.ss2c.NotifyMailInfo>();
		/// <summary>
		/// Running counter used only to name cloned rows Item0, Item1 and so on.
		/// </summary>
		private int mNoticeIndex = 0;
		private int miCurSelectIndex = -1;
		/// <summary>
		/// Rows keyed by mail message index, used by OnDeletedMail to find the row to destroy; Add
		/// throws if the same index is added twice.
		/// </summary>
		private Dictionary<UInt64, ItemElem> mItems = new Dictionary<UInt64, ItemElem>();
		/// <summary>
		/// Main map window cached at the end of InitUI and used by the go button to open friend,
		/// guild and team panels.
		/// </summary>
		private UIMainmapWindow main = null;
		
		// 初始化函数(将指向UI资源的路径传入基类函数)
		public UINoticeSystemWindow()
		{
			mPrefabName = "UINoticeSystemWindow";
		}
		// 初始化游戏中窗体UI变量
		protected override void InitUI()
		{

			base.InitUI();
			mFadeInFlag = EFade.F_AlphaScrollUp;
			mFadeOutFlag = EFade.F_AlphaScrollDown;

			Transform trans = mUIObject.transform.Find("Panel/ButtonClose");
			ButtonClose = trans.GetComponent<UIImageButton>();

			trans = mUIObject.transform.Find("Panel/Panel/ButtonDelete");
			ButtonDelete = trans.GetComponent<UIImageButton>();
			trans = mUIObject.transform.Find("Panel/Panel/ButtonGo");
			ButtonGo = trans.GetComponent<UIImageButton>();
			trans = mUIObject.transform.Find("Panel/Panel/ButtonPick");
			ButtonPick = trans.GetComponent<UIImageButton>();

			// All three action buttons start hidden, and UpdateItems shows the matching set once a
			// mail is selected.
			ButtonDelete.gameObject.SetActive(false);
			ButtonGo.gameObject.SetActive(false);
			ButtonPick.gameObject.SetActive(false);

			RightTitle = FindChild("RightTitle").GetComponentInChildren<UILabel>();		
			RightDes = FindChild("RightLabel").GetComponentInChildren<UILabel>();

			// Each prop slot is a PropItemN button with Texture and Label children; the button
			// receives clicks and UpdateItems fills the other two.
			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem0");
			ButtonTex0 = trans.GetComponent<UIButton>();

			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem0/Texture");
			Tex0 = trans.GetComponent<UITexture>();
			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem0/Label");
			ButtonLabel0 = trans.GetComponent<UILabel>();

			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem1");
			ButtonTex1 = trans.GetComponent<UIButton>();
			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem1/Label");
			ButtonLabel1 = trans.GetComponent<UILabel>();
			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem1/Texture");
			Tex1 = trans.GetComponent<UITexture>();

			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem2");
			ButtonTex2 = trans.GetComponent<UIButton>();
			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem2/Texture");
			Tex2 = trans.GetComponent<UITexture>();
			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem2/Label");
			ButtonLabel2 = trans.GetComponent<UILabel>();

			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem3");
			ButtonTex3 = trans.GetComponent<UIButton>();
			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem3/Texture");
			Tex3 = trans.GetComponent<UITexture>();
			trans = mUIObject.transform.Find("Panel/Panel/PanelDesTable/PropItem3/Label");
			ButtonLabel3 = trans.GetComponent<UILabel>();

			// The same Table transform supplies the table layout, the scroll panel and the parent
			// for cloned rows.
			trans = mUIObject.transform.Find("Panel/PanelItemTable/Table");
			TableItem = trans.GetComponent<UITable>();
			ScrollPanel = trans.GetComponent<UIMyScrollPanel>();
			
			ItemRoot = trans;

			trans = mUIObject.transform.Find("Panel/PanelItemTable/Table/Item");
			ItemGameObject = trans.gameObject;

			// UpdateNotice runs before main is assigned, so the first selection it triggers must
			// not depend on main; UpdateItems looks the main map window up by itself.
			UpdateNotice();
			main = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");

		}
		// 反初始化
		protected override void UnInitUI()
		{

		}
		// 初始化控件事件
		protected override void InitEvent()
		{
			ButtonClose.mOnClickBtn += OnClickCloseButton;
			ButtonDelete.mOnClickBtnEx += OnClickDeleteButton;
			ButtonGo.mOnClickBtnEx += OnClickGoButton;
			ButtonPick.mOnClickBtnEx += OnClickPickButton;

			ButtonTex0.mOnClickBtnEx += OnClickPropBtn;
			ButtonTex1.mOnClickBtnEx += OnClickPropBtn;
			ButtonTex2.mOnClickBtnEx += OnClickPropBtn;
			ButtonTex3.mOnClickBtnEx += OnClickPropBtn;

			// Each subscription here has a matching removal in UnInitEvent, so a hidden window
			// keeps no handler on the mail manager.
			MailManager.GetInstance().mOnDeletedCB += OnDeletedMail;
		}
		// 反初始化控件
		protected override void UnInitEvent()
		{
			ButtonClose.mOnClickBtn -= OnClickCloseButton;
			ButtonDelete.mOnClickBtnEx -= OnClickDeleteButton;
			ButtonGo.mOnClickBtnEx -= OnClickGoButton;
			ButtonPick.mOnClickBtnEx -= OnClickPickButton;
			ButtonTex0.mOnClickBtnEx -= OnClickPropBtn;
			ButtonTex1.mOnClickBtnEx -= OnClickPropBtn;
			ButtonTex2.mOnClickBtnEx -= OnClickPropBtn;
			ButtonTex3.mOnClickBtnEx -= OnClickPropBtn;
			MailManager.GetInstance().mOnDeletedCB -= OnDeletedMail;
		}
		// 重置变量
		protected override void ResetVar()
		{

		}

		/// <summary>
		/// Clones the template row for each mail in MailSet with message_type 7 or 2, in MailSet's
		/// enumeration order, then selects the first clone. The template is activated during
		/// cloning so the copies start active, and deactivated afterwards. For example, if mails of
		/// types 2, 5 and 7 are enumerated with mNoticeIndex at 0, they give rows Item0 and Item1,
		/// and the type-2 mail's details are shown.
		/// </summary>
		void UpdateNotice()
		{
			ItemGameObject.SetActive(true);

			ItemElem TopElem = null;
			GameObject go = null;
			ItemElem item = null;
			foreach( zenvodor.protocol.ss2c.NotifyMailInfo mailItem in MailManager.GetInstance().MailSet.Values )
			{		
				if (mailItem.message_type == 7 || mailItem.message_type == 2)
				{
					go = UnityEngine.Object.Instantiate( ItemGameObject ) as GameObject;
					item = new ItemElem();
					go.name = "Item" + mNoticeIndex;
					item.Root = go.transform;
					item.Root.parent = ItemRoot;
					// The clone's own UIPanel is destroyed so the row draws inside the list's
					// panel instead of as a separate panel.
					UnityEngine.Object.Destroy( go.GetComponent<UIPanel>() );
					item.Root.localScale = UnityEngine.Vector3.one;
					// The position is copied from the template; the table reposition after the
					// loop lays the rows out.
					item.Root.localPosition = ItemGameObject.transform.localPosition;

					item.Button = go.GetComponentInChildren<UIImageButton>();
					item.LabelTitle = go.transform.Find("NoticeSystemLabelTitle").GetComponentInChildren<UILabel>();
					item.LabelTitle.text = mailItem.subject;
					item.LabelFlag = go.transform.Find("LabelFlag").GetComponentInChildren<UILabel>();
					// A set EMAILFLAG_TOREAD bit shows the yellow read marker and a clear bit
					// shows the red unread marker; UpdateItems sets the bit when a mail is opened.
					if( ( mailItem.flags & ( uint )zenvodor.app.mail.EMailFlag.EMAILFLAG_TOREAD ) != 0 )
					{
						item.LabelFlag.text = "[ffff00]已读";
					}
					else
					{
						item.LabelFlag.text = "[ff0000]未读";
					}
					item.MailID = mailItem.message_idx;
					// The row button carries its ItemElem so OnClickTitleButton can recover
					// MailID.
					item.Button.Param = item;
					item.Button.mOnClickBtnEx += OnClickTitleButton;
		
					mItems.Add( mailItem.message_idx, item );
					mNoticeIndex++;

					if( TopElem == null )
					{
						TopElem = item;
					}
				}
			}

			ItemGameObject.SetActive(false);

			// Reposition is forced once, after all rows are added, so the table stacks them in a
			// single pass.
			TableItem.repositionNow = true;
			TableItem.Reposition();

			// With no matching mails, nothing is selected and the detail pane keeps its prefab
			// contents.
			if( TopElem != null )
			{
				OnClickTitleButton( TopElem.Button );
			}
		}

		protected void InitItems( int maxCount )
		{

		}

		/// <summary>
		/// Maps a modulus index byte to an icon name for modulus values; any other index returns an
		/// empty string, which is then passed on to GetItemIcon.
		/// </summary>
		string GetUnitModIconName( byte mod_idx )
		{
			string str = string.Empty;
			switch( mod_idx )
			{
			case ( byte )ECHAR_MODULUS_E.eCHAR_MODULUS_ITEM_OVERLORD:
				str = "item_overlord";
				break;
			case ( byte )ECHAR_MODULUS_E.eCHAR_MODULUS_ITEM_WARRIOR:
				str = "item_warrior";
				break;
			case ( byte )ECHAR_MODULUS_E.eCHAR_MODULUS_MONEY:
				str = "jinbi";
				break;
			case ( byte )ECHAR_MODULUS_E.eCHAR_MODULUS_BINDING_MONEY:
				str = "bangdingjinbi";
				break;
			case ( byte )ECHAR_MODULUS_E.eCHAR_MODULUS_SYSTEM_MONEY:
				str = "yinbi";
				break;
			}
			return str;
		}

		/// <summary>
		/// Stores mails of type 7 or 2 by index; the indexer assignment replaces an earlier entry
		/// with the same index instead of throwing.
		/// </summary>
		void OnAddedMail( zenvodor.protocol.ss2c.NotifyMailInfo mail )
		{
			if( mail.message_type == 7 || mail.message_type == 2 )
			{
				mNoticeRewardItems[mail.message_idx] = mail;
			}
		}


		/// <summary>
		/// Handles the mail manager's deletion callback: drops the id from mNoticeRewardItems,
		/// hides the window if that dictionary is empty, and destroys the matching row. The row is
		/// detached from its parent before Destroy, because Destroy only takes effect at the end of
		/// the frame and the table would otherwise still lay it out during Reposition.
		/// </summary>
		void OnDeletedMail( UInt64 mailID )
		{
			mNoticeRewardItems.Remove( mailID );
			if( mNoticeRewardItems.Count <= 0 )
			{
				Hide();
			}
			if( mItems.ContainsKey( mailID ) == true )
			{
				mItems[mailID].Root.parent = null;
				UnityEngine.Object.Destroy( mItems[mailID].Root.gameObject );
				TableItem.repositionNow = true;
				TableItem.Reposition();
			}
		}

		/// <summary>
		/// Fills the detail pane for the mail whose ItemElem is in caller.Param, reading the mail
		/// from MailSet each time. When EMAILFLAG_NONATTACH is set, the slots are cleared and then
		/// filled in order: mail items go at slot i, and modulus values continue from that i while
		/// j indexes mail_mod_value from 0. For example, two items and one value put the items in
		/// slots 0 and 1 and the value in slot 2, leaving slot 3 empty.
		/// </summary>
		protected void UpdateItems( UIImageButton caller )
		{
			UInt64 MailID = ( UInt64 )( ( ItemElem )caller.Param ).MailID;

			RightDes.text = MailManager.GetInstance().MailSet[MailID].body;
			RightTitle.text = MailManager.GetInstance().MailSet[MailID].subject;

			if( ( MailManager.GetInstance().MailSet[MailID].flags & ( UInt32 )zenvodor.app.mail.EMailFlag.EMAILFLAG_NONATTACH ) != 0 )
			{

				// Slots are cleared first so a mail with fewer entries does not keep the previous
				// mail's icons or counts.
				Tex0.mainTexture = null;
				Tex1.mainTexture = null;
				Tex2.mainTexture = null;
				Tex3.mainTexture = null;
				ButtonLabel0.text = String.Empty;
				ButtonLabel1.text = String.Empty;
				ButtonLabel2.text = String.Empty;
				ButtonLabel3.text = String.Empty;

				zenvodor.app.mail.MailItem mailItem;
				zenvodor.app.mail.MailModValue mod;
				zenvodor.app.item.ItemTypeInfo item;
				String name_str = "";

				int i = 0;
				for( ; i < MailManager.GetInstance().MailSet[MailID].mail_item.Count; ++i )
				{
					mailItem = MailManager.GetInstance().MailSet[MailID].mail_item[i];
					// A null entry returns from the method, so the button switching, read flag and
					// server request below are skipped for this selection.
					if( mailItem == null )
					{
						return ;
					}
					item = ItemManager.GetInstance().GetItemInfoByID( mailItem.item_idx );
					// An item id that ItemManager does not know leaves its slot empty but still
					// advances i, so later entries keep their positions.
					if( item != null )
					{
						if( i == 0 )
						{
							ItemManager.GetInstance().GetItemIcon( Tex0, item.icon );
							if( mailItem.item_amount > 1 )
							{
								name_str = string.Format( "{0}", mailItem.item_amount );
								ButtonLabel0.text = name_str;
							}
							ButtonTex0.Param = item;
						}
						else if( i == 1 )
						{
							ItemManager.GetInstance().GetItemIcon( Tex1, item.icon );
							if( mailItem.item_amount > 1 )
							{
								name_str = string.Format( "{0}", mailItem.item_amount );
								ButtonLabel1.text = name_str;
							}
							ButtonTex1.Param = item;
						}
						else if( i == 2 )
						{
							ItemManager.GetInstance().GetItemIcon( Tex2, item.icon );
							if( mailItem.item_amount > 1 )
							{
								name_str = string.Format( "{0}", mailItem.item_amount );
								ButtonLabel2.text = name_str;
							}
							ButtonTex2.Param = item;
						}
						else if( i == 3 )
						{
							ItemManager.GetInstance().GetItemIcon( Tex3, item.icon );
							if( mailItem.item_amount > 1 )
							{
								name_str = string.Format( "{0}", mailItem.item_amount );
								ButtonLabel3.text = name_str;
							}
							ButtonTex3.Param = item;
						}

					}
				}
				int j = 0;
				for( ; i < MailManager.GetInstance().MailSet[MailID].mail_mod_value.Count + MailManager.GetInstance().MailSet[MailID].mail_item.Count; ++i )
				{
					// Modulus values are placed only while i is below 3.
					if( i >= 3 )
					{
						break;
					}
					mod = MailManager.GetInstance().MailSet[MailID].mail_mod_value[j];
					if( mod == null )
					{
						return ;
					}
					String iconname = GetUnitModIconName( mod.mod_idx );
					if( i == 0 )
					{
						ItemManager.GetInstance().GetItemIcon( Tex0, iconname );
						if( mod.mod_value > 1 )
						{
							name_str = string.Format( "{0}", mod.mod_value );
							ButtonLabel0.text = name_str;
						}
						// A null Param makes OnClickPropBtn ignore clicks on modulus-value slots.
						ButtonTex0.Param = null;
					}
					else if( i == 1 )
					{
						ItemManager.GetInstance().GetItemIcon( Tex1, iconname );
						if( mod.mod_value > 1 )
						{
							name_str = string.Format( "{0}", mod.mod_value );
							ButtonLabel1.text = name_str;
						}
						ButtonTex1.Param = null;
					}
					else if( i == 2 )
					{
						ItemManager.GetInstance().GetItemIcon( Tex2, iconname );
						if( mod.mod_value > 1 )
						{
							name_str = string.Format( "{0}", mod.mod_value );
							ButtonLabel2.text = name_str;
						}
						ButtonTex2.Param = null;
					}
					else if( i == 3 )
					{
						ItemManager.GetInstance().GetItemIcon( Tex3, iconname );
						if( mod.mod_value > 1 )
						{
							name_str = string.Format( "{0}", mod.mod_value );
							ButtonLabel3.text = name_str;
						}
						ButtonTex3.Param = null;
					}
					j++;
				}
				ButtonDelete.gameObject.SetActive( false );
				ButtonGo.gameObject.SetActive( false );
				ButtonPick.gameObject.SetActive( true );
				ButtonTex0.gameObject.SetActive( true );
				ButtonTex1.gameObject.SetActive( true );
				ButtonTex2.gameObject.SetActive( true );
				ButtonTex3.gameObject.SetActive( true );
				// Pick needs the mail index; delete and go receive it in the other branch.
				ButtonPick.Param = MailID;
			}
			else
			{
				ButtonDelete.gameObject.SetActive( true );
				ButtonGo.gameObject.SetActive( true );
				ButtonPick.gameObject.SetActive( false );
				ButtonTex0.gameObject.SetActive( false );
				ButtonTex1.gameObject.SetActive( false );
				ButtonTex2.gameObject.SetActive( false );
				ButtonTex3.gameObject.SetActive( false );
				ButtonDelete.Param = MailID;
				ButtonGo.Param = MailID;
			}
			// An already-read mail stops here, so reselecting it sends no further read request
			// while the bit stays set.
			if( ( MailManager.GetInstance().MailSet[MailID].flags & ( UInt32 )zenvodor.app.mail.EMailFlag.EMAILFLAG_TOREAD ) != 0 )
			{
				return;
			}
			MailManager.GetInstance().MailSet[MailID].flags |= ( UInt32 )zenvodor.app.mail.EMailFlag.EMAILFLAG_TOREAD;
			( ( ItemElem )caller.Param ).LabelFlag.text = "[ffff00]已读";
			// Once every mail is read, the main map window's notice animation panel is switched
			// off.
			if( MailManager.GetInstance().AllMailReaded() == true )
			{
				UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
				if( wnd != null )
				{
					wnd.SetNoticeSystemAnimationPanel( false );
				}
			}
			// The read request is sent after the local flag and label change, so the row shows as
			// read without waiting for the server.
			var req = new zenvodor.protocol.c2ss.ReqReadMail();
			req.mail_message_idx = MailID;
			Net.NetClient.GetInstance().SendData( req.ToBin() );
		}

		protected void OnClickCloseButton()
		{
			Hide();
		}

		/// <summary>
		/// Only sends the delete request; the row is removed when MailManager raises mOnDeletedCB.
		/// </summary>
		protected void OnClickDeleteButton( UIImageButton caller )
		{
			UInt64 mailIndex = ( UInt64 )caller.Param;
			var req = new zenvodor.protocol.c2ss.ReqDeleteMail();
			req.mail_message_idx = mailIndex;
			Net.NetClient.GetInstance().SendData( req.ToBin() );
		}

		/// <summary>
		/// Sends a delete request for the mail, opens the screen that matches its
		/// mail_content_type, then hides this window. A content type that matches no case only
		/// hides the window.
		/// </summary>
		protected void OnClickGoButton( UIImageButton caller )
		{
			UInt64 mailIndex = ( UInt64 )caller.Param;

			var req = new zenvodor.protocol.c2ss.ReqDeleteMail();
			req.mail_message_idx = mailIndex;
			Net.NetClient.GetInstance().SendData( req.ToBin() );
		
			byte type = MailManager.GetInstance().MailSet[mailIndex].mail_content_type;
			switch( type )
			{
			case ( byte )EMailContentType.EMAIL_CONTENT_TYPE_FRIEND:
				main.OnClickPlayerButton();
				break;
			case ( byte )EMailContentType.EMAIL_CONTENT_TYPE_TEAM_INSTANCE_RESULT:
				{
					UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
					// The team window is created, registered as the main map's current child when
					// that window exists, and shown with mbFirstPage cleared.
					UITeamInfoWindow team = (UITeamInfoWindow)UIManager.GetInstance().CreateWindow("UITeamInfoWindow");
					if( wnd != null )
					{
						wnd.SetCurChildWnd( team );
					}
					if( team != null )
					{
						team.mbFirstPage = false;
						team.Show();
					}
					break;
				}
			case ( byte )EMailContentType.EMAIL_CONTENT_TYPE_GUILD:
				main.OnClickTeamBtn();
				break;
			case ( byte )EMailContentType.EMAIL_CONTENT_TYPE_TEAM_CHALLENGE_RESULT:
				//TeamChallenge
				Game.GetInstance().EnterFakeScene(2222, "UITeamChallengeWindow");
				break;
			case ( byte )EMailContentType.EMAIL_CONTENT_TYPE_TEAM_INSTANCE_LIST:
				//TeamInstance
				Game.GetInstance().EnterFakeScene(3333, "UITeamInstanceWindow");
				break;
			case ( byte )EMailContentType.EMAIL_CONTENT_TYPE_GUILD_LIST:
				{
					UIMainmapWindow wnd = (UIMainmapWindow)UIManager.GetInstance().GetWindow("UIMainmapWindow");
					UIGuildManagerWindow guild = (UIGuildManagerWindow)UIManager.GetInstance().CreateWindow("UIGuildManagerWindow");
					if( wnd != null )
					{
						wnd.SetCurChildWnd( guild );
					}
					if( guild != null )
					{
						guild.Show();
					}

				}
				break;
			case ( byte )EMailContentType.EMAIL_CONTENT_TYPE_GUILD_APPLY_LIST:
				main.OnClickGuildBtn();
				break;
			}
			Hide();
		}

		/// <summary>
		/// Sends ReqTakeMail for the mail index that UpdateItems stored in Param.
		/// </summary>
		protected void OnClickPickButton( UIImageButton caller )
		{ 
			UInt64 mailIndex = ( UInt64 )caller.Param; 
			var req = new zenvodor.protocol.c2ss.ReqTakeMail();
			req.mail_message_idx = mailIndex;
			Net.NetClient.GetInstance().SendData( req.ToBin() );
		}

		protected void OnClickTitleButton( UIImageButton caller )
		{
			
			UpdateItems( caller );
		}

		protected void OnClickItemButton( UIImageButton caller )
		{
		}

		/// <summary>
		/// Opens the shared item popup for the ItemTypeInfo in the slot's Param, anchored at the
		/// slot's position and its BoxCollider size. It falls back to a 10 by 10 size when the slot
		/// has no collider.
		/// </summary>
		void OnClickPropBtn( UIButton btn )
		{
			zenvodor.app.item.ItemTypeInfo item = ( zenvodor.app.item.ItemTypeInfo )btn.Param;
			if( item == null )
			{
				return;
			}
			if( PropPopUpDlg == null )
			{
				PropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
			}
			if( PropPopUpDlg != null )
			{
				PropPopUpDlg.Param.group = ( int )ePopupType.POPUP_TYPE_ITEM;
				PropPopUpDlg.Param.id = item.type_idx;
				PropPopUpDlg.Param.index = 0xffff;
				PropPopUpDlg.CallerPos = btn.transform.position;
				BoxCollider collider = btn.GetComponent<BoxCollider>();
				if( collider != null )
				{
					PropPopUpDlg.CallerSize = collider.size;
				}
				else
				{
					PropPopUpDlg.CallerSize = new UnityEngine.Vector3( 10f, 10f, 0f );
				}
				PropPopUpDlg.ShowCommon();
			}
		}

	}
}

/*
 * Builds a vertical list of message bubbles from a hidden template child named Item. CreateMessage
 * clones or reuses a child for each message, binds its widgets into a MessageItem, places it below
 * the previous item, links it as that item's NextItem and keeps at most 20 items. When an item's
 * NGUIHTML content changes, BeforeChanged places the title and VIP widgets. AfterChanged then
 * sizes the bubble, mirrors it for right alignment, moves the next item below it and calls
 * CheckScroll on the owning panel. CheckScroll may start updateAutoScroll, which waits for the end
 * of the frame and then snaps the draggable panel to its top or bottom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMessagePanel : MonoBehaviour
{   
	/// <summary>
	/// Holds one message's widgets. Init fills them in, so it has to run before any member that
	/// uses them. NextItem is the item created right after this one.
	/// </summary>
	public class MessageItem : System.IDisposable
	{
		public enum Align
		{
			Left,
			Right,
		}

		public MessageItem	NextItem;
		private int			maxMessageWidth;
		private Align		alignType;

		public NGUIHTML		Html;
		public UILabel		Label;
		public UISprite		Sprite;
		public UITexture	Texture;
        public UILabel      LabelVIP;
        public UISprite     SpriteVIP;
        public UISprite     SpriteBox;

        private bool isShowVIP               = false;

		public Transform root;

		private float title_width;
        private float vip_width;
		
		public int MaxMessageWidth
		{
			get { return maxMessageWidth; }
			set { maxMessageWidth = value; }
		}

		public bool IsHTMLModel { get; private set; }
		
		public Align AlignType
		{
			get { return alignType; }
			set 
			{
				alignType = value;
				
				// Right also switches the bubble sprite's image; Left leaves the image unchanged.
				if(alignType == Align.Right)
				{
					Sprite.spriteName = "yuyinfasong2";					
				}	
			}
		}
		
        /// <summary>
        /// Shows the VIP badge; isShowVIP then makes BeforeChanged leave room for the badge before
        /// the title.
        /// </summary>
        public void ShowVIP(int level)
        {
            LabelVIP.text = level.ToString();            
            SpriteVIP.gameObject.SetActive(true);
            LabelVIP.gameObject.SetActive(true);
            isShowVIP = true;
        }

		/// <summary>
		/// Runs as the html's beforeChanged hook. With the badge shown, the title label starts
		/// right after the VIP label, offset by the VIP text's width; otherwise it takes the VIP
		/// sprite's place. Each width is measured with one extra "0" for margin. VIP text "3" is
		/// measured as "30"; if that prints 20 wide at x scale 1 and the VIP sprite is 30 wide,
		/// vip_width is 50.
		/// </summary>
		private void BeforeChanged(NGUIHTML html)
		{
            Vector3 pos = Vector3.zero;
		    Vector3 scale = Vector3.zero;
	        
            Transform vip = null;
            if (isShowVIP)
            {
                vip = LabelVIP.transform;
                pos = vip.localPosition;
                scale = vip.localScale;           
                vip_width = LabelVIP.font.CalculatePrintedSize(LabelVIP.text + "0", true, UIFont.SymbolStyle.Colored).x * scale.x;
                pos.x += vip_width; 
                var tran = Label.transform;
                tran.localPosition = pos;
                vip_width += SpriteVIP.transform.localScale.x;
            }
            else
            {
                vip = SpriteVIP.transform;
                pos = vip.localPosition;
                var tran = Label.transform;
                tran.localPosition = pos;
            }
            scale = Label.transform.localScale;
            title_width = Label.font.CalculatePrintedSize(Label.text + "0", true, UIFont.SymbolStyle.Colored).x * scale.x;
		}

		/// <summary>
		/// Switches the item to plain HTML display. Every decoration widget is hidden and the html
		/// sits at the item origin, wrapping at the message width. AfterChanged then leaves the
		/// label, sprite and texture hidden.
		/// </summary>
		public void HTMLModel()
		{
			IsHTMLModel = true;
            
            SetActiveLabelSpriteTexture(false);
            
			Html.transform.localPosition = Vector3.zero;
			Html.maxLineWidth = maxMessageWidth;

            isShowVIP = false;
            SpriteBox.gameObject.SetActive(false);
            SpriteVIP.gameObject.SetActive(false);            
            LabelVIP.gameObject.SetActive(false);
		}
        public void SetActiveLabelSpriteTexture(bool flag)
        {
            Label.gameObject.SetActive(flag);
            Sprite.gameObject.SetActive(flag);
            Texture.gameObject.SetActive(flag);
        }

		private void AfterChanged(NGUIHTML html)
		{
			Vector3 scale = Vector3.one;
			// Bubble width is the wider of the compiled html and the title plus badge, plus
			// padding. For example, html 200 wide with title and badge 150 gives 200 + 36 = 236.
			scale.x = html.Compiler.MaxWidth;
						
			scale.x = scale.x < title_width + vip_width ? title_width + vip_width : scale.x;
			scale.x += UIMessagePanel.padding;
			
			float height = html.Compiler.CompiledHeight;
			
			// Height covers the html below its offset plus half the padding, and is never under
			// 88. For example, compiled height 100 with the html at y -20 gives 100 + 20 + 18 =
			// 138.
			scale.y = (height - html.transform.localPosition.y + UIMessagePanel.padding / 2);
            scale.y = scale.y < 88 ? 88 : scale.y;
			
			Sprite.transform.localScale = scale;
			
			// Right alignment mirrors x positions across the message width, so a widget at x with
			// width w moves to maxMessageWidth - x - w. The bubble instead turns 180 degrees about
			// Y and extends leftwards from maxMessageWidth - x.
			if(alignType == Align.Right)
			{
				var tran = Texture.transform;
				
				Vector3 pos = tran.localPosition;
				Vector3 spriteScale = tran.transform.localScale;
				
				pos.x = maxMessageWidth - pos.x - spriteScale.x;
				tran.localPosition = pos;

                tran = SpriteBox.transform;
                pos = tran.localPosition;
                spriteScale = tran.transform.localScale;
                pos.x = maxMessageWidth - pos.x - spriteScale.x;
                tran.localPosition = pos;

				tran = Sprite.transform;
				
				pos = tran.localPosition;
				spriteScale = tran.localScale;

				pos.x = maxMessageWidth - pos.x;

				tran.localPosition = pos;
                tran.localRotation = Quaternion.AngleAxis(180, Vector3.up);

				// Content starts half a padding inside the mirrored bubble. With width 400, bubble
				// x 60 and bubble width 236, the bubble sits at 340 and the html at 340 - 236 + 18
				// = 122.
				float left = pos.x - spriteScale.x + UIMessagePanel.padding / 2;
				
				tran = Label.transform;
				pos = tran.localPosition;

				pos.x = Sprite.transform.localPosition.x - title_width - UIMessagePanel.padding / 2;
				tran.localPosition = pos;

                if (isShowVIP)
                {
                    tran = SpriteVIP.transform;
                    pos = tran.localPosition;
                    spriteScale = tran.transform.localScale;

                    pos.x = Label.transform.localPosition.x - vip_width;
                    tran.localPosition = pos;
                    tran = LabelVIP.transform;
                    pos.x += spriteScale.x;
                    tran.localPosition = pos;
                }
				

				tran = Html.transform;
				pos = tran.localPosition;
				pos.x = left;
				tran.localPosition = pos;
			}
			// The next item's root goes just below this item, by the same rule CreateMessage used
			// to place it, so it follows this item's final size.
			if(NextItem != null)
			{
				Vector3 pos = root.localPosition;
				Vector3 ltPos = Sprite.transform.localPosition;
				if(IsHTMLModel)
					pos.y += - html.Compiler.CompiledHeight - UIMessagePanel.padding/2;
				else
				{
					Vector3 s = Sprite.transform.localScale;
					pos.y += ltPos.y - s.y - UIMessagePanel.padding/2;
				}

				NextItem.root.localPosition = pos;
			}

			UIMessagePanel panel = NGUITools.FindInParents<UIMessagePanel>(root.gameObject);
			if(panel != null)
			{
				panel.CheckScroll();
			}

			if(IsHTMLModel)
			{
				return;
			}
				
			SetActiveLabelSpriteTexture(true);
		}

		/// <summary>
		/// Binds widgets by reflection: each public field named like a child of rootTransform gets
		/// that child's component of the field's type. So the template's children must carry these
		/// names, and a child named Html is required for the hooks below. A null root returns
		/// without binding anything.
		/// </summary>
		public void Init(Transform rootTransform)
		{
			if(rootTransform == null)
				return;
			
			root = rootTransform;

			var fieldInfos = GetType().GetFields();

			foreach(var fieldInfo in fieldInfos)
			{
				Transform tran = root.transform.FindChild(fieldInfo.Name);
				
				if(tran == null)
					continue;
				
				fieldInfo.SetValue(this, tran.GetComponent(fieldInfo.FieldType));
			}
			
			Html.afterChanged = AfterChanged;
			Html.beforeChanged = BeforeChanged;

            LabelVIP.gameObject.SetActive(false);
            SpriteVIP.gameObject.SetActive(false);

            isShowVIP = false;
			IsHTMLModel = false;
		}

		public void SetContent(string content)
		{
			Html.html = content;
		}
		
		#region IDisposable implementation
		public void Dispose()
		{
			Html.beforeChanged = null;
			Html.afterChanged = null;
			root = null;
			Html = null;
			Texture = null;
			Sprite = null;
			Label = null;
			NextItem = null;
		}
		#endregion
	}

	public const int padding				= 36;
	
	public bool 						isSelfMessage;		
	public int 							MaxMessageWidth;
	public bool 						showDebugGUI;
	public bool 						isHTMLModel;
	public UIButton.OnClickBtnEx		onSenderClicked;
	public UIHtmlEventListener.OnLinkClick	onLinkCliced;
	
	/// <summary>
	/// Oldest first. CreateMessage keeps this list at 20 or fewer and keeps each item's GameObject
	/// named Item plus its index.
	/// </summary>
	private List<MessageItem>			messages				= new List<MessageItem>();
	private Transform					itemRootTemplete;			
	private Vector3						startPosition			= Vector3.zero;
	public NGUIHTML.AutoScrollType		autoScroll				= NGUIHTML.AutoScrollType.AUTO_BOTTOM;
    
	private string inputString = string.Empty;

    public bool isVIP                    = false;
    public  int  viplevel                = 1;

    public void OnButtonClicked(UIButton button)
    {
        if (onSenderClicked != null)
        {
            onSenderClicked (button);
        }
    }

    public void OnHtmlClicked(GameObject senderGo,string link)
    {
        if (onLinkCliced != null)
        {
            onLinkCliced(senderGo,link);
        }
    }

	public void CheckScroll()
	{
		var p = transform.GetComponent<UIDraggablePanel>();
		if(p != null)
		{
			p.UpdateScrollbars(true);
			
			if(p.shouldMoveVertically)
			{
				StopCoroutine("updateAutoScroll");
				StartCoroutine(updateAutoScroll());
			}
		}
	}

	/// <summary>
	/// Waits for the end of the frame so this frame's layout changes are in place. It then resets
	/// the panel to the top (0, 0) or the bottom (0, 1); other scroll types keep the existing
	/// relativePositionOnReset.
	/// </summary>
	public IEnumerator updateAutoScroll()
	{
		yield return new WaitForEndOfFrame();
		
		UIDraggablePanel p;
		p = transform.GetComponent<UIDraggablePanel>();
		if(p != null)
		{
			switch(autoScroll)
			{
			case NGUIHTML.AutoScrollType.AUTO_TOP:
				p.relativePositionOnReset = Vector2.zero;
				break;
			case NGUIHTML.AutoScrollType.AUTO_BOTTOM:
				p.relativePositionOnReset = new Vector2(0, 1);
				break;
			default:
				break;
			}
			p.ResetPosition();
		}
	}

	void Awake()
	{
		HTMLEngine.HtEngine.RegisterLogger(new HTMLEngine.Unity3D.Unity3DLogger());
		HTMLEngine.HtEngine.RegisterDevice(new HTMLEngine.NGUI.NGUIDevice());
		HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtColor.Parse("#FF4444");
		HTMLEngine.HtEngine.LinkPressedFactor = 0.5f;
		HTMLEngine.HtEngine.LinkFunctionName = "onLinkClicked"; 
		itemRootTemplete = transform.FindChild("Item");
		itemRootTemplete.gameObject.SetActive(false);
		
		startPosition = itemRootTemplete.localPosition;
		
		Input.imeCompositionMode = IMECompositionMode.On;		
	}

	void OnGUI()
	{
		if(showDebugGUI)
		{
			// Debug input near the bottom of the screen: a 200-wide field centred horizontally
			// with a 90-wide button to its right. On a 1000-wide screen they sit at x 400 and x
			// 600.
			inputString = GUI.TextField(new Rect((Screen.width - 200) / 2, Screen.height - 150, 200, 18), inputString);
			
			if(GUI.Button(new Rect((Screen.width - 200) / 2 + 200, Screen.height - 150, 90, 18), "Enter"))
			{
				AddMessage(inputString);
				inputString = string.Empty;
			}
		}
		
	}

	void AddMessage(string msg)
	{
		MessageItem item = CreateMessage();
		item.SetContent(msg);
        
        if (isVIP)
        {
            item.ShowVIP(viplevel);
        }   
        
        item.AlignType = MessageItem.Align.Left;
            
		
		if(isHTMLModel)
		{
			item.HTMLModel ();
        }

		if(isSelfMessage)
			item.AlignType = MessageItem.Align.Right;

	}

	/// <summary>
	/// An existing child named for the next index is reused, otherwise the template is cloned. The
	/// new item is placed below the last one and becomes its NextItem, so later layout passes on
	/// the last item can move it.
	/// </summary>
	public MessageItem CreateMessage()
	{
		int index = messages.Count;

		string itemName = string.Format("Item {0:D}", index);
		Transform tran = transform.FindChild(itemName);
		
		if(tran == null)
		{
			tran = (Instantiate(itemRootTemplete.gameObject) as GameObject).transform;
		}
		
		if(!tran.gameObject.activeSelf)
		{
			tran.gameObject.SetActive(true);
		}
		
		tran.parent = transform;
		
		tran.name = itemName;
		
		tran.localPosition = new Vector3(startPosition.x, startPosition.y - index * 5, 0);
		
		MessageItem item = new MessageItem();
		item.MaxMessageWidth = MaxMessageWidth;

		if(index > 0)
		{
			MessageItem lastItem = messages[index - 1];
			lastItem.NextItem = item;
			
			Vector3 pos = lastItem.root.localPosition;
			Vector3 ltPos = lastItem.Sprite.transform.localPosition;
			
			// In HTML model the last item's bottom is its compiled html height below its root;
			// otherwise it is the bubble's bottom edge. Half a padding separates the two items.
			if(lastItem.IsHTMLModel)
			{
				pos.y += - lastItem.Html.Compiler.CompiledHeight - UIMessagePanel.padding / 2;
			}
			else
			{
				Vector3 s = lastItem.Sprite.transform.localScale;
				pos.y += ltPos.y - s.y - UIMessagePanel.padding / 2;
			}

			tran.localPosition = pos;
		}
		else
		{
			tran.localPosition = new Vector3(startPosition.x, startPosition.y, 0);
		}
		
		
		tran.localScale = Vector3.one;
		
		item.Init(tran);
		
		var listener = item.Html.gameObject.GetComponent<UIHtmlEventListener>();
		if(listener == null)
			listener = UIHtmlEventListener.Get(item.Html.gameObject);
		
		listener.onLickClick = OnHtmlClicked;
		// The Texture child must carry a UIButton for this click hook.
		item.Texture.GetComponent<UIButton>().mOnClickBtnEx = OnButtonClicked;
		
		messages.Add(item);

		// Past 20 items the oldest is destroyed. The rest shift so the new first item lands on
		// startPosition, and each is renamed to its new index so lookups by name still match. If
		// the new first item sits 150 below startPosition, bottom is -150 and every item moves up
		// 150.
		if(messages.Count > 20)
        {
			MessageItem firstItem = messages[0];
			messages.Remove(firstItem);
			Destroy(firstItem.root.gameObject);		
			firstItem = null;

			float bottom = messages[0].root.localPosition.y - startPosition.y;
			for(int i = 0; i < messages.Count; i++)
			{
				firstItem = messages[i];
				firstItem.root.gameObject.name = string.Format("Item {0:D}", i);
				Vector3 pos = firstItem.root.localPosition;
				pos.y -= bottom;
				firstItem.root.localPosition = pos;
			}
		}

		return item;
	}

	public void RemoveAll()
	{
		if(messages == null)
			return;
		
		foreach(var item in messages)
		{
			DestroyImmediate(item.root.gameObject);
		}
		
		messages.Clear();
	}
}

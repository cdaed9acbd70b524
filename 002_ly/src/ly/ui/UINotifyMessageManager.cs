/*
 * Turns numbered text templates and server notify packets into on-screen notices. Templates
 * registered by ID are filled by replacing each "~s" marker in turn, either from a tagged byte
 * buffer or from a string array. ShowMessage queues filled text, and a timer callback moves one
 * entry per tick into a stack of popups trimmed to MAX_AMOUNT. Scroll text waits in a list for a
 * single lazily built scroll widget, whose finish callback pulls the next entry. Server packets
 * pick their targets, including chat and push notifications, from a flags bitmask.
 */
namespace ly.ui
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using ly;
    using zenvodor.app.chat;
    using static zenvodor.protocol.ss2c;
    using UnityEngine;

    public class UINotifyMessageManager
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call; the constructor is private, so
        /// GetInstance is the only way to get one.
        /// </summary>
        private static UINotifyMessageManager instance = null;
        /// <summary>
        /// Most popups kept on screen at once; AdjustMessagePosition finishes and drops the oldest
        /// ones beyond this count.
        /// </summary>
        public ushort MAX_AMOUNT = 1;
        /// <summary>
        /// Vertical step between stacked popups, before YPadding is added; each AddMessage
        /// overwrites it with the new popup's local y.
        /// </summary>
        private float mMessageHeight = 0f;
        /// <summary>
        /// Popups currently shown, oldest first; an entry is null when AddMessage could not build a
        /// popup.
        /// </summary>
        private List<UINotifyMessage> mMessageList = new List<UINotifyMessage>();
        /// <summary>
        /// Scroll texts waiting for the widget to finish its current text; index 0 is shown next.
        /// </summary>
        private List<string> mScrollMessages = new List<string>();
        private Dictionary<uint, string> mItems = new Dictionary<uint, string>();
        /// <summary>
        /// Texts from ShowMessage waiting for OnTimeUpdate, which shows one of them per call.
        /// </summary>
        private Queue<string> mTmpMessages = new Queue<string>();
        /// <summary>
        /// Non-null only while queued texts are being drained; ShowMessage creates it and
        /// OnTimeUpdate destroys it once the queue is empty.
        /// </summary>
        private Timer mRollUpTimer = null;
        private UINotifyScrollMessage ScrollMessage = null;
        public float YPadding = 10f;
        /// <summary>
        /// Position of the newest popup; older popups are placed above it.
        /// </summary>
        public Vector3 OriginalPos = new Vector3(0f, 50f, -300f);

        private UINotifyMessageManager()
        {
        }

        /// <summary>
        /// Timer callback that shows one queued text per call, so a burst of ShowMessage calls
        /// appears one popup at a time. When the queue is empty the timer is destroyed and cleared,
        /// so the next ShowMessage starts a new one.
        /// </summary>
        public void OnTimeUpdate(float remain)
        {
            if (this.mTmpMessages.Count > 0)
            {
                string text = this.mTmpMessages.Dequeue();
                UINotifyMessage item = this.AddMessage(text);
                this.mMessageList.Add(item);
                this.AdjustMessagePosition();
            }
            else if ((this.mTmpMessages.Count == 0) && (this.mRollUpTimer != null))
            {
                this.mRollUpTimer.Destroy();
                this.mRollUpTimer = null;
            }
        }

        /// <summary>
        /// Registers a template. The first text for an ID wins, and a duplicate ID is only logged.
        /// </summary>
        public void AddString(uint id, string text)
        {
            if (!this.mItems.ContainsKey(id))
            {
                this.mItems.Add(id, text);
            }
            else
            {
                Debug.LogError(string.Format("id {0} exist", id));
            }
        }

        /// <summary>
        /// Returns "" for an unknown ID; each formatting caller checks for "" and stops early.
        /// </summary>
        public string GetTextByID(uint id)
        {
            if (!this.mItems.ContainsKey(id))
            {
                Debug.LogError(string.Format("UINotifyMessageManager ID[{0}] don't exist", id));
                return "";
            }
            return this.mItems[id];
        }

        /// <summary>
        /// Fills "~s" markers left to right from a tagged buffer. Tag 1 is followed by a 4-byte
        /// int, and tag 2 by a 2-byte length and then that many UTF-8 bytes. On a missing marker,
        /// an unknown tag or a short buffer, it logs and returns the text filled so far.
        /// </summary>
        public string GetFormatString(uint id, byte[] param)
        {
            string textByID = this.GetTextByID(id);
            if (textByID == "")
            {
                return textByID;
            }
            if (param == null)
            {
                return textByID;
            }
            int length = param.Length;
            int srcOffset = 0;
            while (srcOffset < length)
            {
                // The search starts from the beginning each time because earlier markers have
                // already been replaced.
                int index = textByID.IndexOf("~s");
                if (index < 0)
                {
                    Debug.LogError(string.Format("Can not find the [{0}] param in {1}", srcOffset, textByID));
                    return textByID;
                }
                if (param[srcOffset] == 1)
                {
                    srcOffset++;
                    if ((srcOffset + 4) > length)
                    {
                        Debug.LogError(string.Format("UINotifyMessageManager Error Int param at [{0}] is out of range[{1}]", srcOffset, length));
                        return textByID;
                    }
                    // Example: bytes 1,5,0,0,0 on a little-endian machine give 5, so "Got ~s gold"
                    // becomes "Got 5 gold" and srcOffset ends at 5.
                    int intValue = BitConverter.ToInt32(param, srcOffset);
                    srcOffset += 4;
                    textByID = textByID.Remove(index, 2);
                    textByID = textByID.Insert(index, intValue.ToString());
                    continue;
                }
                if (param[srcOffset] != 2)
                {
                    Debug.LogError(string.Format("UINotifyMessageManager Unknown param type[{0}] at [{1}]", param[srcOffset], srcOffset));
                    return textByID;
                }
                srcOffset++;
                if ((srcOffset + 2) > length)
                {
                    Debug.LogError(string.Format("UINotifyMessageManager Error String Length at [{0}] is out of range[{1}]", srcOffset, length));
                    return textByID;
                }
                ushort strLength = BitConverter.ToUInt16(param, srcOffset);
                srcOffset += 2;
                // Rejects an empty string and any length that reaches past the buffer. Example:
                // with length 7, srcOffset 3 and strLength 4, 3+4-1=6 is inside the buffer, so
                // bytes 3 to 6 are read.
                if ((strLength <= 0) || (((srcOffset + strLength) - 1) >= length))
                {
                    Debug.LogError(string.Format("UINotifyMessageManager Error String Length val[{0}] is out of range[{1}]", strLength, length));
                    return textByID;
                }
                string strValue = Encoding.UTF8.GetString(param, srcOffset, strLength);
                textByID = textByID.Remove(index, 2);
                textByID = textByID.Insert(index, strValue);
                srcOffset += strLength;
            }
            return textByID;
        }

        /// <summary>
        /// Fills markers in order from plain strings. A null entry ends the filling and leaves any
        /// later markers unchanged.
        /// </summary>
        public string GetGuildEventFormatString(uint id, string[] param)
        {
            string textByID = this.GetTextByID(id);
            if (textByID == "")
            {
                return textByID;
            }
            if (param == null)
            {
                return textByID;
            }
            int length = param.Length;
            for (int i = 0; i < length; i++)
            {
                if (param[i] == null)
                {
                    break;
                }
                int index = textByID.IndexOf("~s");
                if (index < 0)
                {
                    Debug.LogError(string.Format("Can not find the [{0}] param in {1}", i, textByID));
                    return textByID;
                }
                textByID = textByID.Remove(index, 2);
                textByID = textByID.Insert(index, param[i]);
            }
            return textByID;
        }

        /// <summary>
        /// Drops the oldest popups beyond MAX_AMOUNT, finishing each one, then stacks the rest
        /// upward from OriginalPos with the newest lowest.
        /// </summary>
        protected void AdjustMessagePosition()
        {
            Vector3 originalPos = this.OriginalPos;
            if (this.mMessageList.Count > this.MAX_AMOUNT)
            {
                for (int i = 0; i < (this.mMessageList.Count - this.MAX_AMOUNT); i++)
                {
                    if (this.mMessageList[i] != null)
                    {
                        this.mMessageList[i].FinishDisplay();
                    }
                }
                // The removal comes after the finish loop so that the indices in that loop still
                // point at the entries being dropped.
                this.mMessageList.RemoveRange(0, this.mMessageList.Count - this.MAX_AMOUNT);
            }
            // Walks from newest to oldest. Null entries take no slot, so y grows only for popups
            // that are shown. Example: three popups with a step of 30 and padding of 10 get y
            // values of 50, 90 and 130.
            for (int j = this.mMessageList.Count - 1; j >= 0; j--)
            {
                if (this.mMessageList[j] != null)
                {
                    this.mMessageList[j].SetLocalPosition(originalPos);
                    originalPos.y += this.mMessageHeight + this.YPadding;
                }
            }
        }

        /// <summary>
        /// Builds one popup from a prefab under the main UI root and shows the text in it. Returns
        /// null if the prefab cannot be loaded or instantiated, and the caller still adds that
        /// result to mMessageList.
        /// </summary>
        protected UINotifyMessage AddMessage(string text)
        {
            UnityEngine.Object original = Resources.Load("UI/UIMessageNotify");
            if (original != null)
            {
                GameObject messageObj = UnityEngine.Object.Instantiate(original) as GameObject;
                if (messageObj != null)
                {
                    UINotifyMessage me = messageObj.GetComponentInChildren<UINotifyMessage>();
                    messageObj.transform.parent = UIManager.GetInstance().UIMain.Root.transform;
                    messageObj.transform.localPosition = new Vector3(0f, 0f, -300f);
                    messageObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    // The popup takes the layer of the UI root rather than keeping the prefab's
                    // layer.
                    messageObj.layer = UIManager.GetInstance().UIMain.Root.gameObject.layer;
                    this.mMessageHeight = me.transform.localPosition.y;
                    if (me != null)
                    {
                        me.ShowText(text);
                    }
                    return me;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the single scroll widget on first use and caches it. The finish callback is
        /// hooked only at creation, so it is attached once.
        /// </summary>
        protected UINotifyScrollMessage GetScrollMessage()
        {
            if (this.ScrollMessage == null)
            {
                UnityEngine.Object original = Resources.Load("UI/UIMessageScrollNotify");
                if (original != null)
                {
                    GameObject scrollObj = UnityEngine.Object.Instantiate(original) as GameObject;
                    if (scrollObj != null)
                    {
                        this.ScrollMessage = scrollObj.GetComponentInChildren<UINotifyScrollMessage>();
                        scrollObj.transform.parent = UIManager.GetInstance().UIMain.Root.transform;
                        // A screen wider than 4:3 enlarges the inner Root by 1.25. For example,
                        // 1920x1080 gives 5760 > 4320 and is scaled, while 1024x768 gives 3072 =
                        // 3072 and keeps scale 1.
                        if ((Screen.width * 3) > (Screen.height * 4))
                        {
                            Transform transform = scrollObj.transform.Find("Root");
                            transform.localScale = new Vector3(1.25f, 1.25f, 1f);
                        }
                        scrollObj.transform.localPosition = new Vector3(0f, 250f, -30f);
                        scrollObj.transform.localScale = new Vector3(1f, 1f, 1f);
                        scrollObj.layer = UIManager.GetInstance().UIMain.Root.gameObject.layer;
                        this.ScrollMessage.FinishDisplayCallback += new UINotifyScrollMessage.deleFinishDisplay(this.FinishScrollMessageCallback);
                    }
                }
            }
            return this.ScrollMessage;
        }

        /// <summary>
        /// Appends the text, and if the widget is idle takes the front entry off and shows it at
        /// once. Otherwise the text waits for FinishScrollMessageCallback.
        /// </summary>
        protected void AddScrollMessage(string text)
        {
            this.GetScrollMessage();
            this.mScrollMessages.Add(text);
            if ((this.ScrollMessage != null) && !this.ScrollMessage.enable)
            {
                this.mScrollMessages.RemoveAt(0);
                this.ScrollMessage.ShowText(text);
            }
        }

        /// <summary>
        /// Called by the widget when a text has finished scrolling. Starts the next waiting text,
        /// or hides the widget when none remain.
        /// </summary>
        public void FinishScrollMessageCallback()
        {
            if (this.mScrollMessages.Count > 0)
            {
                string text = this.mScrollMessages[0];
                this.ScrollMessage.ShowText(text);
                this.mScrollMessages.RemoveAt(0);
            }
            else
            {
                this.ScrollMessage.gameObject.SetActive(false);
            }
        }

        public static UINotifyMessageManager GetInstance()
        {
            if (instance == null)
            {
                instance = new UINotifyMessageManager();
            }
            return instance;
        }

        public void RegisterAllMessage()
        {
            // The same handler serves the notify ID of both protocol sets; UnRegisterAllMessage
            // removes both subscriptions.
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_MESSAGE, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ws2c.kMSGIDX_NOTIFY_MESSAGE, new Game.DataReplyDelegate(this.HandleServerData));
        }

        public void ShowMessage(uint messID)
        {
            string formatString = this.GetFormatString(messID, null);
            this.ShowMessage(formatString);
        }

        /// <summary>
        /// The text is shown later by OnTimeUpdate, not here. A timer is created only when none is
        /// running, so repeated calls share one timer.
        /// </summary>
        public void ShowMessage(string text)
        {
            this.mTmpMessages.Enqueue(text);
            if (this.mRollUpTimer == null)
            {
                this.mRollUpTimer = new Timer(0x7530, true, 1000f, new Timer.DetalCallback(this.OnTimeUpdate));
            }
        }

        public void ShowScrollMessage(string text)
        {
            this.AddScrollMessage(text);
        }

        public void ShowScrollMessage(uint messID)
        {
            string formatString = this.GetFormatString(messID, null);
            this.AddScrollMessage(formatString);
        }

        public void UnRegisterAllMessage()
        {
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_MESSAGE, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ws2c.kMSGIDX_NOTIFY_MESSAGE, new Game.DataReplyDelegate(this.HandleServerData));
        }

        /// <summary>
        /// Decodes a notify packet, formats its template and sends the text to each target whose
        /// flag bit is set. Bits combine, so flags 5 produce both a popup and a scroll line.
        /// </summary>
        public void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray bytes = new Net.ByteArray(data);
            switch (protocol)
            {
                case zenvodor.protocol.ws2c.kMSGIDX_NOTIFY_MESSAGE:
                case kMSGIDX_NOTIFY_MESSAGE:
                {
                    NotifyMessage message = new NotifyMessage();
                    message.FromBin(bytes);
                    byte[] param = message.parm_content;
                    // A zero length means the packet carries no parameters, so the template is
                    // used as it is.
                    if (message.length == 0)
                    {
                        param = null;
                    }
                    string text = this.GetFormatString(message.msg_idx, param);
                    if (text == "")
                    {
                        return;
                    }
                    // Unlike ShowMessage, this shows the popup at once and skips the timed queue.
                    if ((message.flags & 1) != 0)
                    {
                        UINotifyMessage item = this.AddMessage(text);
                        this.mMessageList.Add(item);
                        this.AdjustMessagePosition();
                    }
                    if ((message.flags & 4) != 0)
                    {
                        this.AddScrollMessage(text);
                    }
                    if ((message.flags & 2) != 0)
                    {
                        UIChatMgr.GetInstance().SendFakeMsg(text);
                    }
                    if ((message.flags & 8) != 0)
                    {
                        UIChatMgr.GetInstance().SendGuildMsg(text);
                    }
                    if ((message.flags & 16) != 0)
                    {
                        UIChatMgr.GetInstance().SendLocalMsg(text, ChatType.CT_WORLD);
                    }
                    // Bit 32 sends the text as a device push notification through PortalClient,
                    // with a fixed title.
                    if ((message.flags & 32) != 0)
                    {
                        PortalClient.PushNotification("混沌之刃", text);
                    }
                    return;
                }
            }
        }
    }
}

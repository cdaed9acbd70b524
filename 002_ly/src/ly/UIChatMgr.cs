/*
 * Holds the client's chat state behind one lazily created shared instance. SendMsg rate-limits
 * each channel and sends a ReqChat. Server chat reaches HandleServerData, is decoded to RepChat
 * and goes to ProcessMsg, which drops blocked senders, hands the message to the chat window or
 * buffers it, and records it so ProcessRecords can replay it. The instance also keeps the paged
 * online-player list, private-chat sessions keyed by sender plus receiver, and a block list, and
 * it converts chat markup to NGUIHTML text. RegisterAllMessage must be called before server
 * messages arrive here, and Reset restores the starting state.
 */
namespace ly
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using ly.ui;
    using Net;
    using zenvodor.app.chat;
    using zenvodor.protocol;
    using static zenvodor.protocol.c2ss;
    using static zenvodor.protocol.ss2c;
    using UnityEngine;

    public class UIChatMgr
    {
        /// <summary>
        /// Page index last reported by the server's online-player list. It starts at 1, and Reset
        /// sets it back to 1.
        /// </summary>
        private uint currentPage = 1;
        /// <summary>
        /// Invoked with no arguments after each online-player list has been stored and the page
        /// numbers updated. Reset clears it.
        /// </summary>
        public OnOnlineCharListUpdate charListUpdateCallback;
        /// <summary>
        /// Online players of the current page, keyed by char_idx. Each list notification rebuilds
        /// it from scratch, and it never contains the local player.
        /// </summary>
        private Dictionary<uint, NotifyOnlineCharInfo> dictOfOnlineChars = new Dictionary<uint, NotifyOnlineCharInfo>();
        /// <summary>
        /// Private messages grouped by session id, which is the sender index plus the receiver
        /// index. Each list holds a given message at most once.
        /// </summary>
        private Dictionary<ulong, List<RepChat>> dictWithPrivateMsg = new Dictionary<ulong, List<RepChat>>();
        private static UIChatMgr mInstance = null;
        /// <summary>
        /// Private-chat partners, with the most recently added first.
        /// </summary>
        private List<NotifyOnlineCharInfo> privatePlayers = new List<NotifyOnlineCharInfo>();
        public uint totalPage = 1;
        /// <summary>
        /// Indexes of senders whose messages ProcessMsg drops. The same index may appear more than
        /// once.
        /// </summary>
        private List<uint> blockedPlayers = new List<uint>();
        /// <summary>
        /// First path segment of the voice file names built by WrapText2VoiceFormat. The voice
        /// parser reads the sender index after the first '/' of such a name.
        /// </summary>
        public static string voice_root_name = "voice";
        private ChatType mChatchannel = ChatType.CT_WORLD;
        private uint mWhisperId;
        private string mWhisperName;
        /// <summary>
        /// Per channel, x is the minimum number of seconds between sends and y is the Time.time of
        /// the last accepted send. y starts at -x so the first send always passes, e.g. world (3,
        /// -3) at time 0 gives 0 - (-3) = 3 &gt;= 3. Channels without an entry, such as team, are
        /// not limited.
        /// </summary>
        private Dictionary<ChatType, Vector2> mChannelTimeLimit = new Dictionary<ChatType, Vector2>();
        /// <summary>
        /// Messages that arrived while no chat window was found, kept in arrival order.
        /// </summary>
        private List<RepChat> mUnResolveChatMsg = new List<RepChat>();
        private Dictionary<MessageShowType, List<RepChat>> unresoloveChatMsgDictionary = new Dictionary<MessageShowType, List<RepChat>>();
        /// <summary>
        /// Every message that passed the block check, kept in arrival order without duplicates so
        /// that ProcessRecords can replay them.
        /// </summary>
        private List<RepChat> savedRecords = new List<RepChat>();

        public uint CurrentPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.currentPage;
            }
        }

        public uint TotalPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.totalPage;
            }
        }

        public Dictionary<uint, NotifyOnlineCharInfo> DictOfOnlineChars
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.dictOfOnlineChars;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<NotifyOnlineCharInfo> OnlinePlayersSorted(NotifyOnlineCharInfo firstPlayer)
        {
            List<NotifyOnlineCharInfo> result = new List<NotifyOnlineCharInfo>();
            result.AddRange(this.DictOfOnlineChars.Values);
            NotifyOnlineCharInfo item = null;
            if (firstPlayer != null)
            {
                if (this.DictOfOnlineChars.TryGetValue(firstPlayer.char_idx, out item))
                {
                    result.Remove(item);
                    result.Insert(0, item);
                }
                else
                {
                    result.Insert(0, firstPlayer);
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendReqOnlineCharList(uint page_index)
        {
            // Asks the server for the given page. The reply comes back through HandleServerData as
            // an online-char-list notification.
            ReqOnlineCharList req = new ReqOnlineCharList();
            req.page_index = page_index;
            NetClient.GetInstance().SendData(req.ToBin());
        }

        public List<NotifyOnlineCharInfo> PrivatePlayers
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.privatePlayers;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPrivatePlayer(NotifyOnlineCharInfo player)
        {
            this.privatePlayers.Remove(player);
            this.privatePlayers.Insert(0, player);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ulong SessionIdOfCurrentPrivateChat()
        {
            return (ulong)(Game.GetInstance().LocalPlayerID.obj_idx + this.WhisperId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ulong SessionIdOfPrivateChat(RepChat msg)
        {
            return SessionIdOfPrivateChat(msg.sender_idx, msg.receiver_idx);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ulong SessionIdOfPrivateChat(uint sender, uint receiver)
        {
            return (ulong)(sender + receiver);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPrivateMsg(RepChat msg)
        {
            List<RepChat> msgList;
            ulong key = SessionIdOfPrivateChat(msg);
            // Creates the session list on first use, so GetPrivateMsgList returns null only for
            // sessions that never received a message.
            if (!this.dictWithPrivateMsg.TryGetValue(key, out msgList))
            {
                msgList = new List<RepChat>();
                this.dictWithPrivateMsg.Add(key, msgList);
            }
            // Skips a message object that is already stored, so repeated deliveries of the same
            // object are kept once.
            if (!msgList.Contains(msg))
            {
                msgList.Add(msg);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<RepChat> GetPrivateMsgList(ulong sessionId)
        {
            List<RepChat> list;
            if (this.dictWithPrivateMsg.TryGetValue(sessionId, out list))
            {
                // Returns the stored list itself, so the caller sees messages added later.
                return list;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BlockPlayer(uint player)
        {
            // Adds without checking, so blocking twice stores the index twice and a single
            // UnblockPlayer call then leaves the player blocked.
            this.blockedPlayers.Add(player);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnblockPlayer(uint player)
        {
            if (this.blockedPlayers.Contains(player))
            {
                // Removes only the first occurrence of the index.
                this.blockedPlayers.Remove(player);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsBlockedOf(uint player)
        {
            return this.blockedPlayers.Contains(player);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UIChatMgr GetInstance()
        {
            // Creates the shared instance on first request. The constructor does not subscribe to
            // network messages, so RegisterAllMessage must still be called.
            if (mInstance == null)
            {
                mInstance = new UIChatMgr();
            }
            return mInstance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string WrapText2VoiceFormat(string text, double timeinterval)
        {
            DateTime now = DateTime.Now;
            // Builds a 14-digit local timestamp, year first, with each part zero-padded to four or
            // two digits.
            string timestamp = string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", new object[] { now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second });
            // The name has the form voice/<local obj_idx>_<timestamp>.spx. The HTML converter
            // later reads the sender index between the '/' and the first '_'.
            string filename = voice_root_name + "/" + Game.GetInstance().LocalPlayerID.obj_idx + "_" + timestamp + ".spx";
            StringBuilder builder = new StringBuilder();
            // Produces #v<text,filename,duration''> with the duration at one decimal, e.g. 2.34
            // seconds gives 2.3''. WrapText2HTMLFormat parses this as three comma-separated
            // fields.
            builder.AppendFormat("#v<{0},{1},{2:f1}''>", text, filename, timeinterval);
            return builder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string WrapText2HTMLFormat(string text)
        {
            StringBuilder builder = new StringBuilder();
            int startIndex = 0;
            int length = text.Length;
            while (startIndex < length)
            {
                char ch = text[startIndex];
                if (ch == '\n')
                {
                    builder.Append("<br>");
                }
                else if (ch == ' ')
                {
                    builder.Append("&nbsp;");
                }
                else if (ch == '[')
                {
                    // [-] closes a colour span. The check needs two more characters, and
                    // startIndex moves to the ']'.
                    if (((startIndex + 2) < length) && (text[startIndex + 1] == '-') && (text[startIndex + 2] == ']'))
                    {
                        startIndex += 2;
                        builder.Append("</font>");
                    }
                    else if (((startIndex + 7) < length) && (text[startIndex + 7] == ']') && (NGUITools.EncodeColor(NGUITools.ParseColor(text, startIndex + 1)) == text.Substring(startIndex + 1, 6).ToUpper()))
                    {
                        string fontTag = "<font color=#" + text.Substring(startIndex + 1, 6).ToUpper() + ">";
                        builder.Append(fontTag);
                        startIndex += 7;
                    }
                    else
                    {
                        builder.Append(ch);
                    }
                }
                else if (ch == '/')
                {
                    // /brNN with NN from 00 to 29 becomes an emoticon image, e.g. /br07 gives <img
                    // src='chat_brows/br07'>. Four characters must follow the '/', and any other
                    // '/' is copied unchanged.
                    bool found = false;
                    if ((startIndex + 4) < length)
                    {
                        string browCode = text.Substring(startIndex + 1, 4);
                        for (int j = 0; j < 30; j++)
                        {
                            string browName = string.Format("br{0:D2}", j);
                            if (!browCode.Equals(browName))
                            {
                                continue;
                            }
                            string browPath = "chat_brows/" + browCode;
                            string imgTag = "<img src='" + browPath + "'>";
                            builder.Append(imgTag);
                            startIndex += 4;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        builder.Append(ch);
                    }
                }
                else if (ch == '#')
                {
                    // '#' followed by a code letter is a control token. An unknown letter or a
                    // trailing '#' drops only the '#', and the next character is then read as
                    // plain text.
                    int codeIndex = startIndex + 1;
                    if (codeIndex < length)
                    {
                        switch (text[codeIndex])
                        {
                            case 'l':
                                // #l<href> opens a link whose href is the escaped text up to the
                                // next '>'. For #l<ab> at index 0, codeIndex is 1 and '>' is at 5,
                                // so linkLength is 5 and startIndex becomes 5; the loop's
                                // increment then resumes after the '>'. Without a '>', only the
                                // '#' is dropped.
                                if (((codeIndex + 1) < length) && (text[codeIndex + 1] == '<'))
                                {
                                    for (int i = codeIndex + 2; i < length; i++)
                                    {
                                        if (text[i] == '>')
                                        {
                                            int linkLength = (i - codeIndex) + 1;
                                            string href = text.Substring(codeIndex + 2, i - (codeIndex + 2));
                                            builder.Append("<a href='");
                                            AppendHtmlEscaped(builder, href, true);
                                            builder.Append("'>");
                                            startIndex += linkLength;
                                            break;
                                        }
                                    }
                                }
                                break;

                            // #L, #u and #n are two-character tokens: stepping once here and once
                            // at the end of the loop skips both characters.
                            case 'L':
                                builder.Append("</a>");
                                startIndex++;
                                break;

                            case 'n':
                                builder.Append("</u>");
                                startIndex++;
                                break;

                            case 'u':
                                builder.Append("<u>");
                                startIndex++;
                                break;

                            case 'v':
                            {
                                // The token body is everything between '#v<' and the next '>'. A
                                // missing '>' gives -1 and fails this check, as does fewer than
                                // three comma fields; in both cases only the '#' is dropped.
                                int closeIndex = text.IndexOf('>', startIndex + 1);
                                if (closeIndex < startIndex + 3)
                                {
                                    break;
                                }
                                string voice = text.Substring(startIndex + 3, (closeIndex - startIndex) - 3);
                                string[] voiceFields = voice.Split(new char[] { ',' });
                                if (voiceFields.Length < 3)
                                {
                                    break;
                                }
                                // From here the token is consumed. If the file name has no '_'
                                // after its first '/', or the text between them is not a number,
                                // the whole token produces no output.
                                startIndex += closeIndex - startIndex;
                                string filename = voiceFields[1];
                                int slashIndex = filename.IndexOf('/');
                                int underscoreIndex = filename.IndexOf('_');
                                if (underscoreIndex <= slashIndex)
                                {
                                    break;
                                }
                                // For voice/42_x.spx the slash is at 5 and the underscore at 8, so
                                // the sender text is 42.
                                string senderText = filename.Substring(slashIndex + 1, (underscoreIndex - slashIndex) - 1);
                                uint senderIdx;
                                if (!uint.TryParse(senderText, out senderIdx))
                                {
                                    break;
                                }
                                // The link's href is 3, followed by the escaped token body. It is
                                // followed by an icon and by the duration in white.
                                builder.Append("<a href='");
                                builder.Append("3,");
                                AppendHtmlEscaped(builder, voice, true);
                                builder.Append("'>");
                                uint obj_idx = Game.GetInstance().LocalPlayerID.obj_idx;
                                int fromOther = (senderIdx != obj_idx) ? 1 : 0;
                                builder.Append(string.Format("<img src='chat_brows/gantan'>", fromOther));
                                builder.Append("<a>");
                                builder.Append("<font color=#FFFFFF>");
                                // Only the duration field is shown as text. It is escaped, but its
                                // quotes are left as they are.
                                AppendHtmlEscaped(builder, voiceFields[2], false);
                                builder.Append("</font>");
                                startIndex += closeIndex - startIndex;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Everything else is copied with &, < and > turned into entities, so user text
                    // is not read as markup.
                    AppendHtmlEscaped(builder, text[startIndex].ToString(), false);
                }
                startIndex++;
            }
            return builder.ToString();
        }

        private static void AppendHtmlEscaped(StringBuilder builder, string value, bool inAttribute)
        {
            foreach (char c in value)
            {
                switch (c)
                {
                    case '&':
                        builder.Append("&amp;");
                        break;
                    case '<':
                        builder.Append("&lt;");
                        break;
                    case '>':
                        builder.Append("&gt;");
                        break;
                    case '\'':
                        builder.Append(inAttribute ? "&#39;" : "'");
                        break;
                    case '"':
                        builder.Append(inAttribute ? "&quot;" : "\"");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
            this.mChannelTimeLimit[ChatType.CT_WORLD] = new Vector2(3f, -3f);
            this.mChannelTimeLimit[ChatType.CT_GUILD] = new Vector2(1f, -1f);
            this.mChannelTimeLimit[ChatType.CT_PRIVATE] = new Vector2(1f, -1f);
            this.mChannelTimeLimit[ChatType.CT_SYSTEM] = new Vector2(0f, 0f);
            this.mUnResolveChatMsg.Clear();
            this.savedRecords.Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.MainInterface].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.World].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.Guild].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.Private].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.System].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.Team].Clear();
            this.blockedPlayers.Clear();
            this.privatePlayers.Clear();
            this.dictWithPrivateMsg.Clear();
            this.dictOfOnlineChars.Clear();
            this.mWhisperId = 0;
            this.mWhisperName = string.Empty;
            this.currentPage = 1;
            this.mChatchannel = ChatType.CT_WORLD;
            this.charListUpdateCallback = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterAllMessage()
        {
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_CHAT, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(ws2c.kMSGIDX_REP_CHAT, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_MESSAGE, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(ws2c.kMSGIDX_NOTIFY_MESSAGE, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_ONLINE_CHAR_LIST, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_ONLINE_CHAR_ADD, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_ONLINE_CHAR_DELETE, new Game.DataReplyDelegate(this.HandleServerData));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UIChatMgr()
        {
            this.mChannelTimeLimit[ChatType.CT_WORLD] = new Vector2(3f, -3f);
            this.mChannelTimeLimit[ChatType.CT_GUILD] = new Vector2(1f, -1f);
            this.mChannelTimeLimit[ChatType.CT_PRIVATE] = new Vector2(1f, -1f);
            this.mChannelTimeLimit[ChatType.CT_SYSTEM] = new Vector2(0f, 0f);
            this.mUnResolveChatMsg = new List<RepChat>();
            this.unresoloveChatMsgDictionary = new Dictionary<MessageShowType, List<RepChat>>();
            this.unresoloveChatMsgDictionary[MessageShowType.MainInterface] = new List<RepChat>();
            this.unresoloveChatMsgDictionary[MessageShowType.World] = new List<RepChat>();
            this.unresoloveChatMsgDictionary[MessageShowType.Guild] = new List<RepChat>();
            this.unresoloveChatMsgDictionary[MessageShowType.Private] = new List<RepChat>();
            this.unresoloveChatMsgDictionary[MessageShowType.System] = new List<RepChat>();
            this.unresoloveChatMsgDictionary[MessageShowType.Team] = new List<RepChat>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~UIChatMgr()
        {
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_CHAT, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(ws2c.kMSGIDX_REP_CHAT, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_MESSAGE, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(ws2c.kMSGIDX_NOTIFY_MESSAGE, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_ONLINE_CHAR_LIST, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_ONLINE_CHAR_ADD, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_ONLINE_CHAR_DELETE, new Game.DataReplyDelegate(this.HandleServerData));
        }

        /// <summary>
        /// Channel that SendMsg uses for the next send and for its rate limit.
        /// </summary>
        public ChatType CurrentChannel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mChatchannel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.mChatchannel = value;
            }
        }

        public List<RepChat> UnResolveChatMsg
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mUnResolveChatMsg;
            }
        }

        public Dictionary<MessageShowType, List<RepChat>> UnresoloveChatMsgDictionary
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.unresoloveChatMsgDictionary;
            }
        }

        public List<RepChat> SavedRecords
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.savedRecords;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveRecord(RepChat record)
        {
            if (record == null)
            {
                return;
            }
            if (this.savedRecords.Contains(record))
            {
                return;
            }
            this.savedRecords.Add(record);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessRecords()
        {
            this.unresoloveChatMsgDictionary[MessageShowType.MainInterface].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.World].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.Guild].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.Private].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.System].Clear();
            this.unresoloveChatMsgDictionary[MessageShowType.Team].Clear();
            using (List<RepChat>.Enumerator enumerator = this.savedRecords.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    RepChat record = enumerator.Current;
                    this.HandleMessage(record);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendFakeMsg(string text)
        {
            RepChat rep = new RepChat();
            rep.chat_type = ChatType.CT_WORLD;
            rep.txt_size = (ushort) text.Length;
            rep.chat_txt = text;
            rep.sender_idx = 0;
            rep.sender_name = "";
            rep.sender_type_idx = 0;
            rep.sender_chat_flag = 0;
            rep.receiver_idx = 0;
            rep.receiver_name = "";
            this.ProcessMsg(rep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendGuildMsg(string text)
        {
            RepChat rep = new RepChat();
            rep.chat_type = ChatType.CT_GUILD;
            rep.txt_size = (ushort) text.Length;
            rep.chat_txt = text;
            rep.sender_idx = 0;
            rep.sender_name = "";
            rep.sender_type_idx = 0;
            rep.sender_chat_flag = 0;
            rep.receiver_idx = 0;
            rep.receiver_name = "";
            this.ProcessMsg(rep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendLocalMsg(string text, ChatType channel)
        {
            RepChat rep = new RepChat();
            rep.chat_type = channel;
            rep.txt_size = (ushort) text.Length;
            rep.chat_txt = text;
            rep.sender_idx = 0;
            rep.sender_name = "";
            rep.sender_type_idx = 0;
            rep.sender_chat_flag = 0;
            rep.receiver_idx = 0;
            rep.receiver_name = "";
            this.ProcessMsg(rep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetWhisperTarget(uint id, string name)
        {
            this.mWhisperId = id;
            this.mWhisperName = name;
        }

        public uint WhisperId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mWhisperId;
            }
        }

        public string WhisperName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mWhisperName;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendMsg(string text)
        {
            Vector2 limit;
            text = text.Trim();
            if (text.Length < 1)
            {
                return;
            }
            if (this.mChannelTimeLimit.TryGetValue(this.mChatchannel, out limit))
            {
                float interval = limit.x;
                float lastTime = limit.y;
                float time = Time.time;
                // For world with last send at 10, a send at 12 gives 2 < 3 and is refused with a
                // local notice and a popup, leaving y at 10. A send at 13 passes and sets y to 13.
                if ((time - lastTime) >= interval)
                {
                    this.mChannelTimeLimit[this.mChatchannel] = new Vector2(interval, time);
                }
                else
                {
                    this.SendFakeMsg("您发言太快了，请稍候再试");
                    UINotifyMessageManager.GetInstance().ShowMessage("您发言太快了，请稍候再试");
                    return;
                }
            }
            Debug.Log("Send Chat Text: " + text);
            ReqChat chat = new ReqChat();
            chat.chat_type = this.mChatchannel;
            // Broadcast channels carry no receiver: index 0 and a zeroed 25-byte name.
            if ((this.mChatchannel == ChatType.CT_WORLD) || (this.mChatchannel == ChatType.CT_GUILD) || (this.mChatchannel == ChatType.CT_TEAM))
            {
                chat.receiver_idx = 0;
                chat.receiver_server_idx = 0;
                chat.receiver_name = new byte[0x19];
            }
            else if (this.mChatchannel == ChatType.CT_PRIVATE)
            {
                chat.receiver_idx = this.mWhisperId;
                chat.receiver_server_idx = 0;
                if (this.mWhisperName == null)
                {
                    this.SendFakeMsg("没有选择私聊对象");
                    UINotifyMessageManager.GetInstance().ShowMessage("没有选择私聊对象");
                    return;
                }
                // The name goes out as UTF-8 in a fixed 25-byte field. Shorter names are
                // zero-padded and longer ones cut, e.g. a 6-byte name fills bytes 0 to 5 and
                // leaves 19 zeros.
                byte[] bytes = Encoding.UTF8.GetBytes(this.mWhisperName);
                if (bytes.Length != 0x19)
                {
                    byte[] paddedName = new byte[0x19];
                    for (int i = 0; (i < paddedName.Length) && (i < bytes.Length); i++)
                    {
                        paddedName[i] = bytes[i];
                    }
                    bytes = paddedName;
                }
                chat.receiver_name = bytes;
                // Builds a copy of the outgoing whisper as if it had been received and fires the
                // receive event directly, bypassing ProcessMsg. The copy reaches current listeners
                // but is neither saved nor buffered.
                RepChat rep = new RepChat();
                rep.chat_type = ChatType.CT_PRIVATE;
                rep.chat_txt = text;
                rep.sender_idx = Game.GetInstance().LocalPlayerID.obj_idx;
                rep.sender_name = DBActor.LocalActorInfo.name;
                rep.sender_type_idx = Game.GetInstance().LocalPlayerTypeID;
                rep.sender_chat_flag = 0;
                rep.receiver_idx = this.mWhisperId;
                rep.receiver_name = this.mWhisperName;
                CEventChatArgs args = new CEventChatArgs(rep);
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CHAT_RECVMSG, args);
            }
            else if (this.mChatchannel == ChatType.CT_SYSTEM)
            {
                this.SendFakeMsg("系统频道下不能发言");
                UINotifyMessageManager.GetInstance().ShowMessage("系统频道下不能发言");
                return;
            }
            // txt_size is the UTF-8 byte count, so a multi-byte character adds more than one.
            byte[] txtBytes = Encoding.UTF8.GetBytes(text);
            chat.txt_size = (ushort) txtBytes.Length;
            chat.chat_txt = txtBytes;
            NetClient.GetInstance().SendData(chat.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleMessage(RepChat rep)
        {
            CEventChatArgs args = new CEventChatArgs(rep);
            if ((UIManager.GetInstance().GetWindow("UIChatWindow") as UIChatWindow) != null)
            {
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CHAT_RECVMSG, args);
            }
            else
            {
                this.mUnResolveChatMsg.Add(rep);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessMsg(RepChat rep)
        {
            if (this.IsBlockedOf(rep.sender_idx))
            {
                return;
            }
            this.HandleMessage(rep);
            this.SaveRecord(rep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleServerData(ushort protocol, byte[] data)
        {
            ByteArray stream = new ByteArray(data);
            switch (protocol)
            {
                case ws2c.kMSGIDX_REP_CHAT:
                case kMSGIDX_REP_CHAT:
                {
                    RepChat rep = new RepChat();
                    rep.FromBin(stream);
                    this.ProcessMsg(rep);
                    break;
                }
                case kMSGIDX_NOTIFY_ONLINE_CHAR_LIST:
                {
                    // Each notification replaces the whole page: the dictionary is cleared, then
                    // refilled with every entry except the local player, and a later entry with
                    // the same char_idx overwrites an earlier one. Page numbers are stored before
                    // the callback runs, so the callback can read CurrentPage and TotalPage.
                    this.dictOfOnlineChars.Clear();
                    NotifyOnlineCharList list = new NotifyOnlineCharList();
                    list.FromBin(stream);
                    if (list.count > 0)
                    {
                        foreach (NotifyOnlineCharInfo info in list.infos)
                        {
                            if (info.char_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                            {
                                continue;
                            }
                            this.dictOfOnlineChars[info.char_idx] = info;
                        }
                    }
                    this.currentPage = list.cur_page;
                    this.totalPage = list.total_page;
                    if (this.charListUpdateCallback != null)
                    {
                        this.charListUpdateCallback();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Signature of charListUpdateCallback. It passes no data, so listeners read the new state
        /// from this instance.
        /// </summary>
        public delegate void OnOnlineCharListUpdate();
    }
}

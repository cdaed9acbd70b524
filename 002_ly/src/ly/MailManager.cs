using System;
using System.Collections.Generic;
using static zenvodor.protocol.ss2c;

namespace ly
{
    /// <summary>
    /// Keeps the mails (notices) that the server sends, by mail id, and tells the windows when one
    /// is added or deleted.
    /// </summary>
    public class MailManager
    {
        public delegate void AddedMailCB(NotifyMailInfo mail);
        public delegate void DeletedMailCB(ulong mailID);
        public delegate void MailChangeCB();

        private static MailManager sInstance = null;
        private bool mbRegisterAllMessage = false;

        public Dictionary<ulong, NotifyMailInfo> MailSet = new Dictionary<ulong, NotifyMailInfo>();
        /// <summary>The number of mails held.</summary>
        public int miNoticeNum = 0;
        public AddedMailCB mOnAddedMailCB = null;
        public DeletedMailCB mOnDeletedCB = null;
        public MailChangeCB OnMailChangeCallback = null;

        public static MailManager GetInstance()
        {
            if (sInstance == null)
            {
                sInstance = new MailManager();
            }
            return sInstance;
        }

        public void RegisterAllMessage()
        {
            if (mbRegisterAllMessage == true) return;
            mbRegisterAllMessage = true;

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_MAIL_INFO, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_DELETE_MAIL, HandleServerData);
        }

        public void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray bin = new Net.ByteArray(data);
            switch (protocol)
            {
                case kMSGIDX_NOTIFY_MAIL_INFO:
                    {
                        NotifyMailInfo mail = new NotifyMailInfo();
                        mail.FromBin(bin);
                        MailSet[mail.message_idx] = mail;
                        miNoticeNum = MailSet.Count;
                        if (mOnAddedMailCB != null)
                        {
                            mOnAddedMailCB(mail);
                        }
                        break;
                    }
                case kMSGIDX_NOTIFY_DELETE_MAIL:
                    {
                        NotifyDeleteMail msg = new NotifyDeleteMail();
                        msg.FromBin(bin);
                        MailSet.Remove(msg.message_idx);
                        miNoticeNum = MailSet.Count;
                        if (mOnDeletedCB != null)
                        {
                            mOnDeletedCB(msg.message_idx);
                        }
                        break;
                    }
                default:
                    return;
            }
            if (OnMailChangeCallback != null)
            {
                OnMailChangeCallback();
            }
        }

        /// <summary>Asks the server for the items attached to the mail.</summary>
        public void ReqTakeItem(ulong mailID)
        {
            zenvodor.protocol.c2ss.ReqTakeMail req = new zenvodor.protocol.c2ss.ReqTakeMail();
            req.mail_message_idx = mailID;
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>True when every mail has been opened (its TOREAD flag is set).</summary>
        public bool AllMailReaded()
        {
            foreach (NotifyMailInfo mail in MailSet.Values)
            {
                if ((mail.flags & (UInt32)zenvodor.app.mail.EMailFlag.EMAILFLAG_TOREAD) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        public void Clear()
        {
            MailSet.Clear();
            miNoticeNum = 0;
        }
    }
}

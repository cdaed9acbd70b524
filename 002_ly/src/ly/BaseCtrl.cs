/*
 * Per-actor controller base holding message and input flags; locking stashes the receive-message
 * flag and turns receiving off, and unlocking puts the stashed value back.
 */
using UnityEngine;
using ly.ui;

using csv;

namespace ly
{
	public class BaseCtrl
	{
		protected bool mIsRecvMsgBU;
		protected Actor mOwner;

		public bool mIsSendMsg;
		public bool mIsRecvMsg;
		public bool mIsProcessInput;
		protected bool mIsLock;

		public Actor Actor_P
		{
			get { return mOwner; }
		}

		/// <summary>
		/// The mIsLock guard keeps a second lock from overwriting the backup with false.
		/// </summary>
		public void LockCtrl()
		{
			if (mIsLock == false)
			{
				DoLock();
				mIsLock = true;
			}
		}
		protected virtual void DoLock()
		{
			this.mIsRecvMsgBU = this.mIsRecvMsg;
			this.mIsRecvMsg = false;
		}

		public void UnlockCtrl()
		{
			if (mIsLock == true)
			{
				DoUnlock();
				mIsLock = false;
			}
		}
		protected virtual void DoUnlock()
		{
			this.mIsRecvMsg = this.mIsRecvMsgBU;
		}

		public BaseCtrl(Actor owner)
		{
			this.mOwner = owner;
		}

		public virtual void Init()
		{

		}

		public virtual void Destroy()
		{

		}

	}
}

/*
 * Plays a story dialogue one talk entry at a time. A caller passes in the story with SetStoryData.
 * ResetUI then shows entry 0 and leaves mCurStep at the index of the next entry. Each tap on the
 * screen button does one of three things: it completes the current TapLabel text at once, shows
 * the next entry, or, after the last entry, hides the window and fires CE_STORYEND with the story
 * as its argument. SetTalkContentUI picks the centre, left or right panel from the entry's target
 * and keeps mCurContentLabel and mCurTapLabel pointing at that panel's text.
 */
using UnityEngine;
using zenvodor.app.unit;
using zenvodor.app.item;


namespace ly.ui
{
    public class UIInstStoryWindow : UIBaseWindow
    {


        private GameObject mCenterTalk;

        private GameObject mLeftTalk;

        private GameObject mRightTalk;

        private UIButton mScreenBtn;

        /// <summary>
        /// Set through SetStoryData. While it is null, ResetUI leaves the panels untouched, and
        /// clicks do nothing because mCurTapLabel is never assigned.
        /// </summary>
        private DBStory.Story mCurStory;

        private UILabel mCurContentLabel;

        private TapLabel mCurTapLabel;

        /// <summary>
        /// Index of the next talk_content entry to show.
        /// </summary>
        private int mCurStep;

        /// <summary>
        /// Copied from talk_count rather than from the array length, so entries beyond talk_count
        /// are never shown.
        /// </summary>
        private int mMaxStep;

        public UIInstStoryWindow() : base()
        {
            mPrefabName = "UIInstStoryWindow";
        }
		
		protected override void InitUI()
		{
            base.InitUI();

            mCenterTalk = FindChild("CenterTalk");
            mLeftTalk = FindChild("LeftTalk");
            mRightTalk = FindChild("RightTalk");

            GameObject klBtn = FindChild("ScreenBtn");


            mScreenBtn = klBtn.GetComponent<UIButton>();
		}

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            mScreenBtn.mOnClickBtn = OnClickScreenBtn;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mScreenBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();

            if (mCurStory == null)
            {
                return;
            }

            mMaxStep = mCurStory.talk_count;

            // A story with a talk_count of zero or less shows no panel and leaves mCurTapLabel
            // unset.
            if (mMaxStep <= 0)
            {
                return;
            }

            DBStory.TalkContent mTalkConent = mCurStory.talk_content[0];

            SetTalkContentUI(mTalkConent);

            // Once entry 0 is on screen the step becomes 1, so the first completed tap shows entry
            // 1.
            mCurStep++;
        }


        protected override void ResetVar()
        {
            base.ResetVar();

            // Zeroing both counters lets the next story start again from entry 0.
            mCurStep = 0;
            mMaxStep = 0;
        }

        protected override void HideUI()
        {
            base.HideUI();
        }


        private void SetTalkContentUI(DBStory.TalkContent content)
        {
            // A target of 0 uses the centre panel, 1 uses the left panel with the local player's
            // name and portrait, and any other value uses the right panel with the name and image
            // carried by the entry.
            if(content.target == 0) {
                mCenterTalk.SetActive(true);
                mLeftTalk.SetActive(false);
                mRightTalk.SetActive(false);
                
                mCurContentLabel = mCenterTalk.transform.FindChild("TalkContent").GetComponent<UILabel>();
                mCurContentLabel.text = content.words;
                
                mCurTapLabel = mCenterTalk.transform.FindChild("TalkContent").GetComponent<TapLabel>();
				// An existing TapLabel is reset and reused; otherwise one is added. This code
				// therefore gives each label at most one TapLabel.
				if (mCurTapLabel != null)
				{
					mCurTapLabel.ResetTapLableText();
				}
				else
				{
					mCurTapLabel = mCenterTalk.transform.FindChild("TalkContent").gameObject.AddComponent<TapLabel>();
				}
            }else if(content.target == 1)
            {                
                mCenterTalk.SetActive(false);
                mLeftTalk.SetActive(true);
                mRightTalk.SetActive(false);
                
                mCurContentLabel = mLeftTalk.transform.FindChild("BLAnchor/TalkContent").GetComponent<UILabel>();
                mCurContentLabel.text = content.words;
                
                mCurTapLabel = mLeftTalk.transform.FindChild("BLAnchor/TalkContent").GetComponent<TapLabel>();
				if (mCurTapLabel != null)
				{
					mCurTapLabel.ResetTapLableText();
				}
				else
				{
					mCurTapLabel = mLeftTalk.transform.FindChild("BLAnchor/TalkContent").gameObject.AddComponent<TapLabel>();
				}

                //set player info
                ActorInfo localplayer = DBActor.LocalActorInfo;
                if (localplayer != null)
                {
                    mLeftTalk.transform.FindChild("BLAnchor/TalkerName").GetComponent<UILabel>().text = localplayer.name;
                    UITexture tex = mLeftTalk.transform.FindChild("BLAnchor/TalkerImg").GetComponent<UITexture>();
                    // The player's half-length portrait: TYPE_MONSTER is icon type 1, which the
                    // other windows pass for a player's picture.
                    string icon = UIManager.GetPlayerIcon(localplayer.type_id, (byte)ActorInfo.TYPE.TYPE_MONSTER);
                    ItemManager.GetInstance().GetItemIcon(tex, icon);
                }
            }else
            {
                mCenterTalk.SetActive(false);
                mLeftTalk.SetActive(false);
                mRightTalk.SetActive(true);

                mCurContentLabel = mRightTalk.transform.FindChild("BLAnchor/TalkContent").GetComponent<UILabel>();
                mCurContentLabel.text = content.words;
                
                mCurTapLabel = mRightTalk.transform.FindChild("BLAnchor/TalkContent").GetComponent<TapLabel>();
				if (mCurTapLabel != null)
				{
					mCurTapLabel.ResetTapLableText();
				}
				else
				{
					mCurTapLabel = mRightTalk.transform.FindChild("BLAnchor/TalkContent").gameObject.AddComponent<TapLabel>();
				}
				
                // The right-hand speaker's name comes from the talk entry itself, not from an
                // actor record.
                mRightTalk.transform.FindChild("BLAnchor/TalkerName").GetComponent<UILabel>().text = content.name;

                UITexture tex = mRightTalk.transform.FindChild("BRAnchor/TalkerImg").GetComponent<UITexture>();

                // The texture is cleared first, so a previous speaker's picture does not remain
                // when img is "0" or empty.
                tex.mainTexture = null;

                if (content.img != "0" && content.img != "")
                {
                    ItemManager.GetInstance().GetItemIcon(tex, content.img);
                }
            }
        }

        public void SetStoryData(DBStory.Story curstory)
        {
            mCurStory = curstory;
        }


        private void OnClickScreenBtn()
        {
            if (mCurTapLabel == null)
            {
                return;
            }

            // A tap while text is still running only completes it; the entry does not advance
            // until a later tap.
            if (!mCurTapLabel.TapFinished)
            {
                mCurTapLabel.ShowImmediate();
                return;
            }

            // With a talk_count of 3, ResetUI shows entry 0, and taps then show entries 1 and 2,
            // moving mCurStep to 3. The next tap falls through to Hide and the event.
            if (mCurStep < mMaxStep)
            {
                DBStory.TalkContent mTalkConent = mCurStory.talk_content[mCurStep];

                SetTalkContentUI(mTalkConent);

                mCurStep++;

                return;
            }

            Hide();

            // Listeners receive the finished story through the event argument.
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_STORYEND, new CEventBaseArgs(mCurStory));
        }
    }
}

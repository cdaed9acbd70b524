using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a queue of animations on the previewed object, one after the other: the next starts when the one before
/// has stopped. Setting PreviewObject starts the queue from the first. The custom delegates, when set, play and
/// test the animations instead of the object's Animation.
/// </summary>
public class UIPreviewWindow : MonoBehaviour
{
    public delegate void deleCustomPlayAnimation(string anim, GameObject go);
    public delegate bool deleCustomIsPlayAnimation(GameObject go);

    public deleCustomPlayAnimation mCustomPlayAnimation = null;
    public deleCustomIsPlayAnimation mCustomIsPlayAnimation = null;

    private List<string> mAnimations = new List<string>();
    private int mNext = 0;
    private GameObject mPreviewObject = null;

    public GameObject PreviewObject
    {
        get { return mPreviewObject; }
        set
        {
            mPreviewObject = value;
            mNext = 0;
            PlayNext();
        }
    }

    public void PushAnimation(string anim)
    {
        mAnimations.Add(anim);
    }

    public void ClearAnimation()
    {
        mAnimations.Clear();
        mNext = 0;
    }

    void Update()
    {
        if (null != mPreviewObject && mNext < mAnimations.Count && !IsPlaying())
        {
            PlayNext();
        }
    }

    private void PlayNext()
    {
        if (null == mPreviewObject || mNext >= mAnimations.Count)
        {
            return;
        }
        string anim = mAnimations[mNext++];
        if (mCustomPlayAnimation != null)
        {
            mCustomPlayAnimation(anim, mPreviewObject);
            return;
        }
        Animation[] animations = mPreviewObject.GetComponents<Animation>();
        if (animations.Length > 0)
        {
            animations[0].Play(anim);
        }
    }

    private bool IsPlaying()
    {
        if (mCustomIsPlayAnimation != null)
        {
            return mCustomIsPlayAnimation(mPreviewObject);
        }
        Animation[] animations = mPreviewObject.GetComponents<Animation>();
        return animations.Length > 0 && animations[0].isPlaying;
    }
}

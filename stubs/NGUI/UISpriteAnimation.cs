// Stand-in for the widget library: plays the sprites of its atlas whose names start with namePrefix, in name order,
// framesPerSecond a second, once, on the sprite of its object. Our copy of the library added the callbacks
// OnPerFrameCallback (each frame shown, from 0) and OnFinishCallback (after the last frame), and mFinishHide, which
// hides the object when the run ends. Each time the animation is enabled, and on Reset, the run starts again.
// Atlases are art that is not in the repo: without frames in its atlas, the animation runs a blank second of
// framesPerSecond frames.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public delegate void deleOnFinishCallback(UISpriteAnimation caller);
	public delegate void deleOnPerFrameCallback(UISpriteAnimation caller, int frame);

	public deleOnFinishCallback OnFinishCallback;
	public deleOnPerFrameCallback OnPerFrameCallback;
	public bool mFinishHide;
	public int framesPerSecond = 30;

	string mPrefix = "";
	List<string> mFrames = new List<string>();
	int mIndex = -1;
	float mDelta;
	bool mPlaying;

	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			mPrefix = value ?? "";
			RebuildSpriteList();
		}
	}

	int frameCount
	{
		get { return mFrames.Count > 0 ? mFrames.Count : Mathf.Max(1, framesPerSecond); }
	}

	UISprite sprite
	{
		get
		{
			UISprite[] sprites = GetComponents<UISprite>();
			return sprites.Length > 0 ? sprites[0] : null;
		}
	}

	void Start()
	{
		RebuildSpriteList();
	}

	void OnEnable()
	{
		Reset();
	}

	void Update()
	{
		if (!mPlaying) return;
		if (mIndex < 0)
		{
			Advance();
			return;
		}
		mDelta += Time.deltaTime;
		float rate = 1f / Mathf.Max(1, framesPerSecond);
		while (mPlaying && mDelta >= rate)
		{
			mDelta -= rate;
			Advance();
		}
	}

	void Advance()
	{
		if (++mIndex >= frameCount)
		{
			mPlaying = false;
			if (OnFinishCallback != null) OnFinishCallback(this);
			if (mFinishHide) gameObject.SetActive(false);
			return;
		}
		UISprite s = sprite;
		if (s != null && mIndex < mFrames.Count) s.spriteName = mFrames[mIndex];
		if (OnPerFrameCallback != null) OnPerFrameCallback(this, mIndex);
	}

	void RebuildSpriteList()
	{
		mFrames.Clear();
		UISprite s = sprite;
		if (s == null || s.atlas == null) return;
		foreach (UIAtlas.Sprite sp in s.atlas.spriteList)
		{
			if (sp.name.StartsWith(mPrefix)) mFrames.Add(sp.name);
		}
		mFrames.Sort(string.CompareOrdinal);
	}

	/// <summary>Plays the run again from the first frame.</summary>
	public void Reset()
	{
		mIndex = -1;
		mDelta = 0f;
		mPlaying = true;
	}
}

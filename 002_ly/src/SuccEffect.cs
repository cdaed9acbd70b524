/*
 * Plays the victory sequence as a chain of NGUI tween callbacks. The KO effect fades out after a
 * short delay. The first page then fades in together with its fire, word and star tweens, and when
 * that page's tween ends the reward page replaces it. Stars animate one after another, up to the
 * star level read at Start from the reward window. Sounds and camera shakes are fired from the
 * same callbacks, and a shake is skipped when there is no main interface or camera control.
 */
using UnityEngine;

public class SuccEffect : MonoBehaviour
{
    private GameObject mKoEffect;
    private GameObject mPage0;
    private GameObject mPage1;
    private GameObject mFireEffect;
    private GameObject mFire2Effect;
	private UISprite[] mStars;
	
	public float mKoTime = 1.67f;
	public float mPage0Time = 2.67f;
	public float mFireTime = 0.8f;
	public float mWord0DownTime = 0.2f;
	public float mStarTime = 0.9f;
	public float mWord1DownTime = 0.2f;
	
	//记录战斗结果
	private int star_level = 0;
	
	private AudioClip koSound;
	private AudioClip page0Sound;
	private AudioClip wordSound;
	private AudioClip fireSound;
	private AudioClip starSound;
	
	void Awake(){
		mPage0 = transform.FindChild ("ShengliEffect/Page0").gameObject;
		mPage1 = transform.FindChild ("JiangliEffect/Page1").gameObject;
        mKoEffect = transform.FindChild("KoEffect").gameObject;
        // Hides both pages and the KO effect, so nothing shows before Start begins the sequence.
        Reset();
	}
  
	// Use this for initialization
	void Start () {
		Reset();
		// Resets the time scale to normal so the tween timings below run at their stated lengths.
		Time.timeScale = 1.0f;
		
		koSound = Resources.Load("UI/Sound/succ/ko") as AudioClip;
		page0Sound = Resources.Load("UI/Sound/succ/page0") as AudioClip;
		wordSound = Resources.Load("UI/Sound/succ/word") as AudioClip;
		fireSound = Resources.Load("UI/Sound/succ/fire") as AudioClip;
		starSound = Resources.Load("UI/Sound/succ/star") as AudioClip;
		
        mKoEffect.SetActive(true);
		
		mFireEffect = mPage0.transform.FindChild("FireEffect").gameObject;	
		mFire2Effect = mPage0.transform.FindChild("Fire2Effect").gameObject;
		
		mStars = new UISprite[3];
		mStars[0] = ly.ui.UIManager.FindChildInHierarchy(mPage0.transform, "Star0").GetComponent<UISprite>();
		mStars[1] = ly.ui.UIManager.FindChildInHierarchy(mPage0.transform, "Star1").GetComponent<UISprite>();
		mStars[2] = ly.ui.UIManager.FindChildInHierarchy(mPage0.transform, "Star2").GetComponent<UISprite>();
		
        // The KO effect stays opaque for 0.5 seconds and then fades to zero over mKoTime. Its
        // start and end callbacks drive everything that follows.
        TweenAlpha tw = TweenAlpha.Begin(mKoEffect, mKoTime, 0.0f);
        tw.delay = 0.5f;
        tw.onStarted = OnKoEffectStart;
        tw.onFinished = OnKoEffectEnd;
		
		//星级数据
		ly.ui.UIInstRewardWindow win = ly.ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow") as ly.ui.UIInstRewardWindow;
		// star_level must be set before OnStarStart runs, because that method decides how many
		// stars to animate.
		star_level = win.StarLevel;
	}
	
	public void Reset(){
        mPage0.SetActive(false);
        mPage1.SetActive(false);
        mKoEffect.SetActive(false);
	}
	
	void OnKoEffectStart(UITweener tw){
		NGUITools.PlaySound(koSound);
		
		Main mainInterface = ly.Game.GetInstance().MainInterface;
		// The KO sound has already played by this point, so only the camera shake depends on the
		// main interface existing.
		if(mainInterface == null)
			return;
		
		CameraControl cc = mainInterface.GetCameraControl();
		if(cc == null)
			return;
		
		cc.ShakeZ();
	}
	
	void OnKoEffectEnd(UITweener tw){
		NGUITools.PlaySound(page0Sound);
		
		mPage0.SetActive(true);
		mPage1.SetActive(false);
		
		// These tweens all start together. Page0 fades in over mPage0Time, and the others finish
		// earlier and trigger their own callbacks.
		TweenAlpha tw0 = TweenAlpha.Begin(mPage0, mPage0Time, 1.0f);
		tw0.onFinished = OnPage0EffectEnd;
		
		// This scales the object to its current scale, so nothing visibly changes. It only serves
		// as a timer that fires OnWord0Down after mWord0DownTime plus 0.01 seconds.
		TweenScale tw1 = TweenScale.Begin(mFireEffect, 0.01f, mFireEffect.transform.localScale);
		tw1.delay = mWord0DownTime;
		tw1.onFinished = OnWord0Down;
		
		TweenAlpha tw2 = TweenAlpha.Begin(mFireEffect, mFireTime, 1.0f);
		tw2.onFinished = OnFireStart;
		
        TweenAlpha tw3 = TweenAlpha.Begin(mStars[0].gameObject, mStarTime, 1.0f);
        tw3.onFinished = OnStarStart;
	}
	
	void OnPage0EffectEnd(UITweener tw){
        ShowReward();

		// This is a scale tween to the current scale, used as a timer. OnWord1Down fires
		// mWord1DownTime after the reward page appears.
		TweenScale tw1 = TweenScale.Begin(mPage1, mWord1DownTime, mPage1.transform.localScale);
		tw1.onFinished = OnWord1Down;
	}

    public void ShowReward()
    {
        mPage0.SetActive(false);
        mPage1.SetActive(true);        
    }

	void OnWord1Down(UITweener tw){
		NGUITools.PlaySound(wordSound);
		CameraControl cc = ly.Game.GetInstance().MainInterface != null ? ly.Game.GetInstance().MainInterface.GetCameraControl() : null;
		if(cc != null)
			cc.ShakeZ();
	}
	
	void OnWord0Down(UITweener tw){
		NGUITools.PlaySound(wordSound);
	}
	
	
	void OnFireStart(UITweener tw){
		NGUITools.PlaySound(fireSound);
		
		// Turns on the second fire effect's sprite and its animation once the first fire has faded
		// in.
		mFire2Effect.GetComponentInChildren<UISpriteAnimation>().enabled = true;
		mFire2Effect.GetComponentInChildren<UISprite>().enabled = true;
	}
	
	void OnStarStart(UITweener tw){
        if(null != ly.Game.GetInstance().MainInterface && null != ly.Game.GetInstance().MainInterface.GetCameraControl())
        {
            ly.Game.GetInstance().MainInterface.GetCameraControl().ShakeZ();
        }
		
		// Restarts the star count. OnStarSpriteFinish then advances it one star at a time.
		starIdx = 0;
        int stars = star_level;
		if(stars > 0)
		{
			UISprite sp = mStars[0];
			if(sp != null){
				sp.enabled = true;
				UISpriteAnimation spa = sp.GetComponent<UISpriteAnimation>();
				spa.enabled = true;
				spa.OnFinishCallback = OnStarSpriteFinish;
				
				NGUITools.PlaySound(starSound);
			}
		}
	}
	
	private int starIdx = 0;
	/// <summary>
	/// Each finished star animation starts the next one. With star_level 2, star0 starts in
	/// OnStarStart. When it finishes, starIdx becomes 1, which is below 2, so star1 plays. When
	/// that finishes, starIdx becomes 2 and the chain stops.
	/// </summary>
	void OnStarSpriteFinish(UISpriteAnimation caller){
		starIdx ++;
        int stars = star_level;
        if(starIdx < stars){
			UISprite sp = mStars[starIdx];
			if(sp != null){
				sp.enabled = true;
				UISpriteAnimation spa = sp.GetComponent<UISpriteAnimation>();
				spa.enabled = true;
				spa.OnFinishCallback = OnStarSpriteFinish;
				
				NGUITools.PlaySound(starSound);
			}
		}
	}
}

/*
 * Runs the game's NGUI interface root and keeps it alive across scene loads: Awake and Start look
 * up its widgets and hidden templates by name, and Start also subscribes to counter, client,
 * player-info and tween events. Getters and CloneObject copy the hidden templates under the same
 * parent, so each copy inherits its layout and the caller owns it. The combo counter, skill-name
 * banner, MP warning, power-value roll and durability bar react to those events, and Update
 * advances the combo timer and durability bar every frame. The loading background, billboard,
 * black screen and wait screen are shown and hidden through coroutines that this component runs.
 * Handlers for the local player are added when its resources load and removed when it is
 * destroyed.
 */
using UnityEngine;

using System;
using System.Collections;

using ly.ui;

public class UIMain : MonoBehaviour
{
    private Camera mCam;
    private UIRoot mRoot;
    private UIManager mUIMgr;

    //data
    private string mUIPath = "UI/";

    //object
    private Transform mBackground = null;

    public UnityEngine.GameObject Background
    {
        // Only valid after Awake has found the "Background" child.
        get { return mBackground.gameObject; }
    }

    private Transform mLoadingbarTrans = null;
    private Transform mBlackScreen = null;
    private Transform mWaitScreen = null;
    private Transform mCriticDamageValue = null;
    private Transform mDamageValue = null;
    private Transform mDamageEffect = null;
    private Transform mDialog = null;
    private Transform mPlayerIcon = null;
    private Transform mMonsterInvasion = null;
    private Transform mAcceptTaskTrans = null;
    private Transform mFinishTaskTrans = null;
    private Transform mkComboAdditionRoot;

    private Transform UnmanageRoot { get { return mkUnmanageRoot; } }

    /// <summary>
    /// Parent for windows whose prefab carries "Camera/AttachUnmanageRoot" instead of an
    /// "AttachRoot".
    /// </summary>
    private Transform mkUnmanageRoot;

    public const float DamageAnimTime = 0.5F;

    public float DamageTimeMultiple = 1.0f;
	public float DamageDisappearTime = 0.5f;  //feel more comfortable when found after how many seconds the damage disappared

	public Camera MainCam
	{
        get { return mCam; }
	}

    public UIRoot Root
    {
        get { return mRoot; }
    }

	/// <summary>
	/// Every read instantiates a new copy that the caller must destroy. Setting parent keeps the
	/// world transform, so the local position, scale and rotation are copied afterwards to place
	/// the copy exactly where the hidden template sits.
	/// </summary>
	public GameObject DamageValue
	{
		get 
        {  
            GameObject obj = (GameObject)Instantiate(mDamageValue.gameObject);
			obj.transform.parent = mDamageValue.transform.parent;
			obj.transform.localPosition = mDamageValue.transform.localPosition;
			obj.transform.localScale = mDamageValue.transform.localScale;
			obj.transform.localRotation = mDamageValue.transform.localRotation;
			return obj;
        }
	}

    /// <summary>
    /// Same cloning as DamageValue; Start falls back to the normal damage template when no critic
    /// root exists, so this never clones a missing object because of that.
    /// </summary>
    public GameObject CriticDamageValue
    {
        get
        {
            GameObject obj = (GameObject)Instantiate(mCriticDamageValue.gameObject);
            obj.transform.parent =  mCriticDamageValue.transform.parent;
			obj.transform.localPosition = mCriticDamageValue.transform.localPosition;
            obj.transform.localScale = mCriticDamageValue.transform.localScale;
            obj.transform.localRotation = mCriticDamageValue.transform.localRotation;
            return obj;
        }
    }

	public GameObject DamageEffect
	{
		get 
        {
            GameObject obj = (GameObject)Instantiate(mDamageEffect.gameObject);
			obj.transform.parent = mDamageEffect.transform.parent;
			obj.transform.localPosition = mDamageEffect.transform.localPosition;
			obj.transform.localScale = mDamageEffect.transform.localScale;
			obj.transform.localRotation = mDamageEffect.transform.localRotation;
			return obj;
        }
	}

    public GameObject Dialog
    {
        get
        {
            GameObject obj = (GameObject)Instantiate(mDialog.gameObject);
            obj.transform.parent = mDialog.transform.parent;
            obj.transform.localPosition = mDialog.transform.localPosition;
            obj.transform.localScale = mDialog.transform.localScale;
            obj.transform.localRotation = mDialog.transform.localRotation;
            return obj;
        }
    }

    public GameObject PlayerIcon
    {
        get
        {
            GameObject obj = (GameObject)Instantiate(mPlayerIcon.gameObject);
            obj.transform.parent = mPlayerIcon.transform.parent;
            obj.transform.localPosition = mPlayerIcon.transform.localPosition;
            obj.transform.localScale = mPlayerIcon.transform.localScale;
            obj.transform.localRotation = mPlayerIcon.transform.localRotation;
            return obj;
        }
    }

    /// <summary>
    /// Unlike the damage and dialog getters, this and the two task effects below return the scene
    /// object itself, not a copy.
    /// </summary>
    public GameObject MonsterInvation
    {
        get
        {
            return mMonsterInvasion.gameObject;
        }
    }

    public GameObject AcceptTaskEffect
    {
        get
        {
            return mAcceptTaskTrans.gameObject;
        }
    }

    public GameObject FinishTaskEffect
    {
        get
        {
            return mFinishTaskTrans.gameObject;
        }
    }

    void Start()
    {
        // The returned instances are discarded; only the calls are needed here.
        ly.UIChatMgr.GetInstance();
        ly.UIHallMgr.GetInstance();
        ly.UIArenaMgr.GetInstance();

        mDamageValue = UIManager.FindChildInHierarchy(gameObject.transform, "DamageValueRoot");
		mCriticDamageValue = UIManager.FindChildInHierarchy(gameObject.transform, "CriticDamageValueRoot");

		// Falls back so CriticDamageValue still has a template to clone.
		if (mCriticDamageValue == null) {
			mCriticDamageValue = mDamageValue;
		}

		mDamageEffect = UIManager.FindChildInHierarchy(gameObject.transform, "DamageEffect");
        mDialog = UIManager.FindChildInHierarchy(gameObject.transform, "Dialog");
        mPlayerIcon = UIManager.FindChildInHierarchy(gameObject.transform, "PlayerIcon");
        mMonsterInvasion = UIManager.FindChildInHierarchy(gameObject.transform, "MonsterInvasion");

        // The chain of lookups assumes ComboRoot holds ComboNumRoot/Combo and ComboTimer; a
        // missing node throws here and leaves the rest of Start undone.
        mkComboRoot = UIManager.FindChildInHierarchy(gameObject.transform, "ComboRoot").gameObject;
        GameObject kComboRoot = mkComboRoot.transform.Find("ComboNumRoot").gameObject;
        mkCombo = UIManager.FindChildInHierarchy(kComboRoot.transform, "Combo").GetComponent<UILabel>();
        mkComboTweenScale = kComboRoot.GetComponent<TweenScale>();
        // Assignment replaces any other handler; when the pop-up scale ends, OnComboPlayStop plays
        // it backwards so the number shrinks again.
        mkComboTweenScale.onFinished = OnComboPlayStop;
        mkComboTimer = mkComboRoot.transform.Find("ComboTimer").GetComponent<UISlider>();

        //注册接受消息
        UINotifyMessageManager.GetInstance().RegisterAllMessage();

        // Hidden template cloned by HandleComboAdditionAdded for each combo bonus.
        mkComboAdditionRoot = gameObject.transform.Find("ComboAdditionRoot");
        mkComboAdditionRoot.gameObject.SetActive(false);

        Transform kAnchorTopRoot = UIManager.FindChildInHierarchy(gameObject.transform, "AnchorTop");

        mkPowerValueRoot = UIManager.FindChildInHierarchy(kAnchorTopRoot, "PowerValue").gameObject;
        mkPVSpriteEffect = mkPowerValueRoot.transform.Find("EffectRoot/SpriteEffect").GetComponent<UISpriteAnimation>();
        mkPVBackTween = mkPowerValueRoot.transform.Find("NumberPanel/SpriteFrame").GetComponent<UITweener>();
        mkPVNumTexTween = mkPowerValueRoot.transform.Find("NumberPanel/NumTexture").GetComponent<UITweener>();
        // Power display sequence: the number texture finishes sliding in, OnPVPosTweened waits 0.5
        // s and enables the rolling number, and when the roll ends OnPVDynamicNumFinished hides
        // the panel 0.5 s later.
        mkPVNumTexTween.onFinished += OnPVPosTweened;
        mkPVRollingNum = mkPowerValueRoot.transform.Find("PreviewCamera/RollingNum").GetComponent<RollingNumSequence>();
        // Kept disabled until the slide-in tween has finished.
        mkPVRollingNum.enabled = false;
        mkPVRollingNum.mkOnPlayEnd += OnPVDynamicNumFinished;
        mkPVRollingNum.Init();

        //初始状态下隐藏自己战力(游戏开始战力会变化，会先刷新reslit数量)
        ly.DBActor.GetInstance().OnPlayerInfoModifyCallback += OnPlayerInfoChanged;
        // OnGetPlayerInfo sets the baseline power silently, while OnPlayerInfoChanged animates
        // only increases.
        ly.DBActor.OnPlayerInfoCallback += OnGetPlayerInfo;

        mkPowerValueRoot.SetActive(false);

        // Both picked roots are hidden templates that ShowPickedEntityCount clones.
        mkPickedEntityRoot = transform.Find("PickedEntityRoot").gameObject;
        mkPickedEntityRoot.SetActive(false);
        mkPickedExperienceRoot = transform.Find("LTAnchor/PickedExperienceRoot").gameObject;
        mkPickedExperienceRoot.SetActive(false);
        // The add event shows and refreshes the combo, and the clear event hides it.
        ly.ComboCounter.GetInstance().RegisterEvent(ly.Counter.CounterEvent.CE_AddEnd, HandleAddCombo);
        ly.ComboCounter.GetInstance().RegisterEvent(ly.Counter.CounterEvent.CE_ClearEnd, HandleClearCombo);

        mkSkillNameTexture = UIManager.FindChildInHierarchy(gameObject.transform, "SkillName").GetComponent<UITexture>();
        mkSkillNameDelayActive = mkSkillNameTexture.GetComponent<ObjectDelayActiveComponent>();
        mkSkillNameTweenScale = mkSkillNameTexture.GetComponent<TweenScale>();
        // Reuses the combo handler, so the skill name also scales back after growing.
        mkSkillNameTweenScale.onFinished = OnComboPlayStop;
        ly.ClientEventMgr.GetInstance().SubscribeClientEvent(ly.ClientEvent.CE_CAST_SELFSKILL, HandleSelfSkillCast);

        mkMPNotEnough = UIManager.FindChildInHierarchy(gameObject.transform, "MPNotEnough").gameObject;
        mkLabelMpNotEnough = mkMPNotEnough.transform.Find("Label").GetComponent<UILabel>();
        mkMPNotEnoughScale = mkMPNotEnough.GetComponent<TweenScale>();
        mkMPNotEnough.SetActive(false);
        mkMPNotEnoughScale.enabled = false;
        // The warning hides itself as soon as its scale tween ends.
        mkMPNotEnoughScale.onFinished += OnMPNotEnoughScaleEnd;


        // Each clip is null if the resource is missing or is not an AudioClip.
        UnityEngine.Object tmp = Resources.Load("UI/Sound/openUI");
        OpenSound = tmp as AudioClip; 
        tmp = null;

        tmp = Resources.Load("UI/Sound/choujiang");
        RaffleSound = tmp as AudioClip; 
        tmp = null;

        tmp = Resources.Load("UI/Sound/baoshixiangqian");
        DiamondMountSound = tmp as AudioClip; 
        tmp = null;

        tmp = Resources.Load("UI/Sound/win");
        WinSound = tmp as AudioClip;
        tmp = null;

        tmp = Resources.Load("UI/Sound/lose");
        LoseSound = tmp as AudioClip; 
        tmp = null;

        duraSlider = UIManager.FindChildInHierarchy(gameObject.transform, "SliderDura").GetComponent<UISlider>();
        duraPanel = UIManager.FindChildInHierarchy(gameObject.transform, "DuraPanel");

		// Local-player handlers can only be attached once its actor resources exist, so they are
		// hooked from this event.
		ly.ClientEventMgr.GetInstance().SubscribeClientEvent(ly.ClientEvent.CE_ACTOR_RES_LOADED, HandleActorResLoaded);
    }

    void Update()
    {
        // Both updates return at once when their widget is inactive.
        UpdateDuraBar();
        UpdateComboTimer();
    }

    private void UpdateComboTimer()
    {
        if (!mkComboRoot.activeSelf)
        {
            return;
        }

        float fCurrentValue = mkComboTimer.sliderValue;
        // Drains half the bar per second: HandleAddCombo refills it to 1.0, so it empties after 2
        // s (at a 0.02 s frame it drops 0.01). Reaching zero does not hide the combo; only the
        // clear event does.
        fCurrentValue -= Time.deltaTime * 0.5f;

        if (fCurrentValue < 0.0f)
        {
            fCurrentValue = 0.0f;
        }

        mkComboTimer.sliderValue = fCurrentValue;
    }

    private Texture LoadingBackground;

    public AudioClip OpenSound;
    public AudioClip RaffleSound;
    public AudioClip DiamondMountSound;
    public AudioClip WinSound;
    public AudioClip LoseSound;
    private UISlider duraSlider;
    private Transform duraPanel;
    private float dura;
    private float dura_left_time;
    private UISlider mLoadingSlider;
	private UIPanel mBackgroundPanel;
    private UILabel mLoadingTip;

    private GameObject mkComboRoot;
    private UILabel mkCombo;
    private TweenScale mkComboTweenScale;
    private UISlider mkComboTimer;

    void Awake()
    {
        Texture tex = Resources.Load("UI/Textures/loadingbk") as Texture;
        LoadingBackground = tex as Texture;

        // Registers this component with the manager, which other code reaches it through.
        mUIMgr = UIManager.GetInstance();
        mUIMgr.UIMain = this;

        mBlackScreen = UIManager.FindChildInHierarchy(gameObject.transform, "BlackScreen");
        mWaitScreen = UIManager.FindChildInHierarchy(gameObject.transform, "WaitScreen");

        mBackground = UIManager.FindChildInHierarchy(gameObject.transform, "Background");
        mLoadingbarTrans = UIManager.FindChildInHierarchy(mBackground, "Progress Bar");
        mLoadingSlider = mLoadingbarTrans.GetComponent<UISlider>();
        mAcceptTaskTrans = UIManager.FindChildInHierarchy(gameObject.transform, "AcceptTask");
        mFinishTaskTrans = UIManager.FindChildInHierarchy(gameObject.transform, "FinishTask");

        mkUnmanageRoot = UIManager.FindChildInHierarchy(gameObject.transform, "UnmanageRoot");

        // ShowLoadingBK calls Refresh on this panel, so one is added when the prefab lacks it.
        mBackgroundPanel = mBackground.GetComponent<UIPanel>();
        if (mBackgroundPanel == null)
        {
            mBackgroundPanel = mBackground.gameObject.AddComponent<UIPanel>();
        }

        // Optional; SetLoadingTip needs it to exist.
        Transform objTip = UIManager.FindChildInHierarchy(gameObject.transform, "Tip");
        if (objTip != null)
        {
            mLoadingTip = objTip.GetComponent<UILabel>();
        }

        int fLayer = gameObject.layer;
        UICamera c = UICamera.FindCameraForLayer(fLayer);
        // Prefers the NGUI UICamera that renders this layer and otherwise takes any camera whose
        // mask covers it; SetObjectToScreenPos and window attachment use the result.
        mCam = c != null ? c.cachedCamera : NGUITools.FindCameraForLayer(fLayer);

        mRoot = GetComponent<UIRoot>();

        // The UI root survives scene changes, so its subscriptions and coroutines keep running
        // across them.
        DontDestroyOnLoad(gameObject);
    }


    public UnityEngine.GameObject CreateWindowFromPrefab(string wndName)
    {
        // Returns null when no prefab exists at "UI/" + wndName.
        UnityEngine.Object objPrefab = Resources.Load(mUIPath + wndName);
        if (objPrefab == null) return null;

        GameObject go = (GameObject)Instantiate(objPrefab);
        objPrefab = null;

        if (go == null) return null;

        // Only the anchor subtree is kept: it is reparented under the UI camera first, so
        // deactivating and destroying the rest of the instance leaves it intact.
        Transform kAttachRoot = UIManager.FindChildInHierarchy(go.transform, "AttachRoot");
        if (kAttachRoot != null)
        {
            AttachWindowObjectToRoot(kAttachRoot, mCam.transform);
            go.SetActive(false);
            Main.DestroyObjImmediate(go);
            return kAttachRoot.gameObject;
        }
        else
        {
            // Second form of prefab, looked up only at this exact path rather than anywhere in the
            // hierarchy, and attached under the unmanaged root.
            kAttachRoot = go.transform.Find("Camera/AttachUnmanageRoot");
            if (kAttachRoot != null)
            {
                AttachWindowObjectToRoot(kAttachRoot, UnmanageRoot);
                go.SetActive(false);
                Main.DestroyObjImmediate(go);
                return kAttachRoot.gameObject;
            }
        }

        // A prefab with neither anchor is discarded and the caller gets null.
        go.SetActive(false);
        Main.DestroyObjImmediate(go);

        return null;
    }

    private void AttachWindowObjectToRoot(Transform kAnchor, Transform kRoot)
    {
        // Reparenting keeps the world scale, which is why the local scale is reset to one
        // afterwards. The layer is set on the anchor object only, not on its children.
        kAnchor.parent = kRoot;
        kAnchor.gameObject.layer = kRoot.gameObject.layer;
        kAnchor.transform.localScale = Vector3.one;
    }

    public void DestroyWindow(GameObject obj)
    {
        if (obj != null)
        {
            obj.SetActive(false);
            Main.DestroyObjImmediate(obj);
        }
    }

    public void ClearAllChildWindow(Transform trans)
    {
        // The count is taken once and child 0 is always removed. In play mode Destroy is deferred
        // to the end of the frame, so the child is first detached; otherwise GetChild(0) would
        // keep returning it.
        int childCount = trans.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = trans.GetChild(0);

            if (Application.isPlaying)
            {
                child.parent = null;
                Destroy(child.gameObject);
            }
            else
            {
                DestroyImmediate(child.gameObject);
            }
        }
    }

    private bool mBackgroundIsShow = false;
    private Coroutine mHideLoadingBKCoroutine = null;

    public bool BackgroundIsShow
    {
        get { return mBackgroundIsShow; }
    }

    /// <summary>
    /// Acts only when the requested state differs from mBackgroundIsShow, so repeated calls do
    /// nothing.
    /// </summary>
    public void ShowLoadingBK(bool isShow)
    {
        if (isShow)
        {
            if (!mBackgroundIsShow)
            {
                mBackgroundIsShow = true;

                // Cancels a pending delayed hide so that it cannot close the background that is
                // being shown now.
                if (mHideLoadingBKCoroutine != null)
                {
                    StopCoroutine(mHideLoadingBKCoroutine);
                    mHideLoadingBKCoroutine = null;
                }

                mLoadingSlider.sliderValue = 0.0F;
                Background.SetActive(true);
                // Refreshes the panel so its depth is recalculated after reactivation.
                mBackgroundPanel.Refresh();  //刷新深度

                ShowBillboard(isShow);
            }
        }
        else
        {
            if (mBackgroundIsShow)
            {
                mBackgroundIsShow = false;

                // The bar is filled first; the background and billboard go away 1 second later
                // through WaitForShowBillboard.
                mLoadingSlider.sliderValue = 1.0F;
                mHideLoadingBKCoroutine = StartCoroutine(WaitForShowBillboard(false, 1));
            }
        }
    }

    /// <summary>
    /// 延迟关掉公告板
    /// 公告板图片需要渐变
    /// </summary>
    IEnumerator WaitForShowBillboard(bool bShow, float fTime)
    {
        yield return new WaitForSeconds(fTime);
        Background.SetActive(bShow);
        ShowBillboard(bShow);
    }

    public void ShowBillboard(bool bShowBillboard)
    {
        // Showing creates the billboard window if needed before calling Show; hiding destroys it
        // rather than just hiding it.
        ly.ui.UIManager kUIMgr = ly.ui.UIManager.GetInstance();
        if (kUIMgr == null)
        {
            return;
        }

        ly.ui.UIBillboardWindow kBillBoardWnd = kUIMgr.GetWindow<ly.ui.UIBillboardWindow>();

        if (bShowBillboard)
        {
            if (kBillBoardWnd == null)
            {
                kBillBoardWnd = kUIMgr.CreateWindow<ly.ui.UIBillboardWindow>();
            }

            kBillBoardWnd.Show();
        }
        else
        {
            if (kBillBoardWnd != null)
            {
                kUIMgr.DestroyWindow<ly.ui.UIBillboardWindow>();
            }
        }
    }

    /// <summary>
    /// The object is destroyed after the given number of seconds, and onUIObjectDelayDestroy is
    /// called first.
    /// </summary>
    public void DestroyObjectDelayer(GameObject obj, float time)
    {
        StartCoroutine(WaitForDestroy(obj, time));
    }

    public void CallBackDelayer(float fTime, DelayCallback kCallback, System.Object kArgs)
    {
        StartCoroutine(WaitForCallback(fTime, kCallback, kArgs));
    }

    public delegate void DelayCallback(System.Object kObject);
    IEnumerator WaitForCallback(float fTime, DelayCallback kCallback, System.Object kArgs)
    {
        yield return new WaitForSeconds(fTime);
        // A null callback just lets the delay pass with no effect.
        if (kCallback != null)
        {
            kCallback(kArgs);
        }
    }

    IEnumerator WaitForShow(GameObject obj, bool isShow, float time)
    {
        yield return new WaitForSeconds(time);

        // Unity's overloaded null check is also true for an object destroyed during the wait.
        if (obj != null)
        {
            obj.SetActive(isShow);
        }
        else
        {
            Debug.LogError("UI object has benn destroyed.");
        }
    }

    IEnumerator WaitForDestroy(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        // Listeners run before Destroy, so they still see a live object.
        if (onUIObjectDelayDestroy != null)
        {
            onUIObjectDelayDestroy(obj);
        }
        Destroy(obj);
    }

    /// <summary>
    /// While the background is hidden the bar is forced full. The double is cast to float, and the
    /// value is expected in the slider's 0 to 1 range.
    /// </summary>
    public void UpdateLoadingBar(double process)
    {
        if (mBackgroundIsShow)
        {
            mLoadingSlider.sliderValue = (float)process;
        }
        else
        {
            mLoadingSlider.sliderValue = 1.0F;
        }
    }

    public float GetLoadingBarValue()
    {
        return mLoadingSlider.sliderValue;
    }

    public void SetLoadingTip(String text)
    {
        // Needs the optional "Tip" label found in Awake.
        mLoadingTip.text = text;
    }

    /// <summary>
    /// The bar starts full and UpdateDuraBar drains it over the given time in seconds.
    /// </summary>
    public void ShowDuraBar(float time)
    {
        duraPanel.gameObject.SetActive(true);
        duraSlider.sliderValue = 1;
        dura = time;
        dura_left_time = time;
    }

    public void HideDuraBar()
    {
        duraPanel.gameObject.SetActive(false);
    }

    public void UpdateDuraBar()
    {
        if (!duraPanel.gameObject.activeSelf)
        {
            return;
        }

        dura_left_time -= Time.deltaTime;
        // The fraction of time left, floored at 0: with time 4, after 1 s the bar shows 0.75. A
        // zero time gives a negative infinity here, which Max turns into 0. The bar stays visible
        // at 0 until HideDuraBar is called.
        float alpha = Mathf.Max(dura_left_time / dura, 0);
        duraSlider.sliderValue = alpha;
    }

    #region coroutine
    public void ShowBlackScreen(bool isShow, float delayHideTime = 0f)
    {
        GameObject blackScreenObj = mBlackScreen.gameObject;

        if (isShow)
        {
            // An active screen returns early, so a second call does not restart the fade.
            if (blackScreenObj.activeSelf)
            {
                return;
            }

            // Fades alpha from 1 to 0 over 1 second, and the coroutine deactivates the screen once
            // that second has passed.
            TweenAlpha tween = TweenAlpha.Begin(blackScreenObj, 1f, 0f);
            tween.from = 1f;
            tween.method = UITweener.Method.EaseIn;
            blackScreenObj.SetActive(true);
            StartCoroutine(WaitForShow(blackScreenObj, false, 1f));
        }
        else
        {
            blackScreenObj.SetActive(false);
        }
    }

    /// <summary>
    /// 类似于网页里无法访问的界面
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowWaitScreen(bool isShow)
    {
        GameObject waitScreenObj = mWaitScreen.gameObject;

        if (isShow)
        {
            if (waitScreenObj.activeSelf)
            {
                return;
            }

            waitScreenObj.SetActive(isShow);
            // The wait screen closes itself after 5 seconds even if no one hides it.
            StartCoroutine(WaitForShow(waitScreenObj, false, 5f));
        }
        else
        {
            waitScreenObj.SetActive(false);
        }
    }

    public void ShowUIObjEx(GameObject obj, bool isShow, float time = 0f)
    {
        // The helper component is added on first use and reused after that.
        ShowWindowComponent showWindowComponent = GetComponent<ShowWindowComponent>();

        if (showWindowComponent == null)
        {
            showWindowComponent = gameObject.AddComponent<ShowWindowComponent>();
        }

        if (isShow)
        {
            // Any pending delayed change for this object is stopped first; the object is then
            // changed only when its state differs from the requested one, either at once or after
            // time seconds.
            showWindowComponent.Stop(obj);
            if (!obj.activeSelf)
            {
                if (time > 0)
                {
                    showWindowComponent.Show(obj, isShow, time);
                }
                else
                {
                    obj.SetActive(isShow);
                }
            }
        }
        else
        {
            showWindowComponent.Stop(obj);
            if (obj.activeSelf)
            {
                if (time > 0)
                {
                    showWindowComponent.Show(obj, isShow, time);
                }
                else
                {
                    obj.SetActive(isShow);
                }
            }
        }
    }

    public void ShowUIObjectNextFrame(GameObject obj, bool isShow)
    {
        StartCoroutine(SetObjectActiveNextFrame(obj, isShow, null));
    }

    public delegate void ObjectActiveCallBack(GameObject obj);
    public delegate void OnUIObjectDelayDestroy(UnityEngine.GameObject obj);
    public OnUIObjectDelayDestroy onUIObjectDelayDestroy;
    public void ShowUIObjectNextFrame(GameObject obj, bool isShow, ObjectActiveCallBack callBack)
    {
        StartCoroutine(SetObjectActiveNextFrame(obj, isShow, callBack));
    }

    IEnumerator SetObjectActiveNextFrame(GameObject obj, bool isActive, ObjectActiveCallBack callBack)
    {
        // Waits exactly one frame before changing the object, and then calls the callback only if
        // the object still exists.
        yield return null;

        if (obj != null)
        {
            obj.SetActive(isActive);

            if (callBack != null)
            {
                callBack(obj);
            }
        }
    }
    #endregion coroutine

    //创建UIObj
    public static GameObject InstUIObject(GameObject obj)
    {
        // Static form of the template cloning used by the getters: the same parent, with the local
        // transform copied after reparenting.
        GameObject uiObj = (GameObject)Instantiate(obj);
        uiObj.transform.parent = obj.transform.parent;
        uiObj.transform.localScale = obj.transform.localScale;
        uiObj.transform.localPosition = obj.transform.localPosition;
        uiObj.transform.localRotation = obj.transform.localRotation;
        return uiObj;
    }

    void HandleAddCombo(System.Object kArgs)
    {
        if (!mkComboRoot.activeSelf)
        {
            mkComboRoot.SetActive(true);
        }

        // Shows the counter's current total rather than counting itself.
        mkCombo.text = ly.ComboCounter.GetInstance().Count.ToString();

        mkComboRoot.gameObject.transform.localScale = Vector3.one;

        // Reset restarts the pop-up from its start value even if the previous one is still
        // playing; the timer bar is refilled so UpdateComboTimer drains it again from full.
        mkComboTweenScale.Reset();
        mkComboTweenScale.Play(true);

        mkComboTimer.sliderValue = 1.0f;
    }

    void OnComboPlayStop(UITweener tween)
    {
        // Plays the finished tween in reverse, undoing the scale it just applied.
        tween.Play(false);
    }

    void HandleClearCombo(System.Object kArgs)
    {
        mkComboRoot.SetActive(false);
    }

    void HandleSelfSkillCast(ly.CEventBaseArgs kArgs)
    {
        ly.CEventSkillActionArgs args = kArgs as ly.CEventSkillActionArgs;

        // The event argument carries the skill id, which is cast to uint to look up the player's
        // own skill.
        ly.Skill kSkill = ly.SkillManager.GetInstance().GetSelfInitiSkill((uint)args.arg);

        // Only skills with a name texture show the banner; the MP warning below is hidden for
        // every cast.
        if (kSkill != null && kSkill.mkSkillData.SkillNameTex != string.Empty)
        {
            ly.DBSkill.SkillData kData = kSkill.mkSkillData;
            ly.ItemManager.GetInstance().GetItemIcon(mkSkillNameTexture, kSkill.mkSkillData.SkillNameTex);

            //技能需要延时
            mkSkillNameDelayActive.Reset();
            // The banner stays at least 2 s, or 0.5 s past the action's end time: an end time of
            // 3.0 gives 3.5, and 1.0 gives 2.0.
            mkSkillNameDelayActive.DelayTime = Mathf.Max(2.0f, kSkill.GetAction(args.miActionIdx).mkActionData.EndTime + 0.5f);

            // The texture size sets the base scale, and the tween grows it by half, so a 200×50
            // name scales to 300×75.
            mkSkillNameTweenScale.gameObject.transform.localScale = new Vector3(kData.TexWidth, kData.TexHeight, 1.0f);

            mkSkillNameTweenScale.from = mkSkillNameTweenScale.gameObject.transform.localScale;
            mkSkillNameTweenScale.to = new Vector3(kData.TexWidth * 1.5f, kData.TexHeight * 1.5f, 1.0f);

            mkSkillNameTweenScale.Reset();
            mkSkillNameTweenScale.Play(true);
        }

        if (mkMPNotEnough.activeSelf)
        {
            mkMPNotEnough.SetActive(false);
        }
    }

    void HandleMpNotEnough(System.Object kArgs)
    {
        ly.Skill.SkillAction kAction = kArgs as ly.Skill.SkillAction;

        if (kAction == null)
        {
            return;
        }

        // The same widget shows one of two messages, each built from the skill name: one when the
        // action is on cooldown, and otherwise one for a lack of the skill's resource.
        if (kAction.IsInCD())
        {
            if (!mkMPNotEnough.activeSelf)
            {
                mkMPNotEnough.SetActive(true);
            }

            mkLabelMpNotEnough.text = string.Format("{0}冷却中", kAction.mkActionData.mkSkillInfo.mstrName);
            // Reset restarts the scale from the beginning, so repeated failures retrigger the
            // pop-up.
            mkMPNotEnoughScale.Reset();
            mkMPNotEnoughScale.Play(true);
        }
        else
        {
            if (!mkMPNotEnough.activeSelf)
            {
                mkMPNotEnough.SetActive(true);
            }

            mkLabelMpNotEnough.text = string.Format("{0}怒气不足", kAction.mkActionData.mkSkillInfo.mstrName);
            mkMPNotEnoughScale.Reset();
            mkMPNotEnoughScale.Play(true);
        }
    }

    void OnMPNotEnoughScaleEnd(UITweener kTweener)
    {
        mkMPNotEnough.SetActive(false);
    }

    private GameObject mkPowerValueRoot;
    private UISpriteAnimation mkPVSpriteEffect;
    private UITweener mkPVBackTween;
    private UITweener mkPVNumTexTween;
    private RollingNumSequence mkPVRollingNum;
    private int miCurretPowerValue = 0;

    private UITexture mkSkillNameTexture;
    private ObjectDelayActiveComponent mkSkillNameDelayActive;
    private TweenScale mkSkillNameTweenScale;

    private GameObject mkMPNotEnough;
    private UILabel mkLabelMpNotEnough;
    private TweenScale mkMPNotEnoughScale;

    private GameObject mkPickedEntityRoot;
    private GameObject mkPickedExperienceRoot;

    private void OnDestroy()
    {
        // Removes the counter, client-event, power-tween and player-info handlers added in Start;
        // the singletons would otherwise keep calling into this destroyed object.
        ly.ComboCounter.GetInstance().UnRegisterEvent(ly.Counter.CounterEvent.CE_AddEnd, HandleAddCombo);
        ly.ComboCounter.GetInstance().UnRegisterEvent(ly.Counter.CounterEvent.CE_ClearEnd, HandleClearCombo);
        ly.ClientEventMgr.GetInstance().UnsubscribeClientEvent(ly.ClientEvent.CE_CAST_SELFSKILL, HandleSelfSkillCast);

        mkPVNumTexTween.onFinished -= OnPVPosTweened;
        mkPVRollingNum.mkOnPlayEnd -= OnPVDynamicNumFinished;

        ly.DBActor.GetInstance().OnPlayerInfoModifyCallback -= OnPlayerInfoChanged;
        ly.DBActor.OnPlayerInfoCallback -= OnGetPlayerInfo;

        ly.ClientEventMgr.GetInstance().UnsubscribeClientEvent(ly.ClientEvent.CE_ACTOR_RES_LOADED, HandleActorResLoaded);
    }

    private void OnGetPlayerInfo()
    {
        // Sets the baseline without animation, so the first real change is compared with this
        // value.
        miCurretPowerValue = ly.DBActor.LocalActorInfo.power_value;
        mkPVRollingNum.SetNewValue(miCurretPowerValue, false);
    }

    private void OnPlayerInfoChanged()
    {
        // 宠物技能界面战力特殊显示
        ly.ui.UIManager kUIMgr = ly.ui.UIManager.GetInstance();
        // While the pet skill window is visible the method returns before UpdatePowerValue runs,
        // so the stored power keeps its old value and the next change is compared with that older
        // number.
        ly.ui.UIBaseWindow kPetSkillWindow = kUIMgr.GetWindow("UIPetSkillWindow");
        if (kPetSkillWindow != null && kPetSkillWindow.IsShow)
        {
            return;
        }

        uint uiGuideProcess = ly.GuideManager.GetInstance().GuideProcess;

        // The value before the update, used as the start point of the roll.
        int iCurPowerValueSnap = miCurretPowerValue;

        // UpdatePowerValue runs first, so the stored power is refreshed even when the map or guide
        // conditions fail. The display shows only for an increase, in the main map, once the guide
        // id is past 301.
        bool isUpdatePowerValue = UpdatePowerValue() && ly.Game.GetInstance().IsInMainmap() && ly.GuideManager.GetInstance().GuideCurID > 301;

        // 3步引导显示个人战力，节奏需控制，之后关闭逻辑回到之前
        // 前提是战力值发生变化，否则不显示
        if (isUpdatePowerValue)
        {
            // If the panel is hidden, it is opened at the old value and its slide-in tweens are
            // restarted; the roll to the new value then starts after them.
            if (!mkPowerValueRoot.activeSelf)
            {
                mkPowerValueRoot.SetActive(true);
                mkPVSpriteEffect.Reset();
                mkPVRollingNum.SetNewValue(iCurPowerValueSnap, false);
                mkPVBackTween.Reset();
                mkPVBackTween.Play(true);
                mkPVNumTexTween.Reset();
                mkPVNumTexTween.Play(true);
            }

            mkPVRollingNum.SetNewValue(miCurretPowerValue, true);
            int strLen = miCurretPowerValue.ToString().Length;
            if (strLen > 0)
            {
                // Digit count over four sets the roll speed: a power of 12345 has 5 digits, which
                // gives 1.25.
                mkPVRollingNum.mfSpeedScale = strLen / 4.0f;
            }
            else
            {
                mkPVRollingNum.mfSpeedScale = 1.0f;
            }

            // Stopping by name works because the hide coroutine is also started by name. It keeps
            // the panel open while a new roll plays.
            base.StopCoroutine("DelayDisablePowerValue");
        }
    }

    /// <summary>
    /// 返回是否增加了战力
    /// </summary>
    /// <returns></returns>
    private bool UpdatePowerValue()
    {
        int iCurPowerValue = ly.DBActor.LocalActorInfo.power_value;
        // True only for a strict rise. A drop still updates the stored value: 1000 to 1200 returns
        // true, and 1200 to 1100 returns false and stores 1100.
        bool isPowerUp = iCurPowerValue > miCurretPowerValue;
        miCurretPowerValue = iCurPowerValue;
        return isPowerUp;
    }

    private void OnPVPosTweened(UITweener kCaller)
    {
        // Pauses the roll and resumes it 0.5 s later through Wait2RollNum.
        mkPVRollingNum.enabled = false;
        StartCoroutine(Wait2RollNum());
    }

    private void OnPVDynamicNumFinished(RollingNumSequence kCaller)
    {
        // Started by name so OnPlayerInfoChanged can cancel it when power rises again.
        StartCoroutine("DelayDisablePowerValue");
    }

    IEnumerator Wait2RollNum()
    {
        yield return new WaitForSeconds(0.5f);
        mkPVRollingNum.enabled = true;
    }

    IEnumerator DelayDisablePowerValue()
    {
        yield return new WaitForSeconds(0.5f);
        if (mkPowerValueRoot != null)
        {
            mkPowerValueRoot.SetActive(false);
        }
    }

    /// <summary>
    /// 当Actor的资源都加载好的时候，作为HUD的一些初始化操作
    /// </summary>
    /// <param name="kArgs"></param>
    private void HandleActorResLoaded(ly.CEventBaseArgs kArgs)
    {
        ly.CEventActorArgs objArgs = kArgs as ly.CEventActorArgs;
        LocalPlayer kLocalPlayer = objArgs.Act as LocalPlayer;

        // Other actors are ignored; these handlers are removed again in OnLocalplayerDestroy.
        if (kLocalPlayer != null)
        {
            kLocalPlayer.mkComboCtrl.mkEventCtrl.SubscribeEvent(ly.ComboCtrl.ComboEvent.CE_AddCombo, HandleComboAdditionAdded);
            kLocalPlayer.AttackCtrl.mkEventCtrl.SubscribeEvent(ly.AttackCtrl.AttackEvent.AE_SkillCostMpNotEnough, HandleMpNotEnough);
            kLocalPlayer.SubscribeActorEvent(Actor.ActorEvent.AE_Destroy, OnLocalplayerDestroy);
            kLocalPlayer.AuraCtrl.mkEventCtrl.SubscribeEvent(ly.AuraCtrl.AuraEvent.AE_Add, OnAddAura);
            kLocalPlayer.AuraCtrl.mkEventCtrl.SubscribeEvent(ly.AuraCtrl.AuraEvent.AE_Remove, OnDelAura);
        }
    }

    private void OnLocalplayerDestroy(ly.CEventBaseArgs kArgs)
    {
        ly.CEventActorArgs objArgs = kArgs as ly.CEventActorArgs;
        LocalPlayer kLocalPlayer = objArgs.Act as LocalPlayer;

        if (kLocalPlayer != null)
        {
            // Mirrors the subscriptions from HandleActorResLoaded, including this handler's own.
            kLocalPlayer.mkComboCtrl.mkEventCtrl.UnSubscribeEvent(ly.ComboCtrl.ComboEvent.CE_AddCombo, HandleComboAdditionAdded);
            kLocalPlayer.AttackCtrl.mkEventCtrl.UnSubscribeEvent(ly.AttackCtrl.AttackEvent.AE_SkillCostMpNotEnough, HandleMpNotEnough);
            kLocalPlayer.UnsubscribeActorEvent(Actor.ActorEvent.AE_Destroy, OnLocalplayerDestroy);
            kLocalPlayer.AuraCtrl.mkEventCtrl.UnSubscribeEvent(ly.AuraCtrl.AuraEvent.AE_Add, OnAddAura);
            kLocalPlayer.AuraCtrl.mkEventCtrl.UnSubscribeEvent(ly.AuraCtrl.AuraEvent.AE_Remove, OnDelAura);
        }
    }

    /// <summary>
    /// 显示连击加成
    /// </summary>
    /// <param name="kArgs"></param>
    private void HandleComboAdditionAdded(System.Object kArgs)
    {
        Actor kLocalPlayer = ly.Game.GetInstance().GetLocalPlayer();

        // The height offset below needs the move component, so the bonus is skipped without one.
        if (kLocalPlayer == null || kLocalPlayer.MoveImplement == null)
        {
            return;
        }

        ly.DBAuraSev.DBAuraInfo kAuraInfo = kArgs as ly.DBAuraSev.DBAuraInfo;

        GameObject kAdditionObj = CloneObject(mkComboAdditionRoot.gameObject);
        kAdditionObj.SetActive(true);

        UILabel kAdditionLabel = kAdditionObj.transform.Find("MoveRoot/ComboAddition").GetComponent<UILabel>();
        // Shows the first aura parameter, truncated to an unsigned integer.
        kAdditionLabel.text = ((uint)kAuraInfo.param_value[0]).ToString();

        Vector3 kCharPos = kLocalPlayer.transform.position;
        // Places the label 1.3 character heights above the player's feet: a height of 2 puts it
        // 2.6 units up.
        kCharPos.y += kLocalPlayer.MoveImplement.CharacterHeight * 1.3f;

        kAdditionObj.SetActive(true);
        SetObjectToScreenPos(kAdditionObj, kCharPos);
    }

    private GameObject CloneObject(GameObject kTemplate)
    {
        Transform kTramsform = kTemplate.transform;

        // The clone shares the template's parent and local layout, and it starts with the
        // template's active state, which callers then change.
        GameObject kCloneObj = (Instantiate(kTemplate.gameObject) as GameObject);
        kCloneObj.transform.parent = kTramsform.parent;
        kCloneObj.transform.localPosition = kTramsform.localPosition;
        kCloneObj.transform.localScale = kTramsform.localScale;
        kCloneObj.transform.localRotation = kTramsform.localRotation;

        return kCloneObj;
    }

    private void SetObjectToScreenPos(GameObject kTargetObj, Vector3 kWorldPos)
    {
        // Projects through the game camera to screen space and back through the UI camera, which
        // makes the widget overlap the world point.
        Vector3 vLocalScreenPos = ly.Game.GetInstance().MainInterface.GetCamera().WorldToScreenPoint(kWorldPos);
        Vector3 vNGUICameraPos = MainCam.ScreenToWorldPoint(vLocalScreenPos);
        kTargetObj.transform.position = vNGUICameraPos;
        Vector3 kLocalPosition = kTargetObj.transform.localPosition;
        // The depth from the projection is dropped so the widget lies on its parent's UI plane.
        kLocalPosition.z = 0;
        kTargetObj.transform.localPosition = kLocalPosition;
    }

    private void HandleComboAdditionClear(System.Object kArgs)
    {
    }

    /// <summary>
    /// 防御姿态
    /// </summary>
    /// <param name="kArgs"></param>
    private void OnAddAura(System.Object kArgs)
    {
        ly.DBAuraSev.DBAuraInfo kAura = kArgs as ly.DBAuraSev.DBAuraInfo;

        // Only the defence-pose aura drives the durability bar, and its life_time becomes the
        // countdown in seconds.
        if (kAura == null || kAura.effect_type != zenvodor.app.unit.EffectType.EFFECT_TYPE_DEFENCE_POSE)
        {
            return;
        }

        ShowDuraBar((float)kAura.life_time);
    }

    private void OnDelAura(System.Object kArgs)
    {

        ly.DBAuraSev.DBAuraInfo kAura = kArgs as ly.DBAuraSev.DBAuraInfo;

        // Only removing the defence-pose aura hides the bar.
        if (kAura == null || kAura.effect_type != zenvodor.app.unit.EffectType.EFFECT_TYPE_DEFENCE_POSE)
        {
            return;
        }

        HideDuraBar();
    }

    /// <summary>
    /// Sprite names indexed by the numeric value of the drop type, so index 0 has no sprite.
    /// </summary>
    private static readonly string[] SPickedInfo = { string.Empty, 
                                                   "drop_exp",
                                                   "drop_silver",
                                                   "drop_honor",
                                                   "drop_team_exp",
                                                   "drop_star_stone",
                                                   "drop_team_honor"};

    /// <summary>
    /// Show money updated info
    /// </summary>
    public void ShowPickedMoney(uint uiMoney)
    {
        ShowPickedEntityCount(zenvodor.app.item.DropType.SILVER, uiMoney);
    }

    public void ShowPickedEntityCount(zenvodor.app.item.DropType eType, uint uiValue)
    {
        Actor kLocalPlayer = ly.Game.GetInstance().GetLocalPlayer();

        if (kLocalPlayer == null)
        {
            return;
        }

        GameObject kTempEntityRootObject = null;

        // Silver copies are placed above the player; every other type uses the experience template
        // at its own layout position.
        if (eType == zenvodor.app.item.DropType.SILVER)
        {
            kTempEntityRootObject = CloneObject(mkPickedEntityRoot);

            Vector3 kCharPos = kLocalPlayer.transform.position;
            kCharPos.y += kLocalPlayer.MoveImplement.CharacterHeight * 1.3f;

            SetObjectToScreenPos(kTempEntityRootObject, kCharPos);
        }
        else
        {
            kTempEntityRootObject = CloneObject(mkPickedExperienceRoot);
        }

        kTempEntityRootObject.SetActive(true);

        UILabel labelTemp = kTempEntityRootObject.transform.Find("MoveRoot/CountValue").GetComponent<UILabel>();
        UISprite spriteTemp = kTempEntityRootObject.transform.Find("MoveRoot/ContentRoot/ContentLabel").GetComponent<UISprite>();

        labelTemp.text = uiValue.ToString();

        // Indexes SPickedInfo directly, so the drop type's value must be below its seven entries.
        uint iIndex = (uint)eType;
        spriteTemp.spriteName = SPickedInfo[iIndex];
    }
}

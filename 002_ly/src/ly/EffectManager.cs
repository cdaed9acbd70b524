/*
 * Keeps shared registries of effect resources: skill effect components by id, emitter templates by
 * prefab path, a pool of drivers that tick animation effects, and a cache of effects and clips
 * loaded for character animation triggers. Static helpers attach audio clips to game objects. They
 * start one load per clip name and queue later requesters until that load returns. InitInstance
 * must run before GetInstance returns anything but null. The constructor subscribes to scene
 * switches so emitter templates are dropped on each switch. Update is meant to run every frame to
 * tick animation effects and destroy queued skill effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ly
{
    public class EffectManager
    {
        /// <summary>
        /// Null until InitInstance runs; each InitInstance call replaces it with a newly built
        /// manager.
        /// </summary>
        private static EffectManager msEffectManager = null;
        /// <summary>
        /// Keyed by the lowercased asset path with everything through its first '/' removed,
        /// holding both effect objects and audio clips; a missing key reads back as null, which
        /// InitEffectOption treats as a cache miss.
        /// </summary>
        Hashtable mCharAnmEffectCache = null;//动画使用缓存

        /// <summary>
        /// RemoveEffect keeps the key with a null value, so GetSkillEffect returns null both for
        /// unknown ids and for removed ones.
        /// </summary>
        Dictionary<uint, EffectBaseComponent> mkSkillEffectMap;
        /// <summary>
        /// Filled lazily by GetEffectEmitter and emptied on every scene switch.
        /// </summary>
        Dictionary<string, EffectEmitter> mkEmitterTemplateMap;
        UnityEngine.Object mkNameObject;
        /// <summary>
        /// Drivers are never removed; a driver whose effect has ended is handed the next new
        /// effect.
        /// </summary>
        List<AnimationEffectDriver> mkAnimationEffectList;
        /// <summary>
        /// Ids queued for destruction, kept unique by AddToDestroyList and drained by Update.
        /// </summary>
        List<uint> mkDestroyList;

        public delegate void delAllResInited(System.Object kArgs);

        public UnityEngine.Object NameObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mkNameObject; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitInstance()
        {
            msEffectManager = new EffectManager();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EffectManager GetInstance()
        {
            return msEffectManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected EffectManager()
        {
            this.mCharAnmEffectCache = new Hashtable(17);
            this.mkDestroyList = new List<uint>();
            // Loaded synchronously once per manager and exposed through NameObject.
            this.mkNameObject = UnityEngine.Resources.Load("Core/prefabs/Pre_Name");
            this.mkSkillEffectMap = new Dictionary<uint, EffectBaseComponent>();
            this.mkEmitterTemplateMap = new Dictionary<string, EffectEmitter>();
            this.mkAnimationEffectList = new List<AnimationEffectDriver>();
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_SWITCHSCENE, new ClientEventMgr.ClientEventFunc(this.OnSwitchScene));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnSwitchScene(CEventBaseArgs kArgs)
        {
            this.ClearAllEffectEmitter();
        }

        /// <summary>
        /// Feeds one AnimationEffect its elapsed time each frame and registers its own destroy
        /// callback, so when the effect ends the driver empties itself and becomes free for reuse.
        /// </summary>
        class AnimationEffectDriver
        {
            public bool ExistEffect
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return mkEffect != null; }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public AnimationEffectDriver(AnimationEffect kEffect)
            {
                this.ResetEffect(kEffect);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResetEffect(AnimationEffect kEffect)
            {
                this.mkEffect = kEffect;
                // Without this callback the driver would never see its effect end, ExistEffect
                // would stay true and the driver could not be reused.
                this.mkEffect.ResetCallback(this.OnEffectDestroy);
                this.mfTime = 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Update()
            {
                if (this.mkEffect != null)
                {
                    // Time is passed before this frame's delta is added, so with deltas of 0.02
                    // the effect receives 0, then 0.02, then 0.04.
                    this.mkEffect.Update(this.mfTime);
                    this.mfTime += UnityEngine.Time.deltaTime;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            void OnEffectDestroy(System.Object kObject)
            {
                this.mkEffect = null;
            }

            AnimationEffect mkEffect;
            float mfTime;
        }

                /// <summary>
                /// Clips keyed by the name as requested, not by the path with ".mp3" appended.
                /// </summary>
                private static Dictionary<string, UnityEngine.AudioClip> SAudioCache = new Dictionary<string, UnityEngine.AudioClip>();
        /// <summary>
        /// A key here means a load for that name has been started; its list holds every request
        /// waiting on it, the first requester included.
        /// </summary>
        private static Dictionary<string, List<AudioData>> SLoadingAudio = new Dictionary<string, List<AudioData>>();
        /// <summary>
        /// When false, BindAudio still adds an AudioSource but gives it no clip and never plays it.
        /// </summary>
        public static bool SEffectAudioEnable = true;
        /// <summary>
        /// One request to attach a clip to a root object; the optional callback receives the
        /// AudioSource that was created.
        /// </summary>
        public class AudioData
        {
            public delegate void CallBack(AudioSource kSource);
            public AudioData(GameObject kRoot, string strAudio, bool bIsLoop)
            {
                this.Init(kRoot, strAudio, bIsLoop, null);
            }

            public AudioData(GameObject kRoot, string strAudio, bool bIsLoop, CallBack kCallBack)
            {
                this.Init(kRoot, strAudio, bIsLoop, kCallBack);
            }

            void Init(GameObject kRoot,string strAudio, bool bIsLoop, CallBack kCallBack)
            {
                this.mkRoot=kRoot;
                this.mstrAudio = strAudio;
                this.mbIsLoop = bIsLoop;
                this.mkCallBack = kCallBack;
            }

            public GameObject mkRoot;
            public string mstrAudio;
            public bool mbIsLoop;
            public CallBack mkCallBack;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BindAudio(AudioData kData)
        {
            if (kData == null)
                return;

            // Empty names are ignored without any callback.
            if (kData.mstrAudio.Length > 0)
            {
                UnityEngine.AudioClip kAudio = null;
                if(EffectManager.SAudioCache.TryGetValue(kData.mstrAudio,out kAudio))
                {
                    // On a cache hit the clip is bound at once; with a null root nothing is bound
                    // and the callback is not called.
                    if (kData.mkRoot != null)
                    {
                        AudioSource kSource = EffectManager.BindAudio(kData.mkRoot, kAudio, kData.mbIsLoop);
                        if(kData.mkCallBack!=null)
                        {
                            kData.mkCallBack(kSource);
                        }
                    }
                }
                else
                {
                    List<AudioData> kArray = null; ;
                    EffectManager.SLoadingAudio.TryGetValue(kData.mstrAudio, out kArray);

                    // The first requester creates the queue and adds itself to it, so
                    // OnAudioLoaded binds it together with any later ones; it is also passed as
                    // the load's user data.
                    if (kArray == null)
                    {
                        kArray = new List<AudioData>();
                        EffectManager.SLoadingAudio[kData.mstrAudio] = kArray;
                        kArray.Add(kData);
                        string path = kData.mstrAudio;

                        // Any dot anywhere in the path counts as an extension: "sfx/hit" becomes
                        // "sfx/hit.mp3", while "sfx/hit.wav" is left as it is.
                        int dotIndex = path.IndexOf('.');
                        if (dotIndex < 0)
                        {
                            path = path + ".mp3";
                        }

                        Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(path, new Quabeto.TnAssetLoader.LoadedCallback(EffectManager.OnAudioLoaded), null, kData);
                    }
                    else
                    {
                        // Later requests only join the queue and are served when the first load
                        // returns.
                        kArray.Add(kData);
                    }
                }
            }
            
        }

        /// <summary>
        /// Keys the cache and the queue by the name of the request that started the load. When no
        /// object arrives it logs and returns before touching the cache, the queue or the bundle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnAudioLoaded(string name, UnityEngine.AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            AudioData kData = userData as AudioData;
            UnityEngine.AudioClip kClip = null;
            if (obj != null)
            {
                // An asset that is not an AudioClip becomes null here and is cached and bound as
                // null.
                kClip = obj as UnityEngine.AudioClip;
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("不存在声音文件[{0}]", kData.mstrAudio));
                return;
            }

            // Caching before flushing the queue means requests made from inside the callbacks take
            // the cache path.
            EffectManager.SAudioCache[kData.mstrAudio] = kClip;

            List<AudioData> kArray = null;
            if (EffectManager.SLoadingAudio.TryGetValue(kData.mstrAudio, out kArray) && kArray!=null)
            {
                foreach (AudioData kDataInArray in kArray)
                {
                    if (kDataInArray.mkRoot != null)
                    {
                        AudioSource kSource = EffectManager.BindAudio(kDataInArray.mkRoot, kClip, kDataInArray.mbIsLoop);
                        if (kDataInArray.mkCallBack != null)
                        {
                            kDataInArray.mkCallBack(kSource);
                        }
                    }
                }

                EffectManager.SLoadingAudio.Remove(kData.mstrAudio);
            }

            // The clip is cached by now, so the bundle and its dependencies are released by name.
            Quabeto.TnAssetLoader.SRemoveBundleAndDepend(name);
        }

        /// <summary>
        /// If this runs while a load is in flight, the load still fills the cache when it returns,
        /// but the requests that were waiting on it are no longer bound.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearAudiosCache()
        {
            EffectManager.SLoadingAudio.Clear();
            EffectManager.SAudioCache.Clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AudioSource BindAudio(UnityEngine.GameObject kRoot, UnityEngine.AudioClip kClip, bool bLoop)
        {
            // A new AudioSource is added on every call, so binding twice to one object gives it
            // two sources.
            AudioSource kSource = kRoot.AddComponent<AudioSource>();
            if (SEffectAudioEnable)
            {
                kSource.clip = kClip;
                kSource.loop = bLoop;

                EffectManager.InitSound(kSource);
            }
            
            return kSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitSound(AudioSource kAudioSource)
        {
            // Sets logarithmic rolloff between 20 and 10000 units and takes the volume from the
            // SFX setting; when muted the source is configured but not started.
            kAudioSource.minDistance = 20;
            kAudioSource.maxDistance = 10000;
            kAudioSource.rolloffMode = AudioRolloffMode.Logarithmic;
            kAudioSource.volume = GlobalSettings.GetInstance().SFXVolume;
            if (!GlobalSettings.GetInstance().Mute)
            {
                kAudioSource.Play();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitPaticle(Transform kRoot)
        {
            // Only at graphic level 2 does each particle system under the root get a controller
            // capped at 10; other levels leave them untouched, and a second call adds a second
            // controller.
            if (GlobalSettings.GetInstance().GraphicLevel == 2)
            {
                ParticleSystem[] kSystems = kRoot.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem kSystem in kSystems)
                {
                    ParticleSystemController kCtrl = kSystem.gameObject.AddComponent<ParticleSystemController>();
                    kCtrl.MaxCount = 10;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShakeCameraY()
        {
            // Does nothing when the main interface or its camera control is not available yet.
            Main mainIntf = Game.GetInstance().MainInterface;
            if (mainIntf != null)
            {
                CameraControl kCam = mainIntf.GetCameraControl();
                if (kCam != null)
                    kCam.ShakeY();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetAllEffectsFromOption(EffectOptionComponent kEffects, List<string> kEffectPathList, List<string> kAudioPathList)
        {
            EffectManager.GetAllEffectFromOptionByAnim(kEffects, null, kEffectPathList, kAudioPathList);
        }

        /// <summary>
        /// Appends each distinct effect path and audio path used by the triggers, limited to
        /// animations in kAnim, or taken from all animations when kAnim is null. Triggers with no
        /// animation name are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetAllEffectFromOptionByAnim(EffectOptionComponent kEffects, List<string> kAnim, List<string> kEffectPathList, List<string> kAudioPathList)
        {
            if (kEffects == null || kEffectPathList == null)
                return;

            string strPath;
            foreach (EffectTrigger kTrigger in kEffects.EffectTriggerSet)
            {
                if (kTrigger == null || kTrigger.animationName == null || kTrigger.animationName == string.Empty)
                    continue; 
				
                if (kAnim != null && kAnim.Contains(kTrigger.animationName) == false)
                    continue;

                strPath = kTrigger.effectName;
                if (strPath.Length > 0)
                {
                    // "Effects/fx/hit" becomes "fx/hit"; without a '/' IndexOf gives -1, so the
                    // offset is 0 and nothing is removed.
                    strPath = strPath.Remove(0, strPath.IndexOf('/') + 1);
                    if (strPath.Length > 0 && !kEffectPathList.Contains(strPath))
                    {
                        kEffectPathList.Add(strPath);
                    }
                }

                strPath = kTrigger.audioName;
                if (strPath.Length > 0)
                {
                    strPath = strPath.Remove(0, strPath.IndexOf('/') + 1);
                    if (strPath.Length > 0 && !kAudioPathList.Contains(strPath))
                    {
                        kAudioPathList.Add(strPath);
                    }
                }
            }
        }

        /// <summary>
        /// Appends each non-empty trigger animation name that is not already in the list, keeping
        /// the list's existing entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetAllAnimation(EffectOptionComponent kEffects, List<string> kAllAnimation)
        {
            if (kEffects == null || kEffects.EffectTriggerSet == null)
            {
                return;
            }

            foreach (EffectTrigger kTrigger in kEffects.EffectTriggerSet)
            {
                if (kTrigger == null || kTrigger.animationName.Length <= 0 || kAllAnimation.Contains(kTrigger.animationName))
                {
                    continue;
                }
                kAllAnimation.Add(kTrigger.animationName);
            }
        }
        /// <summary>
        /// 动画里的角色模型上的特效和音效
        /// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsEffectOrAudioCached(string strFile)
		{
			return mCharAnmEffectCache.ContainsKey(strFile);
		}

		/// <summary>
		/// For triggers whose animation is in kAnimations, sets the preview clip, the bone, and the
		/// effect and audio assets, taking each asset from the shared cache or loading it
		/// asynchronously. kInitedCB fires once, after the loop has finished and every started load
		/// has called back. If the early return is taken it never fires.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitEffectOption(String[] kAnimations, EffectOptionComponent kComponent, delAllResInited kInitedCB, System.Object kArgs)
		{
			if (kAnimations == null || null == kComponent || null == kComponent.gameObject || kComponent.EffectTriggerSet == null)
				return;

			// Starts at 1 as a guard held by this method. With two loads started it goes 1→3, and
			// if both finish synchronously it drops back to 1, so only the final decrement reaches
			// 0. Starting at 0, the first synchronous completion would fire the callback while the
			// loop was still running.
			int iPending = 1;
			foreach (EffectTrigger kTrigger in kComponent.EffectTriggerSet)
			{
				if (kTrigger == null)
					continue;

				String strAnimName = kTrigger.animationName;
				if (strAnimName == null || strAnimName.Length == 0)
					continue;

				// 只加载使用到的
				bool bUsed = false;
				foreach (String strUsedAnim in kAnimations)
				{
					if (strAnimName.Equals(strUsedAnim))
					{
						bUsed = true;
						break;
					}
				}

				if (!bUsed)
					continue;

				String strFilePath = null;
				String strFileKey = null;
				System.Object kCachedRes = null;

				Transform kCharTransform = kComponent.transform;
				// The clip is looked up by name on the Animation component of the character root.
				kTrigger.SimulateAnimation = kCharTransform.animation.GetClip(strAnimName);

				String strBoneName = kTrigger.boneName;
				if (strBoneName != null && strBoneName.Length != 0)
				{
					// The prefix through the first '/' is dropped and the rest is found relative
					// to the character, leaving Bone null if no such child exists.
					strFilePath = strBoneName.Remove(0, strBoneName.IndexOf('/') + 1);
					kTrigger.Bone = kCharTransform.Find(strFilePath);
				}

				String strEffName = kTrigger.effectName;
				if (strEffName != null && strEffName.Length != 0)
				{
					strFilePath = strEffName.Remove(0, strEffName.IndexOf('/') + 1);
					strFileKey = strFilePath.ToLower();
					// The key is lowercased, so cache lookups ignore case; the load callback
					// stores its result under the lowercased name the loader reports.
					kCachedRes = mCharAnmEffectCache[strFileKey];
					if (kCachedRes != null)
						kTrigger.Effect = kCachedRes as UnityEngine.Object;
					else
					{
						// The count is raised before the load starts, so a callback that runs
						// synchronously cannot bring it to zero early.
						iPending++;
                        ComponentHelper.LoadAsset(strFilePath, (name, obj, userData) =>
                            {
                                name.ToLower();
                                mCharAnmEffectCache[name.ToLower()] = obj;
                                // The trigger comes back through userData, so each callback fills
                                // in the trigger that started its own load.
                                EffectTrigger kTriggerData = userData as EffectTrigger;
                                kTriggerData.Effect = obj;
                                if (--iPending == 0 && kInitedCB != null)
                                    kInitedCB(kArgs);
                            }, kTrigger);
					}
				}

				String strAudioName = kTrigger.audioName;
				if (strAudioName != null && strAudioName.Length != 0)
				{
					strFilePath = strAudioName.Remove(0, strAudioName.IndexOf('/') + 1);
					strFileKey = strFilePath.ToLower();
					kCachedRes = mCharAnmEffectCache[strFileKey];
					if (kCachedRes != null)
						kTrigger.Audio = kCachedRes as UnityEngine.AudioClip;
					else
					{
						iPending++;
                        ComponentHelper.LoadAsset(strFilePath, (name, obj, userData) =>
                            {
                                name.ToLower();
                                mCharAnmEffectCache[name.ToLower()] = obj;
                                EffectTrigger kTriggerData = userData as EffectTrigger;
                                // An asset that is not an AudioClip leaves Audio null, though it
                                // is still cached.
                                kTriggerData.Audio = (obj as UnityEngine.AudioClip);
                                if (--iPending == 0 && kInitedCB != null)
                                    kInitedCB(kArgs);
                            }, kTrigger);
					}
				}

			}

			// Releases the guard taken at the start; this reaches zero here only if every load has
			// already returned.
			if (--iPending == 0 && kInitedCB != null)
				kInitedCB(kArgs);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddSkillEffect(uint uiID, EffectBaseComponent kSkillEffect)
        {
            // Overwrites any earlier entry under the same id without destroying its object.
            this.mkSkillEffectMap[uiID] = kSkillEffect;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EffectBaseComponent GetSkillEffect(uint uiID)
        {
            EffectBaseComponent kEffect;
            if (this.mkSkillEffectMap.TryGetValue(uiID, out kEffect))
            {
                return kEffect;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveEffect(uint uiID)
        {
            EffectBaseComponent kEffect = this.GetSkillEffect(uiID);

            if (kEffect != null)
            {
                // Neither deletes the key nor destroys the component; returns false when the id is
                // missing or its entry is already null.
                this.mkSkillEffectMap[uiID] = null;
                return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddToDestroyList(uint uiID)
        {
            if (!this.mkDestroyList.Contains(uiID))
            {
                this.mkDestroyList.Add(uiID);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EffectEmitter GetEffectEmitter(string strEffectPrefab)
        {
            EffectEmitter kEmitter;
            // The template for a path is created on first request and shared by every later
            // caller.
            if (!this.mkEmitterTemplateMap.TryGetValue(strEffectPrefab, out kEmitter))
            {
                kEmitter = new EffectEmitter(strEffectPrefab);
                this.mkEmitterTemplateMap.Add(strEffectPrefab, kEmitter);
            }

            return kEmitter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEffectEmitterExist(string strEffectPrefab)
        {
            return this.mkEmitterTemplateMap.ContainsKey(strEffectPrefab);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveExistEffects(List<string> kEffects)
        {
            if (kEffects == null || kEffects.Count == 0)
            {
                return;
            }

            // Iterating over a copy lets entries be removed from kEffects during the loop; each
            // path that already has a template is removed.
            string[] strs = kEffects.ToArray();
            foreach (string effect in strs)
            {
                Quabeto.TnPathTools.GetResLoadStandPath(effect);
                if (this.IsEffectEmitterExist(effect))
                {
                    kEffects.Remove(effect);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAllEffect()
        {
            // The values are copied out before the loop; null entries left by RemoveEffect are
            // skipped. Emitter templates are not cleared here.
            EffectBaseComponent[] kEffects = new EffectBaseComponent[this.mkSkillEffectMap.Count];
            this.mkSkillEffectMap.Values.CopyTo(kEffects, 0);
            foreach (EffectBaseComponent effect in kEffects)
            {
                if (effect != null)
                {
                    UnityEngine.Object.Destroy(effect.gameObject);
                }
            }

            this.mkSkillEffectMap.Clear();
            this.mkDestroyList.Clear();

            EffectManager.ClearAudiosCache();

            mCharAnmEffectCache.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearAllEffectEmitter()
        {
            this.mkEmitterTemplateMap.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAnimationEffect(AnimationEffect kEffect)
        {
            // Reuses the first driver whose effect has ended, and adds a new one only when none is
            // free.
            foreach (var effect in mkAnimationEffectList)
            {
                if (!effect.ExistEffect)
                {
                    effect.ResetEffect(kEffect);
                    return;
                }
            }

            AnimationEffectDriver kDriver = new AnimationEffectDriver(kEffect);
            this.mkAnimationEffectList.Add(kDriver);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            foreach (var effect in mkAnimationEffectList)
            {
                effect.Update();
            }

            // A snapshot lets ids be removed while looping. An id is dequeued only once its effect
            // is found and destroyed; ids whose effect is missing or null stay queued and are
            // retried next frame.
            uint[] kDestroys = this.mkDestroyList.ToArray();
            foreach (uint iID in kDestroys)
            {
                EffectBaseComponent kSkillEffect = GetInstance().GetSkillEffect(iID);
                if (kSkillEffect != null)
                {
                    UnityEngine.Object.Destroy(kSkillEffect.gameObject);
                    this.mkDestroyList.Remove(iID);
                }
            }
        }
    }
}

/*
 * Manages the pickups dropped into the world, such as money and experience effects. InitInstance
 * creates the single instance and starts asynchronous loads of five effect prefabs. AddDropEntity
 * copies the matching prefab if it has loaded, plays a drop sound, initializes an entity and adds
 * it to the active list. Entities ask to leave through RemoveDropEntity, and Update applies those
 * removals before updating the rest, so removal requests never alter the list inside the update
 * loop. IconPointRay gives entities a ray toward the on-screen icon they fly to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using zenvodor.app.item;

namespace ly
{
    public class DropEntityManager
    {
        /// <summary>
        /// Stays null until InitInstance runs, so GetInstance returns null before then.
        /// </summary>
        static private DropEntityManager SInstance = null;

        /// <summary>
        /// Must be set through PlayIconPos before IconPointRay is read, because the ray is built
        /// from this object's position.
        /// </summary>
        private GameObject mkPlayIconPos;

        List<DropEntityBase> mkAllDropEntity = new List<DropEntityBase>(); // 所有活跃的实体
        /// <summary>
        /// Filled by RemoveDropEntity and emptied at the start of Update. An entity listed twice is
        /// harmless, since List.Remove does nothing once the entity is gone.
        /// </summary>
        List<DropEntityBase> mkRemoveEntity = new List<DropEntityBase>(); // 待移除的实体

        /// <summary>
        /// Each prefab stays null until its load callback runs. Drops created before that get a
        /// null display object.
        /// </summary>
        private GameObject mkMoneyObject;
        private GameObject mkExperienceObject;
        private GameObject mkHonorObject;
        private GameObject mkTeamStarObject;
        private GameObject mkTeamHonorObject;

        /// <summary>
        /// Default offset for the two-argument overload of AddDropEntity: 1.3 units straight up.
        /// </summary>
        static private Vector3 SOffset = new Vector3(0, 1.3f, 0);

        //--------------------------------------------------
        static public void InitInstance()
        {
            // Later calls do nothing, so the prefab loads start only once.
            if (SInstance == null)
            {
                SInstance = new DropEntityManager();
                SInstance.Init();
            }
        }

        static public DropEntityManager GetInstance()
        {
            return SInstance;
        }

        public GameObject PlayIconPos
        {
            set
            { mkPlayIconPos = value; }
        }

        /// <summary>
        /// Takes the icon's world position through the UI camera to a screen point, then casts a
        /// ray from the game camera through that same screen point. The result passes through every
        /// world point that appears under the icon.
        /// </summary>
        public Ray IconPointRay
        {
            get
            {
                Main main = Main.GetInstance();
                Camera kUICamera = main.GetUICamera();
                Vector3 uipos = kUICamera.WorldToScreenPoint(mkPlayIconPos.transform.position);
                Camera kCamera = main.GetCamera();
                return kCamera.ScreenPointToRay(uipos);
            }
        }

        public GameObject MoneyObject
        {
            get
            { return mkMoneyObject; }
        }

        public GameObject ExperienceObject
        {
            get
            { return mkExperienceObject; }
        }

        public GameObject HonorObject 
        {
            get
            { return mkHonorObject; }
        }

        public GameObject TeamStarObject 
        {
            get
            { 
                return mkTeamStarObject;
            }
        }

        public GameObject TeamHonorObject 
        {
            get
            { 
                return mkTeamHonorObject;
            }
        }

        /// <summary>
        /// The four lambdas share ExperienceObjLoadedCallback and differ only in which prefab field
        /// it writes through its out parameter.
        /// </summary>
        void Init()
        {
            AssetManager.GetInstance().LoadAsset("base/Effects/jinbi/jinbi1_1_p.prefab", new Quabeto.TnAssetLoader.LoadedCallback(MoneyObjLoadedCallback));
            AssetManager.GetInstance().LoadAsset("base/Effects/jinbi/jinbi1_3_p.prefab", new Quabeto.TnAssetLoader.LoadedCallback((name, bundle, obj, userData) =>
            {
                ExperienceObjLoadedCallback(name, bundle, obj, userData, out mkExperienceObject);
            }));
            AssetManager.GetInstance().LoadAsset("base/Effects/jinbi/jinbi1_3_2_p.prefab", new Quabeto.TnAssetLoader.LoadedCallback((name, bundle, obj, userData) =>
            {
                ExperienceObjLoadedCallback(name, bundle, obj, userData, out mkHonorObject);
            }));
            AssetManager.GetInstance().LoadAsset("base/Effects/jinbi/jinbi1_3_3_p.prefab", new Quabeto.TnAssetLoader.LoadedCallback((name, bundle, obj, userData) =>
            {
                ExperienceObjLoadedCallback(name, bundle, obj, userData, out mkTeamHonorObject);
            }));
            AssetManager.GetInstance().LoadAsset("base/Effects/jinbi/jinbi1_3_1_p.prefab", new Quabeto.TnAssetLoader.LoadedCallback((name, bundle, obj, userData) =>
            {
                ExperienceObjLoadedCallback(name, bundle, obj, userData, out mkTeamStarObject);
            }));
        }

        /// <summary>
        /// A null result keeps whatever prefab was stored before. SRemoveBundleAndDepend is called
        /// with the asset name whether or not the load returned an object.
        /// </summary>
        void MoneyObjLoadedCallback(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            if (obj != null)
                mkMoneyObject = obj as GameObject;
            Quabeto.TnAssetLoader.SRemoveBundleAndDepend(name);
        }

        /// <summary>
        /// Unlike MoneyObjLoadedCallback, a failed load writes null into the target field.
        /// </summary>
        void ExperienceObjLoadedCallback(string name, AssetBundle bundle, UnityEngine.Object obj, object userData, out GameObject kObjectPrefab)
        {
            if (obj != null)
                kObjectPrefab = obj as GameObject;
            else
                kObjectPrefab = null;

            Quabeto.TnAssetLoader.SRemoveBundleAndDepend(name);
        }

        /// <summary>
        /// Destroys every active entity directly, without going through RemoveDropEntity. It also
        /// discards any removals still pending.
        /// </summary>
        public void Clear()
        {
            mkRemoveEntity.Clear();
            foreach (DropEntityBase kEntity in mkAllDropEntity)
            {
                kEntity.DoDestroy();
            }
            mkAllDropEntity.Clear();
        }

        // 添加移除记录
        public void RemoveDropEntity(DropEntityBase kEntity)
        {
            mkRemoveEntity.Add(kEntity);
        }

        /// <summary>
        /// Removals run first, so entities that asked to leave during the previous frame get no
        /// further Update.
        /// </summary>
        public void Update()
        {
            // 移除
            foreach (DropEntityBase kEntity in mkRemoveEntity)
            {
                mkAllDropEntity.Remove(kEntity);
            }
            mkRemoveEntity.Clear();

            // 更新
            foreach (DropEntityBase kEntity in mkAllDropEntity)
            {
                kEntity.Update();
            }
        }

        /// <summary>
        /// Returns true when the active list holds at least one entity.
        /// </summary>
        public bool HasDropEntityEmpty()
        {
            return (mkAllDropEntity.Count > 0 );
        }

        /// <summary>
        /// Only MoneyDropEntity instances are changed; the as-cast skips every other type. Their
        /// pick distance is widened to float.MaxValue.
        /// </summary>
        public void PickAllMoney()
        {
            foreach(DropEntityBase kEntity in mkAllDropEntity)
            {
                MoneyDropEntity kMoneyEntity = kEntity as MoneyDropEntity;
                if (kMoneyEntity != null)
                {
                    kMoneyEntity.SetPickDistance(float.MaxValue);
                }
            }
        }

        public DropEntityBase AddDropEntity(DropType eType, Vector3 kPos, DropEntityBase.delPicked kPickedCB, object kData)
        {
            return AddDropEntity(eType, kPos, kPickedCB, kData, SOffset);
        }

        public DropEntityBase AddDropEntity(DropType eType, Vector3 kPos, DropEntityBase.delPicked kPickedCB, object kData, Vector3 kOffset)
        {
            DropEntityBase kNewEntity = null;
            GameObject kDisplayObject = null;
            // Every drop uses this sound unless its case replaces it; only SILVER does. A type
            // that matches no case still plays the sound, creates no entity and returns null.
            string sAudio = "UI/Sound/drop";
            switch (eType)
            {
                case DropType.SILVER:
                    {
                        if(mkMoneyObject != null)
                            kDisplayObject = UnityEngine.Object.Instantiate(mkMoneyObject) as GameObject;
                        kNewEntity = new MoneyDropEntity(kData);
                        sAudio = "UI/Sound/money_01";
                    }
                    break;
                // EXP and TEAM_EXP share the experience prefab. HONOR, TEAM_HONOR and
                // TEAM_StarStone also create ExperienceDropEntity, each with its own prefab.
                case DropType.EXP:
                case DropType.TEAM_EXP:
                    {
                        if (mkExperienceObject != null)
                            kDisplayObject = UnityEngine.Object.Instantiate(mkExperienceObject) as GameObject;
                        kNewEntity = new ExperienceDropEntity(kData);
                    }
                    break;
                case DropType.HONOR:
                    {
                        if(mkHonorObject!=null)
                            kDisplayObject = UnityEngine.Object.Instantiate(mkHonorObject) as GameObject;
                        kNewEntity = new ExperienceDropEntity(kData);
                    }
                    break;
                case DropType.TEAM_HONOR:
                    {
                        if (mkTeamHonorObject != null)
                            kDisplayObject = UnityEngine.Object.Instantiate(mkTeamHonorObject) as GameObject;
                        kNewEntity = new ExperienceDropEntity(kData);
                    }
                    break;
                case DropType.TEAM_StarStone:
                    {
                        if (mkTeamStarObject != null)
                            kDisplayObject = UnityEngine.Object.Instantiate(mkTeamStarObject) as GameObject;
                        kNewEntity = new ExperienceDropEntity(kData);
                    }
                    break;
            }

            if (sAudio.Length != 0)
            {
                // The clip is loaded from Resources on every call, and a missing clip is skipped
                // without a sound.
                AudioClip kAudio = Resources.Load(sAudio) as AudioClip;
                if (kAudio != null)
                {
                    NGUITools.PlaySound(kAudio, 1f, 1f);
                }
            }

            // An entity whose Init fails is still returned to the caller, but it is not added to
            // the list, so Update never reaches it.
            if(kNewEntity != null && kNewEntity.Init(kDisplayObject, kPos, kOffset))
            {
                kNewEntity.SetPickedCB(kPickedCB);

                mkAllDropEntity.Add(kNewEntity);
            }

            return kNewEntity;
        } 
    }
}

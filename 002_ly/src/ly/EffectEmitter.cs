/*
 * Loads one effect prefab and its dependencies as soon as it is constructed, then produces copies
 * of it. Until the load completes, CreateInstance queues its init callbacks. OnObjectLoaded then
 * stores the prefab, releases the bundle and its dependencies, instantiates one copy per queued
 * callback in queue order, clears the queue and raises OnResLoaded. CreateInstence does not wait;
 * it returns null while the prefab is not loaded.
 */
using ly.Maths;
using System.Collections.Generic;
using System.IO;
using Quabeto;
using UnityEngine;

namespace ly
{
    #region 特效发射器
    /// <summary>
    /// 特效发射器
    /// </summary>
    public class EffectEmitter
    {
        /// <summary>
        /// 创建回调
        /// </summary>
        /// <param name="kGameObject"></param>
        public delegate void InitFunc(GameObject kGameObject);
        /// <summary>
        /// Raised with this emitter after a successful load, once any queued callbacks have run.
        /// </summary>
        public delegate void delOnResLoaded(EffectEmitter kEmitter);
        #region 成员变量
        /// <summary>
        /// 存储的特效原型
        /// </summary>
        private GameObject mkEffectPrefab;
        /// <summary>
        /// 额外参数
        /// </summary>
        public object mkArgs;
        /// <summary>
        /// 资源加载回调
        /// </summary>
        public delOnResLoaded OnResLoaded;
        /// <summary>
        /// 新创建资源的初始化函数列表
        /// </summary>
        private List<InitFunc> mkInitFuncList;
        #endregion
        #region 属性
        /// <summary>
        /// 是否加载资源完成
        /// </summary>
        public bool Loaded { get { return mkEffectPrefab != null; } }
        public string PrefabFile { get { return mStrPrefab; } }
        #endregion

        private string mStrPrefab;

        #region 公有方法
        /// <summary>
        /// 创建一个特效发射器
        /// </summary>
        /// <param name="strPrefab">资源</param>
        public EffectEmitter(string strPrefab)
        {
            // A name with no extension, such as "fx/hit", becomes "fx/hit.prefab". A name with any
            // extension is kept unchanged.
            if (Path.GetExtension(strPrefab).Length == 0)
            {
                strPrefab += ".prefab";
            }
            mStrPrefab = strPrefab;
            this.mkInitFuncList = new List<InitFunc>();

            // Loading starts in the constructor. OnResLoaded is a public field, so it fires only
            // if it is assigned before the load callback runs.
            Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(strPrefab, OnObjectLoaded);
        }
        /// <summary>
        /// 创建一个实例对象
        /// </summary>
        /// <param name="kInitFunc">初始函数</param>
        public void CreateInstance(InitFunc kInitFunc)
        {
            if (Loaded)
            {
                // With a null callback, no copy is created at all.
                if (kInitFunc != null)
                {
                    GameObject kGameObject = Object.Instantiate(mkEffectPrefab) as GameObject;
                    kInitFunc(kGameObject);
                }
            }
            else
            {
                if (kInitFunc != null)
                {
                    // Each queued callback later receives its own new copy.
                    mkInitFuncList.Add(kInitFunc);
                }
            }
        }
        /// <summary>
        /// 创建一个实例对象
        /// </summary>
        /// <returns>实例对象</returns>
        public GameObject CreateInstence()
        {
            if (Loaded)
            {
                return Object.Instantiate(mkEffectPrefab) as GameObject;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// 资源载入回调
        /// </summary>
        /// <param name="name"></param>
        /// <param name="bundle"></param>
        /// <param name="obj"></param>
        /// <param name="userData"></param>
        private void OnObjectLoaded(string name, AssetBundle bundle, Object obj, object userData)
        {
            // A null result returns silently, which leaves Loaded false and the queued callbacks
            // waiting.
            if (obj == null)
            {
                return;
            }
            mkEffectPrefab = obj as GameObject;

            // The bundle and its dependencies are released right after the object is taken. The
            // kept prefab reference is what later copies are made from.
            TnAssetLoader.SRemoveBundleAndDepend(name);

            if (mkEffectPrefab == null)
            {
                // This throws when the loaded object is not a GameObject. The queue is then never
                // run, and Loaded stays false.
                throw new System.NullReferenceException(string.Format("使用了不存在的特效[{0}]", mStrPrefab));
            }

            foreach (InitFunc kInitFunc in mkInitFuncList)
            {
                GameObject kGameObject = Object.Instantiate(mkEffectPrefab) as GameObject;
                kInitFunc(kGameObject);
            }
            // After clearing, Loaded is true, so later CreateInstance calls instantiate at once
            // instead of queuing.
            mkInitFuncList.Clear();
            if (OnResLoaded != null)
            {
                OnResLoaded(this);
            }
        }
    }
    #endregion
}

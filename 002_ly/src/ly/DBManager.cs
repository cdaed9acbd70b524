/*
 * Keeps one registry of named data tables and loads or unloads them together. Tables are
 * registered under a lower-cased name, either given explicitly or taken from the table's runtime
 * class name, and are looked up the same way. In package mode, Load first fetches the bundles of
 * all text tables in one batch, runs each table's Load in the callback, then releases the bundles;
 * otherwise it loads each table directly. IsAllLoaded reports whether every table has set its
 * IsLoaded flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ly
{
    public class DBManager
    {
        /// <summary>
        /// Null until InitInstance is called; calling InitInstance again replaces the registry with
        /// an empty one.
        /// </summary>
        static DBManager mInstance;

        Dictionary<string, DBBase> mDBSet;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitInstance() { mInstance = new DBManager(); }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBManager GetInstance() { return mInstance; }

        /// <summary>
        /// An empty registry counts as loaded.
        /// </summary>
        public bool IsAllLoaded
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                foreach (var db in mDBSet.Values)
                {
                    if (!db.IsLoaded)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DBManager()
        {
            mDBSet = new Dictionary<string, DBBase>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DBBase GetDB(string name)
        {
            DBBase ret = null;

            // Lookup lower-cases the name just as registration does, so names differing only in
            // case find the same table; an unknown name yields null.
            mDBSet.TryGetValue(name.ToLower(), out ret);

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetDB<T>() where T : class
        {
            DBBase ret = null;

            // Keyed by T's own class name, so T must carry the same name as the registered table's
            // class; a table of another type under that key makes the as cast return null.
            mDBSet.TryGetValue(typeof(T).Name.ToLower(), out ret);

            return ret as T;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterDB(string name, DBBase db)
        {
            // Dictionary.Add throws on a name already registered, including one that differs only
            // in letter case.
            mDBSet.Add(name.ToLower(), db);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterDB(DBBase db)
        {
            mDBSet.Add(db.GetType().Name.ToLower(), db);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load()
        {
            if (Game.GetInstance().IsUsePackage())
            {
                List<string> files = new List<string>();

                foreach (var pair in mDBSet)
                {
                    DBTextResource res = pair.Value as DBTextResource;

                    if (null != res)
                    {
                        // Each text table contributes its bundle path prefixed with "resources";
                        // other tables add no file but are still loaded by DoLoad in the callback.
                        files.Add("resources" + res.mstrBundlePath);
                    }
                }

                // The file list is also passed as the callback's data, so OnAllFilesLoaded knows
                // which bundles to release.
                AssetManager.GetInstance().LoadBatchAsset(files, OnAllFilesLoaded, files, false);
            }
            else
            {
                DoLoad();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveAllDataBaseToBinaryFile()
        {
            // Binary export runs only outside package mode; in package mode it only logs an error.
            if (!Game.GetInstance().IsUsePackage())
            {
                int count = 0;
                int ttCount = 0;
                foreach (var pair in mDBSet)
                {
                    DBTextResource res = pair.Value as DBTextResource;
                    count++;

                    if (null != res)
                    {
                        ttCount++;
                        res.SaveToBinaryFile();
                    }
                }
            }
            else
            {
                Debug.LogError("you should run on DEBUG game mode");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAllFilesLoaded(string strName, object kData)
        {
            // Tables are loaded before their bundles are released.
            DoLoad();

            List<string> files = kData as List<string>;

            foreach (var file in files)
            {
                Quabeto.TnAssetLoader.SRemoveBundleAndDepend(file);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoLoad()
        {
            foreach (var pair in mDBSet)
            {
                pair.Value.Load();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unload()
        {
            foreach (var pair in mDBSet)
            {
                pair.Value.Unload();
            }
        }

        public abstract class DBBase
        {
            public bool IsLoaded = false;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public virtual void Load()
            {

            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public virtual void Unload()
            {
                // The base Load never sets IsLoaded, so a subclass must set it for IsAllLoaded to
                // become true; Unload clears it before the subclass's DoUnload runs.
                IsLoaded = false;
                DoUnload();
            }

            public abstract void DoUnload();
        }
    }
}

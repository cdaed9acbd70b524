/*
 * Loads a prefab by path through the main interface's asset manager and builds a preview from it
 * when the load finishes. The loaded object is instantiated, its animation and LocalPlayer
 * components are stripped, and the instance goes to PreviewTexture.
 */
using UnityEngine;

namespace ly.ui
{
    public class UIPreviewHelper
    {
        public  UIPreviewTexture PreviewTexture;

        public void LoadPrefab(string path)
        {
            // The full asset name is also passed as user data, and the callback's name parameter
            // is used for the error log.
            string assetName = path + ".prefab";
            veltalix.Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(assetName, _Loaded, null, assetName);
        }

        private void _Loaded(string name, AssetBundle bundle, UnityEngine.Object asset, object userData)
        {
            if (asset == null)
            {
                Debug.LogError("加载文件失败:" + name);
                return;
            }
            GameObject instance = Object.Instantiate(asset) as GameObject;

            AnimationController ani = instance.GetComponent<AnimationController>();
            if (ani == null)
            {
                ani = instance.AddComponent<AnimationController>();
            }

            if (ani != null)
            {
                Object.Destroy(ani);
            }
            
            // PreviewTexture has to be assigned before the load finishes, or this call fails.
            PreviewTexture.SetGameObject(instance);
            LocalPlayer player = instance.GetComponent<LocalPlayer>();
            if (null != player)
            {
                // Text meshes are cleared before the player component is destroyed.
                player.ClearTextMesh();
                Object.Destroy(player);
            }
           
        }
    }
}

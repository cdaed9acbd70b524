/*
 * Points each listed UI atlas's material at its texture, which comes from an asset bundle whose
 * path is built from the atlas name. In Start, bundles already cached are applied at once.
 * Uncached atlases are remembered by name and loaded asynchronously, and OnTextureLoaded applies
 * each loaded texture to the atlas whose name matches that texture's name.
 */
using System.Collections.Generic;
using Quabeto;
using UnityEngine;

public class DownloadDependTextures : MonoBehaviour
{
    public UIAtlas[] DependAtlas;
    private Dictionary<string, UIAtlas> mAtalsDict;
    private void Start()
    {
        mAtalsDict = new Dictionary<string, UIAtlas>();
        string pathHeader = "/ui/textures/";
        AssetManager assetMana = ly.Game.GetInstance().MainInterface.GetAssetManager();
        foreach (UIAtlas atlas in DependAtlas)
        {
            // For an atlas named "Main" this gives "/ui/textures/Main.asset".
            string path = pathHeader + atlas.name + ".asset";
            AssetBundle bundle = assetMana.GetCached(path);
            if (bundle == null)
            {
                // Only atlases waiting on a load are stored, so the callback can find them.
                mAtalsDict[atlas.name] = atlas;
                assetMana.LoadAsset(path, OnTextureLoaded);
            }
            else
            {
                Texture texture = bundle.mainAsset as Texture;
                if (texture != null && atlas.spriteMaterial != null)
                {
                    atlas.spriteMaterial.mainTexture = texture;
                }
            }
        }
    }
    private void OnTextureLoaded(string name, AssetBundle bundle, Object obj, object userData)
    {
        Texture texture = bundle.mainAsset as Texture;
        if (texture != null)
        {
            UIAtlas atlas;
            // The key is the texture's own name, not the requested path. An atlas is found only
            // when the texture and atlas names are equal.
            mAtalsDict.TryGetValue(texture.name, out atlas);
            if (atlas != null && atlas.spriteMaterial != null)
            {
                atlas.spriteMaterial.mainTexture = texture;
            }
        }
    }
}

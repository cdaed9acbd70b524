/*
 * Saves images to the device photo album, checks whether an image is there, and loads one into a
 * Unity texture, each through a static method of a Java helper class. Every method first fetches
 * the current activity from UnityPlayer and passes it as the first argument, so all three need the
 * Android player at runtime.
 */
using UnityEngine;
using System;

public class PhotoAccessHelperInterface
{
    //保存截屏到相册
    public static string SavePhotoToAlbum(string strSrc, string strTitle, string strDesc)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass h = new AndroidJavaClass("com.androidphotoaccess.AndroidPhotoHelper");
        return h.CallStatic<string>("SavePhotoToAlbum", new object[] { jo, strSrc, strTitle, strDesc });
    }

    //查看相册中是否有该图片
    public static bool IsPhotoInAlbum(string strUrl)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass h = new AndroidJavaClass("com.androidphotoaccess.AndroidPhotoHelper");
        return h.CallStatic<bool>("isExistBitmapWithContent", new object[] { jo, strUrl });
    }

    //从相册中读取图片
    public static Texture2D GetPhotoFromAlbum(string strUrl)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass h = new AndroidJavaClass("com.androidphotoaccess.AndroidPhotoHelper");
        AndroidJavaObject bitmap = null;

        try
        {
            // Both a null bitmap and a thrown exception are logged and end in a null return, so
            // callers only test for null.
            bitmap = h.CallStatic<AndroidJavaObject>("getBitmapFromContent", new object[] { jo, strUrl });
            if (bitmap == null)
            {
                Debug.LogError(strUrl + " bitmap load failed!");
                return null;
            }
        }
        catch (Exception error)
        {
            Debug.LogException(error);
            return null;
        }

        int w = bitmap.Call<int>("getWidth");
        int height = bitmap.Call<int>("getHeight");

        Texture2D tex1 = new Texture2D(w, height, TextureFormat.ARGB32, false);
        int i = 0;
        // Android bitmap rows run top down and Texture2D rows run bottom up, so j falls as i
        // rises; with height 4, source row 0 goes to texture row 3.
        int j = height - 1;
        while (i < height)
		{
			for (int k = 0; k < w; k++)
			{	
				int p = bitmap.Call<int>("getPixel", new object[] { k, i });
				// getPixel packs ARGB into one int, so 0x80FF0000 gives red 1, green 0, blue 0 and
				// alpha 128/255.
				tex1.SetPixel(k, j, new Color((byte)(p >> 16) / 255.0f, (byte)(p >> 8) / 255.0f, (byte)p / 255.0f, (byte)(p >> 24) / 255.0f));
			}

            i++;
            j--;
		}
		tex1.Apply();
        // The Java bitmap is recycled only after Apply has copied every pixel into the texture.
        bitmap.Call("recycle");

        return tex1;
    }
}

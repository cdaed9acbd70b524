/*
 * Static bridge from Unity C# to three Java classes on Android, reached through AndroidJavaClass
 * static calls: one for the device id, a key/value store, a temporary key and local notifications;
 * one for voice recording and playback; one for a push service. Every method builds a fresh
 * AndroidJavaClass and returns the Java result directly, so the only shared state is the two
 * class-name fields. The C# side enforces no call order; any needed sequence is left to the Java
 * classes.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class AndroidPlatform
{	
    /// <summary>
    /// Java class used by the recording and playback methods; the device, storage and notification
    /// methods name their own class inline instead.
    /// </summary>
    private const string classname = "com.belravel.oggspeex.OggSpeexController";
    /// <summary>
    /// Java class used by the four push-service methods; unlike classname it is a mutable static
    /// field, though nothing in this class reassigns it.
    /// </summary>
    private static string clsname = "com.belravel.ps.PushManager";
    
    [MethodImpl(MethodImplOptions.NoInlining)]
	public static void RenameReturnToSend()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RenameReturnToDone()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetDeviceID()
    {
        // A new class handle is built on every call; the null branch returns an empty string as
        // the fallback id.
        AndroidJavaClass androidCls = new AndroidJavaClass("com.branevia.AndroidMachine");
        if (androidCls == null)
        {
            Debug.Log("No class: com.branevia.AndroidMachine");
            return "";
        }
        string id = androidCls.CallStatic<string>("getUDID");
        // Strips every hyphen from the Java id, so a value such as 1a2b-3c4d becomes 1a2b3c4d; all
        // other characters and their case are kept.
        id = id.Replace("-", "");

        return id;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetValue(string key, string def)
    {
        AndroidJavaClass androidClass = new AndroidJavaClass("com.branevia.AndroidMachine");
        if (androidClass == null)
        {
            Debug.Log("No class: com.branevia.AndroidMachine");
            return def;
        }
        // Both key and def go to Java, so the Java side chooses the value for a missing key; def
        // is returned from C# only on the null branch.
        string value = androidClass.CallStatic<string> ("getStaticValue", key, def);

		return value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool SetValue(string key, string value)
    {
        AndroidJavaClass androidClass = new AndroidJavaClass("com.branevia.AndroidMachine");
        if (androidClass == null)
        {
            Debug.Log("No class: com.branevia.AndroidMachine");
            return false;
        }

        // The bool from Java is returned unchanged, and false is also the C# fallback, so a caller
        // cannot tell the two cases apart.
        return androidClass.CallStatic<bool>("setStaticValue", key, value);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetTmpKey()
    {
        AndroidJavaClass androidClass = new AndroidJavaClass("com.branevia.AndroidMachine");
        if (androidClass == null)
        {
            Debug.Log("No class: com.branevia.AndroidMachine");
            return "";
        }
        string tmpKey = androidClass.CallStatic<string> ("getTmpKey");
        // The retrieved key is written to the Unity log on every call.
        Debug.Log("Android call: GetTmpKey() = " + tmpKey);

        return tmpKey;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool SetTmpKey(string tmpKey)
    {
        AndroidJavaClass androidClass = new AndroidJavaClass("com.branevia.AndroidMachine");
        if (androidClass == null)
        {
            Debug.Log("No class: com.branevia.AndroidMachine");
            return false;
        }
        // The key is logged before the Java call, so it appears in the log even if that call then
        // throws.
        Debug.Log("Android call: SetTmpKey(" + tmpKey + ")");

        return androidClass.CallStatic<bool>("setTmpKey", tmpKey);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	public static void PushNotification (int id, string title, string text)
	{
        AndroidJavaClass androidClass = new AndroidJavaClass("com.branevia.AndroidMachine");
        if (androidClass == null)
        {
            Debug.Log("No class: com.branevia.AndroidMachine");
            return;
        }
        
        // Arguments are forwarded in the order id, title, text, which must match the parameter
        // order of the Java static method.
        androidClass.CallStatic("PushNotification", id, title, text);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ClearAllNotification()
    {
        AndroidJavaClass androidClass = new AndroidJavaClass("com.branevia.AndroidMachine");
        if (androidClass == null)
        {
            Debug.Log("No class: com.branevia.AndroidMachine");
            return;
        }

        // Takes no arguments; which notifications get cleared is decided entirely by the Java
        // side.
        androidClass.CallStatic("ClearAllNotification");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool StartRecord()
    {
        AndroidJavaClass androidClass = new AndroidJavaClass(classname);
        if (androidClass == null)
        {
            Debug.Log("No class: com.belravel.oggspeex.OggSpeexController");
            return false;
        }
        // Recording methods return the Java result unchanged; a false here may come from Java or
        // from the null branch.
        bool ret = androidClass.CallStatic<bool>("StartRecord");
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool StopRecord()
    {
        AndroidJavaClass androidClass = new AndroidJavaClass(classname);
        if (androidClass == null)
        {
            Debug.Log("No class: com.belravel.oggspeex.OggSpeexController");
            return false;
        }
        bool ret = androidClass.CallStatic<bool>("StopRecord");
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool StartPlay(string filename)
    {
        AndroidJavaClass androidClass = new AndroidJavaClass(classname);
        if (androidClass == null)
        {
            Debug.Log("No class: com.belravel.oggspeex.OggSpeexController");
            return false;
        }
        // The filename is passed through without any check or path change.
        bool ret = androidClass.CallStatic<bool>("StartPlay", filename);
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool StopPlay()
    {
        AndroidJavaClass androidClass = new AndroidJavaClass(classname);
        if (androidClass == null)
        {
            Debug.Log("No class: com.belravel.oggspeex.OggSpeexController");
            return false;
        }
        bool ret = androidClass.CallStatic<bool>("StopPlay");
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string NameOfTheRecordedVoice()
    {
        AndroidJavaClass androidClass = new AndroidJavaClass(classname);
        if (androidClass == null)
        {
            Debug.Log("No class: com.belravel.oggspeex.OggSpeexController");
            return "";
        }
        // Returns whatever name Java reports; the C# fallback is an empty string.
        string ret = androidClass.CallStatic<string>("NameOfTheRecordedVoice");
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double RecordedTimeInterval()
    {
        AndroidJavaClass androidClass = new AndroidJavaClass(classname);
        if (androidClass == null)
        {
            Debug.Log("No class: com.belravel.oggspeex.OggSpeexController");
            return 0;
        }
        // The interval comes back as a double; 0 is the fallback on the null branch, in whatever
        // unit Java uses.
        double ret = androidClass.CallStatic<double>("RecordedTimeInterval");
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsRecordingFinished()
    {
        AndroidJavaClass androidClass = new AndroidJavaClass(classname);
        if (androidClass == null)
        {
            Debug.Log("No class: com.belravel.oggspeex.OggSpeexController");
            return false;
        }
        bool ret = androidClass.CallStatic<bool>("IsRecordingFinished");
        return ret;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetPushRequesterInfo()
    {
        Debug.Log("SetPushRequesterInfo");
        AndroidJavaClass androidClass = new AndroidJavaClass(clsname);
        if (androidClass == null)
        {
            Debug.Log("No class: clsname");
            return;
        }
        // Every argument is fixed in code, two integer zeros around three string values, with
        // nothing taken from the caller, so changing the push registration means editing this
        // call.
        androidClass.CallStatic("SetPushRequesterInfo", 0, "belravel_lysc_ios", "53001", "YOUR_PUSH_APP_SECRET",
            0);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void StartPushService()
    {
        Debug.Log("StartPushService");
        AndroidJavaClass androidClass = new AndroidJavaClass(clsname);
        if (androidClass == null)
        {
            Debug.Log("No class: clsname");
            return;
        }
        // Start, bind and unbind each log their name and then call the same-named Java method with
        // no arguments.
        androidClass.CallStatic("StartPushService");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void BindPushService()
    {
        Debug.Log("BindPushService");
        AndroidJavaClass androidClass = new AndroidJavaClass(clsname);
        if (androidClass == null)
        {
            Debug.Log("No class: clsname");
            return;
        }
        androidClass.CallStatic("BindPushService");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void UnbindPushService()
    {
        Debug.Log("UnbindPushService");
        AndroidJavaClass androidClass = new AndroidJavaClass(clsname);
        if (androidClass == null)
        {
            Debug.Log("No class: clsname");
            return;
        }
        // No C# state records whether a bind is active, so calls here are not matched against
        // BindPushService.
        androidClass.CallStatic("UnbindPushService");
    }

}

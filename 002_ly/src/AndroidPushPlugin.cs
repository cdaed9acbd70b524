/*
 * Starts an Android notification service when this component starts. Start calls the parameterless
 * StartService, which hands three fixed strings to the static overload. That overload passes them
 * unchanged to the static Java method startService4Unity through AndroidJavaClass.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class AndroidPushPlugin : MonoBehaviour {
    [MethodImpl( MethodImplOptions.NoInlining )]
    private void StartService() 
    {
        StartService("53001", "1069", "YOUR_PUSH_SERVICE_HASH");	
	}
	// Use this for initialization	
    [MethodImpl( MethodImplOptions.NoInlining )]
    void Start () 
    {
        StartService();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void StartService(string serverId, string userId, string hash)
    {
        // 通过java类名获取到对应的class，这个java类就是我们前边建立那个了			
        AndroidJavaClass jc = new AndroidJavaClass("com.belravel.android.common.NotificationService");
        if (jc == null)
        {
            Debug.Log("class not found: com.belravel.android.common.NotificationService");
            return;
        }
        jc.CallStatic("startService4Unity", serverId, userId, hash);	
    }
}

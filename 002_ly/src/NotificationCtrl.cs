/*
 * Asks for alert, badge and sound remote notifications at start. It then polls every frame until a
 * device token appears, and sends it once to the portal client as a hyphen-separated hex string.
 */
using System;
using UnityEngine;

public class NotificationCtrl : MonoBehaviour
{
    private bool mTokenSent;

    private void Start()
    {
        NotificationServices.RegisterForRemoteNotificationTypes(RemoteNotificationType.Alert | RemoteNotificationType.Badge | RemoteNotificationType.Sound);
    }

    private void Update()
    {
        if (!this.mTokenSent)
        {
            byte[] deviceToken = NotificationServices.deviceToken;
            if (deviceToken != null)
            {
                veltalix.PortalClient.GetInstance().RegisterNotificationToken(BitConverter.ToString(deviceToken));
                // The flag is set only after a send, so polling goes on for as long as the token
                // is still null.
                this.mTokenSent = true;
            }
        }
    }
}

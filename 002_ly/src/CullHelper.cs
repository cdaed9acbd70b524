/*
 * Forwards this renderer's visibility changes as OnBecameVisible/OnBecameInvisible messages to
 * mkSendMessageRoot if set, otherwise to the hierarchy root. When this object is itself the root
 * and no target is set, nothing is sent, since Unity already delivers these callbacks to it.
 */
using UnityEngine;

public class CullHelper : MonoBehaviour
{
    public Transform mkSendMessageRoot;
    // Use this for initialization
    void Awake()
    {

    }


    void OnBecameVisible()
    {
        if (mkSendMessageRoot != null)
        {
            mkSendMessageRoot.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
        }
        else if (transform.root != transform)
        {
            transform.root.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnBecameInvisible()
    {
        if (mkSendMessageRoot != null)
        {
            mkSendMessageRoot.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
        }
        else if (transform.root != transform)
        {
            transform.root.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
        }
    }
}

using UnityEngine;

/// <summary>
/// Receives the message that a tapped link of an HTML label sends (HtEngine.LinkFunctionName, "onLinkClicked") and
/// reports the link, with the object, through onLickClick.
/// </summary>
public class UIHtmlEventListener : MonoBehaviour
{
    public delegate void OnLinkClick(GameObject senderGo, string link);

    public OnLinkClick onLickClick = null;

    void onLinkClicked(string link)
    {
        if (onLickClick != null)
        {
            onLickClick(gameObject, link);
        }
    }

    public static UIHtmlEventListener Get(GameObject go)
    {
        UIHtmlEventListener listener = go.GetComponent<UIHtmlEventListener>();
        if (null == listener)
        {
            listener = go.AddComponent<UIHtmlEventListener>();
        }
        return listener;
    }
}

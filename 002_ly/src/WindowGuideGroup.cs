/*
 * Hides and shows the guide highlights of one window. Init indexes the prefab's element array into
 * a dictionary by GameObject name and hides each element. It then gives every element named in the
 * group's table data its info and the shared click callback. ShowCurrent keeps at most one element
 * visible at a time and tracks it in mkCurrentElement. OnDestroy destroys the elements'
 * GameObjects along with the group. Init has to run before ShowCurrent, since lookups only see
 * names that Init added.
 */
using UnityEngine;
using System.Collections.Generic;
using ly;

/// <summary>
/// 窗口引导组
/// </summary>
public class WindowGuideGroup : MonoBehaviour
{
    /// <summary>
    /// Name lookup filled only by Init; Dictionary.Add throws if two elements share a GameObject
    /// name, or if Init runs twice on the same group.
    /// </summary>
    Dictionary<string, WindowGuideElement> mkAllGuideElement = new Dictionary<string, WindowGuideElement>();
    public WindowGuideElement mkCurrentElement;
    public DBWindowGuide.GroupInfo mkGroupInfo;
    public WindowGuideElement[] mkAllElement;
    public void Init(DBWindowGuide.GroupInfo kGroupInfo, WindowGuideElement.OnClickFunc kOnClick)
    {
        mkGroupInfo = kGroupInfo;
        if (null != mkAllElement)
        {
            foreach (WindowGuideElement element in mkAllElement)
            {
                if (element.transform.parent != this)
                {
                    mkAllGuideElement.Add(element.name, element);
                    element.Hide();
                }
            }
        }
        IEnumerable<DBWindowGuide.ElementInfo> kAllInfo = kGroupInfo.GetAllInfo();
        WindowGuideElement kElement;
        foreach (DBWindowGuide.ElementInfo kInfo in kAllInfo)
        {
            // Table rows whose element name has no matching object are skipped without error.
            kElement = GetElementByName(kInfo.mstrElementName);
            if (null != kElement)
            {
                kElement.Init(kInfo);
                kElement.mkOnClick = kOnClick;
            }
        }
    }

    public WindowGuideElement GetElementByName(string strElement)
    {
        WindowGuideElement kElement = null;
        if(mkAllGuideElement.TryGetValue(strElement, out kElement))
        {
            return kElement;
        }
        return null;
    }

    public void ShowCurrent(string strElement)
    {
        if (null != mkCurrentElement)
        {
            // Asking again for the element already shown returns early, so it is not hidden and
            // shown again.
            if (mkCurrentElement.mkDBElementInfo.mstrElementName.Equals(strElement))
            {
                return;
            }
            else
            {
                mkCurrentElement.Hide();
            }
        }
        // A name not in the lookup leaves mkCurrentElement null, so the element hidden above stays
        // hidden and nothing is shown.
        if (mkAllGuideElement.TryGetValue(strElement, out mkCurrentElement))
        {
            if (null != mkCurrentElement)
            {
                mkCurrentElement.Show();
            }
        }
        else
        {
            mkCurrentElement = null;
        }
    }

    void OnDestroy()
    {
        if (mkAllElement != null)
        {
            foreach (var item in mkAllElement)
            {
                if (item != null && item.gameObject != null)
                {
                    Destroy(item.gameObject);
                }
            }
        }
    }
}

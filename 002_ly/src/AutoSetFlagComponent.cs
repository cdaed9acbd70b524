/*
 * On Awake, gives TagName as the tag to this object and, recursively, to every descendant, so the
 * whole hierarchy shares one tag.
 */
using UnityEngine;

/// <summary>
/// 在LEvel的时候, 就会自动给挂上相应的TAG
/// </summary>
[AddComponentMenu("CustomComponent/Auto Set Flag Component")]
public class AutoSetFlagComponent : MonoBehaviour {

    public string TagName;
    void Awake()
    {
        UpdateFlags(this.gameObject);
    }
    void UpdateFlags(GameObject kGameObj)
    {
        if(kGameObj==null)
        {
            return;
        }

        kGameObj.tag = TagName;

        for (int i = 0; i < kGameObj.transform.childCount; ++i)
        {
            UpdateFlags(kGameObj.transform.GetChild(i).gameObject);
        }
    }
}

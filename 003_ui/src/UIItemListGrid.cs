using UnityEngine;

/// <summary>
/// Grid whose children are the items of a list, fetched by index in child order.
/// </summary>
public class UIItemListGrid : UIGrid
{
    public int GetItemCount()
    {
        return transform.childCount;
    }

    public GameObject GetItem(int index)
    {
        return transform.GetChild(index).gameObject;
    }
}

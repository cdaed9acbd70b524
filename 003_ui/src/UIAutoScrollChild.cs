using UnityEngine;

/// <summary>
/// Pages scrolled to by name (Recenter); onStarted reports each scroll as it begins, when centeredObject already
/// names the page it goes to.
/// </summary>
public class UIAutoScrollChild : UICenterOnChild
{
    public delegate void deleOnStarted();

    public deleOnStarted onStarted = null;

    protected override void OnRecenterStarted()
    {
        if (onStarted != null)
        {
            onStarted();
        }
    }
}

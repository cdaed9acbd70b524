using UnityEngine;

/// <summary>
/// Row of children that the list scrolls through one child at a time: Recenter brings the named child to the middle
/// of the view, and centeredObject is the child shown there.
/// </summary>
public class UIRollFixedDis : UICenterOnChild
{
}

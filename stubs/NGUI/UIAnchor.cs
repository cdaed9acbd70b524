// Stand-in for the widget library: keeps its object at a side of the screen. Screen placement is only drawing, so
// it does nothing; our code only switches it on and off.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}

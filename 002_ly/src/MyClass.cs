/*
 * Unity behaviour that draws one fixed text label at the screen's top-left corner.
 */
using UnityEngine;

using ly;

public class MyClass : MonoBehaviour
{

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 50, 22), "Test in dll");
    }
}

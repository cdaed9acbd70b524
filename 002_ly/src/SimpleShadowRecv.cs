using UnityEngine;

/// <summary>Marks a scene object that shows the simple (blob) shadows; Enable shows or hides its renderer.</summary>
public class SimpleShadowRecv : MonoBehaviour
{
    public bool Enable
    {
        get { Renderer r = GetComponent<Renderer>(); return r != null && r.enabled; }
        set { Renderer r = GetComponent<Renderer>(); if (r != null) r.enabled = value; }
    }
}

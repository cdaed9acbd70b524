/*
 * Registers itself as the command system's jump button on the first Update where none is set. It
 * reports press state through Pressed, which is forced to false while input is disabled.
 */
using UnityEngine;

public class JumpButtonEvent : MonoBehaviour
{
    public bool Pressed
    {
        get { return mPressed; }
    }

    void Start()
    {

    }

    void Update()
    {
        if (Singleton<veltalix.RockCommandSystem>.GetInstance().JumpButton == null)
        {
            Singleton<veltalix.RockCommandSystem>.GetInstance().JumpButton = this;
        }
    }

    void OnPress(bool b)
    {
        if (!veltalix.Game.GetInstance().GetEnableInput())
        {
            mPressed = false;
            return;
        }

        mPressed = b;
    }

    protected bool mPressed = false;
}

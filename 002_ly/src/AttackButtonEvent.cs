/*
 * Registers itself with the RockCommandSystem singleton as the attack button and records whether
 * the button is held from UI press callbacks. It exposes that state read-only through Pressed for
 * polling, and drops presses while game input is disabled.
 */
using UnityEngine;
using ly;

//  攻击button控制事件

public class AttackButtonEvent : MonoBehaviour
{
    public bool Pressed
    {
        get { return mPressed; }
    }
    protected bool mPressed = false;

    //玩家的体力条
    private UISlider     PlayerManaBar;

    // Use this for initialization
    void Awake()
    {	
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //按钮初始化
        if (Singleton<RockCommandSystem>.GetInstance().AttackButton == null)
        {
            Singleton<RockCommandSystem>.GetInstance().AttackButton = this;
        }
        //能量条
        if (PlayerManaBar != null)
        {
            Actor pActor = Game.GetInstance().GetLocalPlayer();
            if (pActor != null) 
            {
                float ratio = pActor.ActorAttribute.mp / (float)pActor.ActorAttribute.mp_max;
                // Maps mana into the upper part of the slider: empty gives 0.58, full gives 1.0,
                // and 50 of 100 gives 0.58 + 0.5 × 0.42 = 0.79.
                PlayerManaBar.sliderValue = 0.58f + ratio * 0.42f;
            }
        }
    }

    // 当在ui上点击时..
    void OnClick()
    {
    }

    // 当在ui上按下时..
    void OnPress(bool b)
    {
        // 检查是否可以打字..
        if (Game.GetInstance().GetEnableInput() == false)
        {
           mPressed = false;
            return;
        }
        mPressed = b;
    }
}

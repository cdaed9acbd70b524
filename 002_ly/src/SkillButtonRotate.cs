/*
 * Sets a sprite's fill amount every frame from the cooldown instance handed in by SetCDInstance,
 * and does nothing until both the sprite and an instance exist.
 */
using ly;
using UnityEngine;

public class SkillButtonRotate : MonoBehaviour
{
    private UISprite skillSprite;

    private CooldownCtrl.CDInstance mkCDInst;

    private void Awake()
    {
        this.skillSprite = base.GetComponent<UISprite>();
    }

    public void SetCDInstance(CooldownCtrl.CDInstance kCDInst)
    {
        this.mkCDInst = kCDInst;
    }

    private void Update()
    {
        if (this.skillSprite != null && this.mkCDInst != null)
        {
            // The float casts avoid integer division: time 3 with life_time 10 gives a fill of
            // 0.7.
            this.skillSprite.fillAmount = 1f - (float)this.mkCDInst.time / (float)this.mkCDInst.life_time;
        }
    }
}

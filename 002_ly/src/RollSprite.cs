/*
 * Spins an object once around its z axis, detal degrees per frame, then disables the component.
 */
using UnityEngine;

public class RollSprite : MonoBehaviour
{
    float curStep = 0;

    float startStep = 0;

    public float detal = 20;

    void Start()
    {
        startStep = transform.localRotation.eulerAngles.z;
    }

    void Update()
    {
        curStep += detal;
        if (Mathf.Abs(curStep) > 360)
        {
            // Clamped to exactly plus or minus 360 so the turn ends on the starting angle.
            curStep = 360 * (curStep > 0 ? 1 : -1);
        }
        transform.localRotation = Quaternion.Euler(0, 0, startStep+curStep);

        if (Mathf.Abs(curStep) >= 360)
        {
            this.enabled = false;
        }
    }


    /// <summary>
    /// Steps an attached TweenRotation by 180 degrees per call and deactivates the object once
    /// curStep reaches 4.
    /// </summary>
    void Continue2()
    {
        TweenRotation tween = this.gameObject.GetComponent<TweenRotation>();
        tween.from = new Vector3(0, 0, 180 * (curStep));
        curStep += 1;
        tween.to = new Vector3(0, 0, 180 * curStep);
        tween.enabled = true;
        if (curStep >= 4) this.gameObject.SetActive(false);
    }
}

/*
 * Each frame, clamps the object to the ground height plus mfDisToGround whenever it is at or below
 * that height, then runs every grounded callback. The callbacks run again on every frame it stays
 * there, because none are removed after being called.
 */
using UnityEngine;
using System.Collections.Generic;
using ly;

public class GroundCheckComponent : MonoBehaviour
{
    List<ParamBindFunction> mkGroundedCallbackList = new List<ParamBindFunction>();
    float mfDisToGround = 0.0f;

    public void Init(float fDisToGround)
    {
        mfDisToGround = fDisToGround;
    }

    public void AddGroundedCallBack(ParamBindFunction kCallback)
    {
        mkGroundedCallbackList.Add(kCallback);
    }
    // Update is called once per frame
    void Update()
    {
        float fGroundY = Game.GetInstance().MainInterface.GetHeight(transform.position.x, transform.position.z);
        float fY = fGroundY + mfDisToGround;
        if (transform.position.y <= fY)
        {
            transform.position = new Vector3(transform.position.x, fY, transform.position.z);
            foreach (ParamBindFunction kCallback in mkGroundedCallbackList)
            {
                kCallback.Call();
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trail behind a swung weapon: each Itterate samples the weapon's position and up direction, and UpdateTrail drops
/// the samples older than the trail's time, which moves toward desiredTime by one second a second. height is the
/// width of the trail along the up direction. The trail mesh is not drawn.
/// </summary>
public class WeaponTrail : MonoBehaviour
{
    public float height         = 2f;
    public float time           = 2f;
    public float desiredTime    = 2f;

    private List<TronTrailSection> mSections = new List<TronTrailSection>();

    public void Itterate(float itterateTime)
    {
        TronTrailSection section = new TronTrailSection(transform.position, itterateTime);
        section.upDir = transform.up;
        mSections.Insert(0, section);
    }

    public void UpdateTrail(float currentTime, float deltaTime)
    {
        time = time < desiredTime ? Mathf.Min(time + deltaTime, desiredTime) : Mathf.Max(time - deltaTime, desiredTime);
        while (mSections.Count > 0 && currentTime - mSections[mSections.Count - 1].time > time)
        {
            mSections.RemoveAt(mSections.Count - 1);
        }
    }

    public void ClearTrail()
    {
        mSections.Clear();
    }
}

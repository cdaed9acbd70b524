/*
 * Drives the required WeaponTrail every frame with game time: it calls Itterate while the trail's
 * time is positive, otherwise clears it, then updates the trail.
 */
using UnityEngine;

/// <summary>
/// 这个是测试weapontrail脚本
/// </summary>
[AddComponentMenu("Test/Weapon Trail Test")]
[RequireComponent(typeof(WeaponTrail))]
public class TestWeaponTrail : MonoBehaviour 
{
    private WeaponTrail mkWeaponTrail = null;

    private void Awake()
    {
        mkWeaponTrail = GetComponent<WeaponTrail>();
    }

    private void Update()
    {
        // 刷新轨迹
        if (mkWeaponTrail.time > 0.0f)
        {
            mkWeaponTrail.Itterate(Time.time);
        }
        else
        {
            mkWeaponTrail.ClearTrail();
        }

        mkWeaponTrail.UpdateTrail(Time.time, Time.deltaTime);
    }
}

/*
 * Once enabled, fires attack AttackID from the same object's Actor every AttackCycle seconds, and
 * stops after the first attack when AttackOnce is set. Start disables it, so it waits to be
 * enabled.
 */
using ly;
using UnityEngine;

/// <summary>
/// 测试自动攻击
/// </summary>
[AddComponentMenu("Test/Auto Attack Test")]
public class TestAutoAttack : MonoBehaviour 
{
	public int AttackID = 0;
	public float AttackCycle = 3.0f;
	public bool AttackOnce = true;
	
	private Actor mkActor = null;
	private float mfAttackTime = 0.0f;
	
	private void Start()
	{
		mkActor = GetComponent<Actor>();
		enabled = false;
        mfAttackTime = 0.0f;
    }

	private void Update()
	{
		mfAttackTime += Time.deltaTime;
        if (mfAttackTime >= AttackCycle)
        {
            // Subtracting keeps the overshoot: 3.5 s accumulated with a 3 s cycle leaves 0.5 s.
            mfAttackTime -= AttackCycle;

            if (AttackID != 0 && mkActor != null)
            {
                mkActor.AttackCtrl.Attack((uint)AttackID);
                if (AttackOnce)
                {
                    enabled = false;
                }
            }
        }
    }
	
	private void OnEnable()
	{
		mfAttackTime = 0.0f;
	}
}

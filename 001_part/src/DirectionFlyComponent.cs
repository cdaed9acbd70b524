/*
 * Moves the transform in world space along a velocity set by Init as direction times speed. After
 * each step, the vertical component drops by the gravitation rate per second.
 */
using UnityEngine;

public class DirectionFlyComponent : AutoTransfromComponent
{
	public Vector3 mkTransDir		= Vector3.zero;
	float mfGravitation = 0.0f;

	public void Init(float fSpeed, Vector3 kDir, float fGravitation)
	{
		mkTransDir			= kDir * fSpeed;
		mfGravitation		= fGravitation;
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Translate(mkTransDir * Time.deltaTime, Space.World);
		mkTransDir.y -= mfGravitation * Time.deltaTime;
	}
}

/*
 * Caps a particle system's live count by stopping it at MaxCount and later resuming it from the
 * time it would have reached.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemController : MonoBehaviour
{
    public int MaxCount = -1;

    private bool mbStopByController;

    private float mfSaveTime;
    void Start()
    {

    }

    void Update()
    {
        if(mbStopByController)
        {
            // While stopped, saved time keeps advancing so playback resumes where it would have
            // been.
            mfSaveTime += Time.deltaTime;
        }

        if(MaxCount != -1 && particleSystem.particleCount >= MaxCount)
        {
            mbStopByController = true;
            mfSaveTime = particleSystem.time;
            particleSystem.Stop();
            return;
        }

        if(mbStopByController)
        {
            // A non-looping system whose saved time is past its duration stays stopped.
            if(particleSystem.loop==false && mfSaveTime>particleSystem.duration)
            {
                return;
            }
            mbStopByController = false;
            particleSystem.Play();
            particleSystem.time = mfSaveTime;
        }   
    }
}

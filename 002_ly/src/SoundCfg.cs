/*
 * Hands every AudioSource on this object to veltalix.EffectManager.InitSound once at Start.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundCfg : MonoBehaviour
{
    void Start()
    {
        AudioSource[] sources = GetComponents<AudioSource>();
        foreach (AudioSource some in sources)
        {
            veltalix.EffectManager.InitSound(some);
        }
    }
}

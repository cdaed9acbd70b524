/*
 * Keeps the audio data given to Init and hands it to EffectManager.BindAudio each time the object
 * is enabled, if that data is not null.
 */
using UnityEngine;
using ly;

public class BindSoundComponent : MonoBehaviour {

    EffectManager.AudioData mkBindData;

    public void Init(EffectManager.AudioData kBindData)
    {
        mkBindData = kBindData;
    }

    private void OnEnable()
    {
        if (mkBindData != null)
        {
            EffectManager.BindAudio(mkBindData);
        }
    }
}

/*
 * Waits for an AudioSource to finish and then passes it to the callback given at construction. The
 * clip must be non-null.
 */
using EvdeMex.App.ReversiD.Assets;
using AudioType = EvdeMex.App.ReversiD.Assets.AudioType;
using UnityEngine;

public class AudioPlayOperation : AssetAsyncOperation
{
    public AudioPlayOperation(AudioType audioType, AudioSource source, System.Action<AudioSource> finishCallback)
    {
        this.audioType      = audioType;
        this.audioSource    = source;
        this.finishCallback = finishCallback;
    }

    public AudioType audioType      { get; private set; }
    public AudioSource audioSource  { get; private set; }

    private System.Action<AudioSource> finishCallback { get; set; }
    protected override bool IsDone()
    {
        // Finished means the clip is unloaded, or the clip is loaded on an active, enabled source
        // that has stopped playing. A clip that is still loading, or a source that is inactive or
        // disabled, keeps the operation waiting.
        return audioSource.clip.loadState == AudioDataLoadState.Unloaded ||
               (audioSource.clip.loadState == AudioDataLoadState.Loaded && audioSource.isActiveAndEnabled && !audioSource.isPlaying);
    }

    protected override void OnUpdateEnd()
    {
        // The callback is invoked without a null check, so the constructor must be given a
        // non-null one.
        finishCallback.Invoke(audioSource);
    }
}

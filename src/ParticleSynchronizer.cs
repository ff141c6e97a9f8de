/*
 * Restarts particle systems whenever the object is enabled, optionally fast-forwarding them to the
 * current point of a shared time cycle so that separate instances play in step.
 */
using UnityEngine;

public class ParticleSynchronizer : MonoBehaviour
{
    public ParticleSystem TargetParticle;
    public float Cycletime = 2f;

    public bool UseGlobalTimeline = true; // アプリ起動からの経過時間でシンクロする場合はこっちを有効に

    private ParticleSystem[] ps;

    public ParticleSynchronizer()
    {
    }

    private void Awake()
    {
        if (this.TargetParticle == null)
        {
            // With no target set, every ParticleSystem on this object and its children is
            // synchronised.
            this.ps = this.gameObject.GetComponentsInChildren<ParticleSystem>();
        }
        else
        {
            this.ps = new ParticleSystem[1] {this.TargetParticle};
        }
    }

    private void OnEnable()
    {
        if (this.ps == null)
        {
            return;
        }

        foreach (ParticleSystem particle in this.ps)
        {
            PlayParticle(particle, this.Cycletime, this.UseGlobalTimeline);
        }
    }

    public static void PlayParticle(ParticleSystem particle, float cycletime, bool reqSync)
    {
        // Example: 5.3 seconds since startup with a cycle time of 2 gives 5.3 % 2 = 1.3 seconds of
        // pre-simulation. With syncing off, playback starts from zero.
        var simulateTime = reqSync ? Time.realtimeSinceStartup % cycletime : 0f;

        particle.gameObject.SetActive(true);

        // Stopping and clearing first removes leftover particles, so Simulate rebuilds the state
        // from scratch before Play resumes from that point.
        particle.Stop(true);
        particle.Clear(true);
        particle.Simulate(simulateTime, true, true);
        particle.Play(true);
    }
}

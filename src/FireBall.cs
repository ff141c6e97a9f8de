/*
 * Animates one pooled fireball, made of a main particle system plus a sub effect with a trail
 * created in Awake. Show switches it on at a fixed height and can grow it in. Shoot returns a
 * routine that flies it along a sideways arc to a world point and then hands it back to
 * BattleObjectPool.FBPool. Tween callbacks only change size_max, lifetime and subDelay, and
 * FixedUpdate applies them to the particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Battles.Presentations;

public class FireBall : MonoBehaviour
{
    /// <summary>
    /// Shared counter that gives each instance its own id for ToString.
    /// </summary>
    private static int sid = 0;
    private int id = 0;

    private ParticleSystem ps;
    private ParticleSystem.MainModule ps_main;
    private ParticleSystem sub;
    private ParticleSystem.MainModule sub_main;

    private static Vector3 V3_ZERO_ONE_ZERO = new Vector3(0, 1f, 0);
    Vector3 fball_dest = Vector3.zero;
    Vector3 loc = Vector3.zero;
    private TrailRenderer _trail;

    private void Awake()
    {
        id = sid;
        sid++;

        ps = base.gameObject.GetComponent<ParticleSystem>();
        ps_main = ps.main;
        lifetime = ps_main.startLifetime.constant;
        size_max = MAX_SIZE;

        // Sized to the particle cap so GetParticles can read every live particle.
        p = new ParticleSystem.Particle[ps_main.maxParticles];

        // The sub effect is created through ParticleManager and reparented under the fireball.
        // OnDestroy unregisters that effect type.
        var prefab = ParticleManager.Instance.CreateBasicParticle_On_MainCam(BattleBasicParticle.FIREBALL_SUB, Vector3.zero, 0);
        sub = prefab.GetComponent<ParticleSystem>();
        sub_main = sub.main;

        sub.transform.parent = this.transform;
        _trail = sub.GetComponentInChildren<TrailRenderer>();
    }

    private void OnDestroy()
    {
        ParticleManager.Instance.UnRegisterBasicParticle(BattleBasicParticle.FIREBALL_SUB);
    }

    private const float MAX_SIZE = 15f;
    private const float MIN_SIZE = 3f;
    private float size_max;
    private float lifetime;
    private ParticleSystem.Particle[] p;
    private int n;

    void FixedUpdate()
    {
        if (ps == null) return;

        // Applies the size and lifetime chosen by Show or _Shoot to new particles and, below, to
        // live ones, so changes show up within one physics step.
        ps_main.startSize = size_max;
        ps_main.startLifetime = lifetime;

        n = ps.GetParticles(p);
        // The loop covers the whole buffer, but SetParticles writes back only the n particles
        // read.
        for (int i = 0; i < p.Length; i++)
        {
            p[i].startLifetime = lifetime;
            p[i].startSize = ps_main.startSize.constant;
        }
        ps.SetParticles(p, n);

        // subDelay counts Shoot tween updates. From the second update on, the sub effect may emit
        // up to 100 particles, until _Shoot cuts it near the end of the flight.
        if (subDelay > 1)
            sub_main.maxParticles = 100;
    }

    private int subDelay = 0;

    public override string ToString()
    {
        return string.Format("FireBall[{0}]", id);
    }

    public void Show(bool withAnimation)
    {
        this.gameObject.SetActive(true);
        // Sub emission is off and the main renderer is hidden until Shoot makes it visible.
        sub_main.maxParticles = 0;

        ps.GetComponent<Renderer>().enabled = false;
        ps.Play();

        fball_dest = new Vector3(0, c_FireBallPositionY, 0);
        this.transform.localPosition = fball_dest;

        if (withAnimation)
        {
            // Grows size_max from 0 to 5, which is MAX_SIZE divided by 3, over 0.4 seconds with an
            // overshooting ease.
            Tween.Create(0f, 1, 0.4f, 0, Easing.easeOutBack)
                .OnUpdate((v) => {
                    size_max = v * MAX_SIZE / 3f;
                })
                .Play();
        }
    }

    /// <summary>
    /// Nothing happens until the routine runs. Its first step makes the fireball visible, resets
    /// the sub effect and records the start point in world space. The tween then flies it for 0.4
    /// seconds. On completion it stops, optionally spawns a star 1 unit above dest, and returns to
    /// the pool.
    /// </summary>
    public IEnumerator Shoot(Vector3 dest, bool withStar)
    {
        _trail.enabled = true;
        Vector3 from = Vector3.zero;
        
        IEnumerator routine = Routine2.Serial(
                Routine2.Func(() => {
                    if (!ps.isPlaying) Show(false);
                    ps.GetComponent<Renderer>().enabled = true;
                    subDelay = 0;
                    sub.transform.localPosition = V3_ZERO_ONE_ZERO;
                    sub_main.maxParticles = 0;
                    from = this.transform.parent.TransformPoint(fball_dest);
                })
                ,
                Tween.Create(0f, 1f, 0.4f, 0, Easing.linear)
                .OnUpdate((v) => {
                    subDelay++;
                    _Shoot(v, from, dest, 10f);
                })
                .OnComplete(() => {
                    ps.Stop();
                    _trail.enabled = false;
                    if (withStar)
                        ParticleManager.Instance.CreateBasicParticle_On_MainCam(BattleBasicParticle.STAR, dest + new Vector3(0, c_StarDestinationHeight, 0), 1.5f);
                    BattleObjectPool.FBPool.Return(this);
                })
                .ToRoutine()
            );
        return routine;
    }

    private const float c_FireBallPositionY = 0.55f;
    private const float c_StarDestinationHeight = 1;
    /// <summary>
    /// Follows the straight line from beginLoc to endLoc plus a sideways bulge, h times length,
    /// added to x and subtracted from z. Since h = sin(πt) is 0 at both ends, the path starts and
    /// ends exactly on the endpoints. At t = 0.5 with length 10, the offset is half of diff plus
    /// (10, 0, -10).
    /// </summary>
    private void _Shoot(float t, Vector3 beginLoc, Vector3 endLoc, float length)
    {
        var diff = endLoc - beginLoc;
        var h = Mathf.Sin(Mathf.PI * t);
        this.loc.x = diff.x * t + h * length;
        this.loc.y = diff.y * t;
        this.loc.z = diff.z * t + h * -length;
        this.transform.position = beginLoc + loc;

        // Size shrinks linearly from 15 at t = 0 to 3 at t = 1, the same values as MAX_SIZE and
        // MIN_SIZE.
        this.size_max = (1 - t) * 12f + 3f;
        this.lifetime = (MathUtils.easeInQuad(0.4f, 0.2f, t));

        // After 92 percent of the flight the sub effect stops emitting.
        if (t > 92f/100f)
        {
            if (sub != null)
                sub_main.maxParticles = 0;
        }
    }
}

internal class InheritVelocityFixer : MonoBehaviour
{

}

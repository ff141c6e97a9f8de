namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    using UnityEngine;

    /// <summary>
    /// <c>go.PlayParticle()</c>: the extension form of <see cref="ParticleManager.PlayParticle(GameObject, bool, ParticleSystem)"/>.
    /// </summary>
    public static class ParticleExtensions
    {
        public static void PlayParticle(this GameObject particle, bool reqSync = false, ParticleSystem targetParticle = null)
        {
            ParticleManager.PlayParticle(particle, reqSync, targetParticle);
        }
    }
}

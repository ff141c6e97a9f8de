/*
 * After a wait taken from the child particle's playback time, asks ParticleManager to destroy the
 * board particle with this UqId.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 猛毒がうまく死なない現象が起きているため、
/// クールダウンが終わっているのに猛毒が残っている場合は死体エフェクトのままとする
/// </summary>

public class KillDeadlyPoison : MonoBehaviour
{
    /// <summary>
    /// Must be set before Start's wait ends.
    /// </summary>
    public string UqId { get; set; }

    IEnumerator Start()
    {
        var particle = this.transform.Find("Icon_PS_DEADLY_2").GetComponent<ParticleSystem>();

        // 秒数を割り出す
        var time = particle.time % 2;

        // The wait is the particle's time modulo 2, so 3.5 s of playback gives 1.5 s.
        yield return new WaitForSeconds(time);
        EvdeMex.App.ReversiD.Battles.Presentations.ParticleManager.Instance.DestroyBoardParticle(UqId);
    }
}

/*
 * Reuses the count-based on-board flow of SkillDisplay_DMGByCount, with the same per-piece
 * stagger, BONUS counting and callback on the last piece. It changes only the particle spawned on
 * each piece, which is a fixed heal asset. The constructor forwards every argument to the base and
 * sets HasOnBoardEffect again.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class SkillDisplay_Corp : SkillDisplay_DMGByCount
    {
        public SkillDisplay_Corp(
            GameObject cell, string skillID, float value,
            HpBar dest,
            List<Transform> pieces,
            Rect? range = null)
            : base(cell, skillID, value, dest, pieces, range)
        {
            HasOnBoardEffect = true;
        }

        /// <summary>
        /// The inherited FxOnBoard calls this once per piece. It yields each frame until the
        /// request finishes, then attaches a tagged particle to the piece with a 5 second LifeTime.
        /// </summary>
        protected override IEnumerator ShowParticle(Transform t)
        {
            var request = AssetBundleUtils.LoadBattleSkillParticle("B_HL1");
            while (request.keepWaiting)
            {
                yield return null;
            }

            var original = request.GetAsset<GameObject>();
            var go = Object.Instantiate(original);
            go.tag = Tags.BOARD_PARTICLE.ToString();
            var tf = go.transform;
            tf.parent = t;
            tf.localPosition = Vector3.zero;
            tf.localRotation = Quaternion.identity;
            tf.localScale = Vector3.one;
            go.AddComponent<LifeTime>().Time = 5f;
        }
    }
}

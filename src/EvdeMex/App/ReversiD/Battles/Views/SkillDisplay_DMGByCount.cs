/*
 * Plays a damage skill's on-board effect: for each piece transform it spawns a particle and
 * increments the BONUS expression, staggering the pieces in time. FxOnBoard drives the sequence
 * and calls the virtual ShowParticle per piece, which subclasses override to change the particle
 * asset. The caller's callback is chained only onto the last piece's step.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class SkillDisplay_DMGByCount : SkillDisplay
    {
        public List<Transform> Locations { get; private set; }

        public SkillDisplay_DMGByCount(
            GameObject cell, string skillID, float value,
            HpBar dest,
            List<Transform> pieces,
            Rect? range = null)
            : base(cell, skillID, value, dest, range)
        {
            Locations = pieces;
            HasOnBoardEffect = true;
        }

        public override IEnumerator FxOnBoard(IEnumerator callback)
        {
            // The BONUS expression is added here, before the per-piece steps that fetch it through
            // GetExpression, and even when only one piece exists.
            AddExpression(ExpressionType.BONUS);
            float i = 0;
            var c = Locations.Count;
            // A count of exactly one gives an empty routine, and callback is skipped. Otherwise
            // piece j waits j*0.1 seconds, because i counts up as ToArray walks the pieces in
            // order; for example, four pieces start at 0, 0.1, 0.2 and 0.3. The last piece also
            // starts callback 0.1 seconds after its own start.
            return c == 1
                ? Routine.Empty()
                : Routine.Parallel(Locations.Select((t, j) =>
                {
                    var a = Routine2.Parallel(
                        ShowParticle(t),
                        GetExpression(ExpressionType.BONUS).Increment(true));
                    return Routine.Then(
                        (i++) * 0.1f,
                        j == c - 1 ? Routine2.Parallel(a, Routine2.Then(0.1f, callback)) : a);
                }).ToArray());
        }

        /// <summary>
        /// Yields each frame until the asset bundle request completes. It then parents the instance
        /// under t with zero offset, unit scale and identity rotation, so the particle sits on the
        /// piece for 5 seconds.
        /// </summary>
        protected virtual IEnumerator ShowParticle(Transform t)
        {
            var request = AssetBundleUtils.LoadBattleSkillParticle("B_DMG1");
            while (request.keepWaiting)
            {
                yield return null;
            }
            var _boardParticle = Object.Instantiate(request.GetAsset<GameObject>());
            _boardParticle.transform.parent = t;
            _boardParticle.transform.localPosition = Vector3.zero;
            _boardParticle.transform.localScale = Vector3.one;
            _boardParticle.transform.localRotation = Quaternion.identity;
            _boardParticle.tag = Tags.BOARD_PARTICLE.ToString();
            var lifetime = _boardParticle.AddComponent<LifeTime>();
            lifetime.Time = 5f;
        }
    }
}

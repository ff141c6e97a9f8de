/*
 * Shows a skill's on-board effect by spawning one particle on each piece transform, staggered in
 * time, while the BONUS expression counts up once per piece. The constructor stores the pieces and
 * sets HasOnBoardEffect. FxOnBoard builds one delayed step per piece and attaches the caller's
 * callback only to the last step. ShowParticle waits for an asset load and parents the spawned
 * particle under its piece.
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
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class SkillDisplay_ByFlip : SkillDisplay
    {
        public List<Transform> TargetLocations { get; private set; }

        public SkillDisplay_ByFlip(
            GameObject cell, string skillID, float value, 
            HpBar dest,
            List<Transform> pieces,
            Rect? range = null)
            : base(cell, skillID, value, dest, range)
        {
            TargetLocations = pieces;
            HasOnBoardEffect = true;
        }

        public override IEnumerator FxOnBoard(IEnumerator callback)
        {
            int i = 0;
            int c = TargetLocations.Count;
            // With exactly one piece the result is an empty routine, so no particle appears and
            // callback never runs. Otherwise ToArray walks the pieces in order, so i equals j and
            // piece j starts after j*0.1 seconds; for example, three pieces start at 0, 0.1 and
            // 0.2. Only the last piece also starts callback, 0.1 seconds after its own start.
            return c == 1 ? Routine.Empty() :
                Routine.Parallel(TargetLocations.Select((t, j) =>
                {
                    var a = Routine2.Parallel(
                        ShowParticle(t),
                        GetExpression(ExpressionType.BONUS).Increment(true));
                    return Routine.Then(
                        (i++) * 0.1f,
                        j == c-1 ? Routine2.Parallel(a, Routine2.Then(0.1f, callback)) : a);
                }).ToArray());
        }

        private IEnumerator ShowParticle(Transform t)
        {
            // Skill IDs containing "DMG" get the damage particle; every other ID gets the heal
            // particle.
            string skillName = _skillID.Contains("DMG") ? "B_DMG2" : "B_HL2";
            var request = AssetBundleUtils.LoadBattleSkillParticle(skillName);
            while (request.keepWaiting)
            {
                yield return null;
            }

            var original = request.GetAsset<GameObject>();
            var go = Object.Instantiate(original);
            go.tag = Tags.BOARD_PARTICLE.ToString();
            var tf = go.transform;
            // Parenting with a zeroed local transform places the particle exactly on the piece,
            // and LifeTime is set to 5 seconds.
            tf.parent = t;
            tf.localPosition = Vector3.zero;
            tf.localRotation = Quaternion.identity;
            tf.localScale = Vector3.one;
            go.AddComponent<LifeTime>().Time = 5f;
        }
    }
}

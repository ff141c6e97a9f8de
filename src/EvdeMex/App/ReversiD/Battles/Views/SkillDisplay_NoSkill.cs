/*
 * Stands in for a skill display when no skill applies. It meets the skill display interfaces, but
 * its coroutines yield once and finish, and AddEnhance does nothing. Only positioning and
 * protection calls have any effect, and they go to the wrapped ATKDisplay. The base Display is
 * given null.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class SkillDisplay_NoSkill : Display,IHpBarEffector,ISkillDisplay,IDisplay
    {
        public bool HasOnBoardEffect { get; protected set; }

        public SkillDisplay_NoSkill(ATKDisplay dmgDisp) : base(null)
        {
            DMGDisp = dmgDisp;
            // EnhanceExpressions starts as an empty routine rather than null.
            EnhanceExpressions = Routine2.Empty();
        }

        public ATKDisplay DMGDisp { get; private set; }

        public void SetPosition(float x, float y)
        {
            DMGDisp.SetPosition(x, y);
        }

        public IEnumerator PoisonToHeal()
        {
            yield return null;
        }

        public IEnumerator HealToPoison()
        {
            yield return null;
        }

        public IEnumerator DrainToPoison()
        {
            yield return null;
        }

        public override IEnumerator Hide()
        {
            yield return null;
        }

        /// <summary>
        /// callback is ignored and never runs here.
        /// </summary>
        public IEnumerator FxOnBoard(IEnumerator callback)
        {
            yield return null;
        }

        public void AddProtection(float protection)
        {
            DMGDisp.AddProtection(protection);
        }

        public void AddProtection_For_Undead_Convert(float protection_self)
        {
            DMGDisp.AddProtection_For_Undead_Convert(protection_self);
        }

        public IEnumerator GoToHPBar(int turnCount, float delay = 0, int count = 0)
        {
            yield return null;
        }

        public void AddEnhance(float enhance)
        {

        }

        public IEnumerator EnhanceExpressions { get; private set; }
    }
}

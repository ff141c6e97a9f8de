/*
 * Presents a drain skill: the damage is first shown leaving the opposite HP bar, then the same
 * amount is sent to this display's own bar as healing. DmgVO is tracked alongside an optional
 * enhanced copy. AddEnhance fills that copy, AddProtection keeps its protection value in step, and
 * DrainEffect and GoToHPBar read whichever copy exists. DrainEffect reads the values when Show is
 * called, so enhancement and protection must be applied before that.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class SkillDisplay_Drain : SkillDisplay
    {
        private readonly HpBar _dest_opposite;
        private readonly int _turnCount;

        /// <summary>
        /// Only AddEnhance sets this; null means no enhancement, and DmgVO is used directly.
        /// </summary>
        private HP_DamagePresentationVO? _dmgVO_enhanced;

        public SkillDisplay_Drain(
            GameObject cell, string skillID, float value,
            HpBar dest, HpBar dest_opposite,
            int turnCount,
            Rect? range = null) : base(cell, skillID, value, dest, range)
        {
            _dest_opposite = dest_opposite;
            _turnCount = turnCount;
        }

        private bool _hasEnhance
        {
            get { return _dmgVO_enhanced != null; }
        }

        public override IEnumerator Show()
        {
            // After a 0.6 second wait, the drain FX starts 0.2 seconds later. base.Show follows
            // it, delayed by Calc_Delay only when an enhancement exists.
            return Routine2.Then(0.6f,
                Routine.Serial(
                    //Step1: Dest_Drain Attack
                    Routine2.Then(0.2f, DrainEffect()),
                    //Step2: Dest_Damage Enhance
                    //Step3: Dest_Damage Protection
                    Routine2.Then(_hasEnhance ? Setting_DMGDetail_Type3.Instance.Calc_Delay : 0f, base.Show())
                )
            );
        }

        public override void AddEnhance(float enhance)
        {
            var dmgVO = DmgVO;
            dmgVO.Enhance = enhance;
            // Enhancement scales the base value; for example, base 40 with enhance 1.5 gives a
            // final value of 60. DmgVO is a struct copy here, so it stays unchanged.
            dmgVO.Value_final = STMath.RoundToInt(dmgVO.Value_base * enhance);
            _dmgVO_enhanced = dmgVO;
            NumDisp.Num = dmgVO.Value_final;
        }

        public override void AddProtection(float protection)
        {
            base.AddProtection(protection);
            if (_hasEnhance)
            {
                // The base call stores the new protection on DmgVO only, so it is copied into the
                // enhanced value. The nullable struct must then be reassigned, because it is a
                // value type.
                var enhanced = _dmgVO_enhanced.Value;
                enhanced.Value_Protection = DmgVO.Value_Protection;
                _dmgVO_enhanced = enhanced;
            }
            var dmgVO = _hasEnhance ? _dmgVO_enhanced.Value : DmgVO;
            NumDisp.Num = dmgVO.ValueFinal_WithProtection;
        }

        public override IEnumerator GoToHPBar(int turnCount, float delay = 0, int count = 0)
        {
            var dmgVO = _hasEnhance ? _dmgVO_enhanced.Value : DmgVO;
            // The amount left after protection becomes a plain heal. Enhance and protection are
            // reset to 1 because the value already includes them.
            dmgVO.Value_base = dmgVO.ValueFinal_WithProtection;
            dmgVO.Value_final = dmgVO.Value_base;
            dmgVO.Enhance = 1f;
            dmgVO.Value_Protection = 1f;
            dmgVO.Type = HP_ModifierType.HEAL;
            dmgVO.Value_Protection_For_Undead_Convert = DmgVO.Value_Protection_For_Undead_Convert;
            DmgVO = dmgVO;

            return base.GoToHPBar(turnCount, delay, count);
        }

        private IEnumerator DrainEffect()
        {
            var dmgVO = _hasEnhance ? _dmgVO_enhanced.Value : DmgVO;
            // A DRAIN-typed copy goes to the opposite bar's FX. Both protection fields are taken
            // from DmgVO, where the protection methods store them.
            dmgVO.Type = HP_ModifierType.DRAIN;
            dmgVO.Value_Protection = DmgVO.Value_Protection;
            dmgVO.Value_Protection_For_Undead_Convert = DmgVO.Value_Protection_For_Undead_Convert;
            return _dest_opposite.ShowDrainFX(_turnCount, dmgVO);
        }
    }
}

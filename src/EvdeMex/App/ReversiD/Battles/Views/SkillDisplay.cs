namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Battles.Core.Skills;
    using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
    using EvdeMex.App.ReversiD.Battles.Interfaces;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Utils.Essentials;
    using UnityEngine;

    /// <summary>
    /// スキル表示
    /// The number a skill brings (damage, heal, poison...) shown at its cell, with the skill's
    /// name, which then flies to the HP bar it hits. The kinds of skill display that do more on
    /// the board (by flips, by count, drain) derive from it.
    /// </summary>
    public class SkillDisplay : DamageDisplay, ISkillDisplay, ICalculatable
    {
        public SkillDisplay(GameObject cell, string skillID, float value, HpBar dest, Rect? range = null)
            : base(cell, NumberStyle.WHITE84, CommonDefinition.SkillIdToHpModifierType(skillID), value, dest, range)
        {
            SkillID = skillID;
            _skillID = skillID;
            MainVisible = true;
        }

        public SkillDisplay(GameObject cell, string skillID, float value, HpBar dest, bool mainVisible)
            : base(cell, NumberStyle.WHITE84, CommonDefinition.SkillIdToHpModifierType(skillID), value, dest, null)
        {
            SkillID = skillID;
            _skillID = skillID;
            MainVisible = mainVisible;
        }

        protected string _skillID;

        public string SkillID { get; private set; }

        /// <summary>
        /// Whether the number itself is shown (a skill without a value shows only its name).
        /// </summary>
        public bool MainVisible { get; private set; }

        public bool HasOnBoardEffect { get; protected set; }

        /// <summary>
        /// The effect on the board before the number comes, then callback.
        /// </summary>
        public virtual IEnumerator FxOnBoard(IEnumerator callback)
        {
            return callback ?? Routine2.Empty();
        }

        public virtual void AddEnhance(float enhance)
        {
            var vo = DmgVO;
            vo.Enhance = enhance;
            vo.Value_final = STMath.RoundToInt(vo.Value_base * enhance);
            DmgVO = vo;
            UpdateValue(vo.Value_final);
        }

        /// <summary>
        /// The enhancement shown on the number, when there is one.
        /// </summary>
        public IEnumerator EnhanceExpressions
        {
            get
            {
                return DmgVO.Enhance != 1f && HasExpression(ExpressionType.BONUS) ? Calc(DmgVO.Value_final) : Routine2.Empty();
            }
        }
    }
}

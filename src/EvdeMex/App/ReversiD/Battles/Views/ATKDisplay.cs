/*
 * Shows the floating attack-value number of a battle, with an optional label and skill effect
 * text, before it travels to an HP bar. Instances are built directly, or made through the
 * parameterless constructor and set up with Initialize, then reused from
 * BattleObjectPool.ATKDispPool, where ReachedHPBar returns them. ShowSkillEffectText uses the
 * skill type to choose how the label, effect text and number appear. Calc then fades the label out
 * while the base class runs its calculation.
 */
using System;
using System.Collections;
using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public class ATKDisplay : DamageDisplay
    {
        /// <summary>
        /// Skill effect text from the last ShowSkillEffectText run; it is removed from the display
        /// before a new one is added.
        /// </summary>
        SkillEffectName effectTxt;
        /// <summary>
        /// Parallel routine playing the current effect text, kept so a later ShowSkillEffectText
        /// can stop it.
        /// </summary>
        Routine2 effectTextTask;
        /// <summary>
        /// EXPAND_HP is drawn in green and every other type in purple. The number starts centred
        /// horizontally and 20% of the screen height down from the top.
        /// </summary>
        public ATKDisplay(float value_primary, ATKDisplayType atkDispType, HpBar dest, Rect? range = null)
            : base(null, atkDispType == ATKDisplayType.EXPAND_HP ? NumberStyle.GREEN : NumberStyle.PURPLE, ATKDisplayTypeToHPModifierType(atkDispType), value_primary, dest, range)
        {
            x = Screen.width * 0.5f;
            y = Screen.height * 0.2f;

            Location = new Vector2(x, y);
            AtkDispType = atkDispType;
        }
        #region ctor for ObjectPool management.
        /// <summary>
        /// Used by the object pool; such instances get their state through Initialize before use.
        /// </summary>
        public ATKDisplay() : base() { }
        #endregion
        public ATKDisplayType AtkDispType { get; private set; }
        protected override int PrimaryDispSize { get { return 100; }}

        /// <summary>
        /// Only BUFF and PENETRATE count as standard attacks; EXPAND_HP and UNKNOWN map to
        /// HP_ModifierType.UNKNOWN.
        /// </summary>
        static HP_ModifierType ATKDisplayTypeToHPModifierType(ATKDisplayType atkDispType)
        {
            switch (atkDispType)
            {
                case ATKDisplayType.BUFF:
                case ATKDisplayType.PENETRATE:
                    return HP_ModifierType.STANDARD_ATK;

                default:
                    return HP_ModifierType.UNKNOWN;
            }
        }

        public static ATKDisplayType SkillTypeToATKDisplayType(SkillType skillType)
        {
            switch (skillType)
            {
                // Skills of unknown type are shown like buffs.
                case SkillType.UNKNOWN:
                case SkillType.BUFF:
                    return ATKDisplayType.BUFF;

                case SkillType.PENETRATE:
                    return ATKDisplayType.PENETRATE;

                case SkillType.EXPAND_HP:
                    return ATKDisplayType.EXPAND_HP;

                default:
                    return ATKDisplayType.UNKNOWN;
            }
        }

        /// <summary>
        /// Repeats the constructor's colour and position setup for an instance taken from the pool.
        /// </summary>
        public void Initialize(ATKDisplayType atkDisplayType, float value, HpBar dest, Rect? range)
        {
            base.Initialize(null,
                atkDisplayType == ATKDisplayType.EXPAND_HP ? NumberStyle.GREEN : NumberStyle.PURPLE,
                ATKDisplayTypeToHPModifierType(atkDisplayType), value, dest, range);

            x = Screen.width * 0.5f;
            y = Screen.height * 0.2f;

            Location = new Vector2(x, y);
        }

        public void AddLabel(ATKDisplayType type)
        {
            // The label is added only once and is kept until it is cleared.
            if (_label != null)
            {
                return;
            }

            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI_COMMON, "atkDisplay");
            mc.stop();

            if (type == ATKDisplayType.EXPAND_HP)
            {
                // Frame 2 of the clip is used for EXPAND_HP, and the first frame for every other
                // type.
                mc.gotoAndStop(2);
            }

            var tmp = new Display(mc);
            // Lifts the label by 1% of the screen height, about 11 pixels on a screen 1080 pixels
            // high.
            tmp.y = -Screen.height * 0.01f;
            base.AddLabel(tmp, "label_atk");
        }

        public System.Collections.IEnumerator AddMultiple(ExpressionType exprType, float multiple)
        {
            // Waits 0.3 seconds, then runs the multiplier animation on the expression for
            // exprType.
            return Routine.Then(0.3f, GetExpression(exprType).Multiple(multiple, false));
        }

        public override System.Collections.IEnumerator Calc(int forceFinalValue = -1)
        {
            // The label fade-out and the base calculation run side by side, not one after the
            // other.
            return Routine2.Parallel(HideLabel(), base.Calc(forceFinalValue));
        }

        public System.Collections.IEnumerator ShowSkillEffectText(string skillId, SkillType skillType, bool hasBuffEffect = true)
        {
            // Without a skill id there is nothing to show, so an empty routine is returned.
            if (string.IsNullOrEmpty(skillId))
            {
                return Routine2.Empty();
            }

            var atkDisplayType = SkillTypeToATKDisplayType(skillType);

            // Lazy defers the body until the routine runs, so the previous effect text and task
            // are cleared at play time, not at call time.
            return Routine2.Lazy(() =>
            {
                if (effectTxt != null)
                {
                    removeChild(effectTxt);
                }

                if (effectTextTask != null)
                {
                    effectTextTask.Stop();
                }

                this.visible = true;
                _container.visible = true;
                _container.alpha = 1.0f;

                // A buff with buff effect, or EXPAND_HP, shows only the label. The label is added
                // first; then only the label animates if the display is already shown, otherwise
                // the whole display is shown.
                if (atkDisplayType == ATKDisplayType.BUFF && hasBuffEffect || atkDisplayType == ATKDisplayType.EXPAND_HP)
                {
                    return Routine2.Serial(
                        Routine2.Func(() =>
                        {
                            AddLabel(atkDisplayType);
                        }),
                        _isShow ? Show_Label() : Show()
                    );
                }

                // In the remaining cases the number starts hidden so that ShowATK can fade it in.
                _container.visible = false;
                _container.alpha = 0.0f;

                if (atkDisplayType == ATKDisplayType.BUFF)
                {
                    // A buff without buff effect shows no text and fades the number in after 0.5
                    // seconds.
                    return ShowATK(0.5f);
                }

                effectTxt = SkillPresentation.CreateSkillEffectDisplay(skillId);
                // PrimaryDispSize is 100, so the text sits 50 units below the display's origin.
                effectTxt.y = PrimaryDispSize / 2;
                addChild(effectTxt);

                // Only a PENETRATE with buff effect gets a label. Its text plays with 0.2 instead
                // of 0.4 as the second timing value, and the number fades in after 0.1 seconds
                // instead of 0.5.
                var isPenetrate = atkDisplayType == ATKDisplayType.PENETRATE && hasBuffEffect;
                effectTextTask = Routine2.Parallel(
                    Routine2.Func(() =>
                    {
                        if (isPenetrate)
                        {
                            AddLabel(atkDisplayType);
                        }
                    }),
                    _isShow ?
                        (isPenetrate ? Show_Label() : Routine2.Empty())
                        : Show(),
                    isPenetrate ?
                        effectTxt.PlayOneShoot(0f, 0.2f, 0.7f)
                        :
                        effectTxt.PlayOneShoot(0f, 0.4f, 0.7f),
                    ShowATK(isPenetrate ? 0.1f : 0.5f)
                );

                return effectTextTask;
            }
            );
        }

        public System.Collections.IEnumerator ShowATK(float delay = 0.5f)
        {
            // Fades the container from 0 to 1 over 0.4 seconds after the given delay, making it
            // visible when the tween starts.
            return Tween.Create(0, 1, 0.4f, delay, Easing.easeInOutExpo)
                .OnStart(() =>
                {
                    _container.visible = true;
                })
                .OnUpdate((v) =>
                {
                    _container.alpha = v;
                })
                .ToRoutine();
        }

        protected override void ReachedHPBar()
        {
            // Hands the instance back to the attack-display pool once the number arrives at the HP
            // bar.
            BattleObjectPool.ATKDispPool.Return(this);
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }


}

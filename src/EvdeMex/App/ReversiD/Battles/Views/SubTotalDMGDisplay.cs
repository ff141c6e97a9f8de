/*
 * Builds and plays one hit's damage figure: a number, a caption clip, and, when the value's
 * Enhance is not 1, an expression row below them. The constructor turns the modifier type into a
 * number style and returns early when that style is None, which leaves the container, number,
 * behaviour and expression members unset. Otherwise it picks an IDMGDetailBehaviour from the value
 * object, and that behaviour supplies the delay, the position and the show animation. Callers call
 * SetLocation before Show. Show places the display, runs the behaviour and then removes the
 * display from the display list.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils.Essentials;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    internal                        class SubTotalDMGDisplay : DisplayObjectContainer, ICalculatableDisplay
    {
        internal                    SubTotalDMGDisplay                  (HP_ModifierType fxType, HP_DamagePresentationVO value)
        {
            FxType = fxType;
            DmgVO = value;
            var style = CommonDefinition.HPModifierToStyle(fxType);
            // With no style, construction stops here, so _container, NumDisp, _behaviour and the
            // expression members stay null and Reset is not called.
            if (style == NumberStyle.None) return;
            /* -------------------------------------------------
            //  Construction
            // -------------------------------------------------*/
            _container = new DisplayObjectContainer();
            // Scale goes on the inner container, so the position Show sets on this object is not
            // multiplied by it.
            _container.scaleX = _container.scaleY = UniSWFUtils.fluidScale;
            addChild(_container);
            // The starting figure comes from GetBaseValue, so it is the protected value whenever
            // HasProtection is set.
            NumDisp = CreateNumberDisp(style, GetBaseValue(DmgVO));
            _container.addChild(NumDisp);
            {
                var mc = CreateLabel(fxType);
                mc.scaleX = mc.scaleY = 0.7f;
                mc.x = 25;
                // Raises the caption by 40% of its reported height, measured from the container
                // origin.
                mc.y = -mc.height * 0.4f;
                _container.addChild(mc);
            }
            // Only an Enhance of exactly 1 skips the expression row. Any other value, including 0,
            // creates the container and the ExpressionPresentation that the ICalculatableDisplay
            // members forward to.
            if (DmgVO.Enhance != 1f)
            {
                _expressionContainer = new DisplayObjectContainer();
                // NumberSize's initializer runs before the constructor body, so it is already 90
                // here and the row starts 90 below the number's y.
                _expressionContainer.y = NumDisp.y + NumberSize;
                _container.addChild(_expressionContainer);
                _expPresentation = new ExpressionPresentation(this, _expressionContainer);
            }
            // The behaviour is built after the children exist, and Reset right after puts it in
            // its starting state.
            _behaviour = CreateBehaviour(DmgVO);
            Reset();
        }
        internal Vector2            InitialLocation                     { get; private set; }
        public BitmapFontDisplay    NumDisp                             { get; private set; }
        public float                TotalDMGDelay                       { get { return _behaviour.TotalDMGDelay; } }
        public HpBar                Destination                         { get; set; }
        public HP_ModifierType      FxType                              { get; private set; }
        public HP_DamagePresentationVO      DmgVO                               { get; private set; }
        /// <summary>
        /// Switches on dmgVO.Type, not the fxType given to the constructor. DRAIN uses Type3 when
        /// Enhance is not 1 and Type2 otherwise. CURSE and SACRIFICE always use Type2, and every
        /// other type uses Type1.
        /// </summary>
        private IDMGDetailBehaviour CreateBehaviour                     (HP_DamagePresentationVO dmgVO)
        {
            switch (dmgVO.Type)
            {
                case HP_ModifierType.DRAIN:
                {
                    if (dmgVO.Enhance != 1f)
                    {
                        return new DMGDetailBehaviour_Type3(this);
                    }
                    else
                    {
                        return new DMGDetailBehaviour_Type2(this);
                    }
                }
                case HP_ModifierType.CURSE:
                case HP_ModifierType.SACRIFICE:
                {
                    return new DMGDetailBehaviour_Type2(this);
                }
                default:
                    return new DMGDetailBehaviour_Type1(this);
            }
        }
        public void                 Reset                               () { _behaviour.Reset(); }
        private void                Destroy                             () { UniSWFUtils.RemoveFromDisplayList(this); }
        /// <summary>
        /// Must run before Show, which reads InitialLocation; until then InitialLocation is
        /// Vector2's default of (0, 0).
        /// </summary>
        internal void               SetLocation                         (PlayerType type) { InitialLocation = _behaviour.GetLocation(type); }
        internal IEnumerator        Show                                ()
        {
            this.x = InitialLocation.x;
            this.y = InitialLocation.y;
            // Removal from the display list happens only after the behaviour's show sequence
            // completes, and only if the returned routine is actually run.
            return Routine2.Serial
                (
                _behaviour.ShowBehaviour(),
                Routine2.Func (()=>{ Destroy(); })
                );
        }
        /// <summary>
        /// Adds another hit to both the shown number and DmgVO.Value_base. For example, 120 on
        /// screen plus a hit whose base value is -35 gives 155, because GetBaseValue returns the
        /// absolute value.
        /// </summary>
        internal void               AppendNum                           (HP_DamagePresentationVO value)
        {
            var append = GetBaseValue(value);
            NumDisp.Num += append;
            // A read-modify-write through the property, so the new total ends up in DmgVO whether
            // DmgVO is a value type or a reference type.
            var dmg = DmgVO;
            dmg.Value_base += append;
            DmgVO = dmg;
        }
        /// <summary>
        /// Picks Value_WithProtection when HasProtection is set and Value_base otherwise, rounds it
        /// with STMath.RoundToInt, then drops the sign, so -40 and 40 both give 40.
        /// </summary>
        private int                 GetBaseValue                        (HP_DamagePresentationVO dmgVO)
        {
            var value = (dmgVO.HasProtection) ? dmgVO.Value_WithProtection : dmgVO.Value_base;
            return Mathf.Abs(STMath.RoundToInt(value));
        }
        /// <summary>
        /// Used both as the number's font size and as the vertical gap down to the expression row.
        /// </summary>
        int                         NumberSize                          = 90;
        private BitmapFontDisplay   CreateNumberDisp                    (NumberStyle style, int value)
        {
            var numDisp = BitmapFontDisplay.Create(style, Align.CENTER, 0.9f);
            numDisp.Size = NumberSize;
            numDisp.Num = value;
            return numDisp;
        }
        private static MovieClip    CreateLabel                         (HP_ModifierType fxType)
        {
            // The label clip comes from the battle effect library. When the type has no frame
            // label, the clip stays on the frame it starts on.
            var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_EFFECT, "effectNames");
            var label = HPModifilerToFrameLabel(fxType);
            if (!string.IsNullOrEmpty(label)) mc.gotoAndStop(label);
            return mc;
        }
        private static String        HPModifilerToFrameLabel            (HP_ModifierType fxType)
        {
            // DAMAGE and CURSE_DAMAGE share a label. Unlisted types give null, which CreateLabel
            // treats as "leave the frame alone".
            switch (fxType)
            {
                case HP_ModifierType.DAMAGE:
                case HP_ModifierType.CURSE_DAMAGE:
                    return "S_DMG";
                case HP_ModifierType.DRAIN:
                    return "S_DR";
                case HP_ModifierType.HEAL:
                    return "S_HL";
                case HP_ModifierType.POISON:
                    return "S_PS";
                case HP_ModifierType.CURSE:
                    return "CRS";
                case HP_ModifierType.STANDARD_ATK:
                    return "ATK";
                case HP_ModifierType.SACRIFICE:
                    return "SAC";
                case HP_ModifierType.COUNTER:
                    return "CTR";
                case HP_ModifierType.SPECIAL_CELL_DMG:
                    return "DMGCELL";
                default:
                    return null;
            }
        }



        // Presentation

        private DisplayObjectContainer  _container;
        private ExpressionPresentation  _expPresentation;
        private DisplayObjectContainer  _expressionContainer;
        private IDMGDetailBehaviour     _behaviour;

        /// <summary>
        /// These members forward to _expPresentation, which exists only when Enhance was not 1, so
        /// they are usable only on such displays.
        /// </summary>
        public bool                     IsCalcurating                               { get { return _expPresentation.IsCalcurating; } }
        /// <summary>
        /// forceFinalValue defaults to -1 and is passed through unchanged.
        /// </summary>
        public virtual IEnumerator      Calc                                        (int forceFinalValue = -1) { return _expPresentation.Calc(forceFinalValue); }
        public bool                     HasExpression                               (ExpressionType exprType) { return _expPresentation.HasExpression(exprType); }
        public IExpressionDisplay       GetExpression                               (ExpressionType exprType) { return _expPresentation.GetExpression(exprType); }
        public IExpressionDisplay       AddExpression                               (ExpressionType exprType) { return _expPresentation.AddExpression(exprType); }
        /// <summary>
        /// Stores the final value in DmgVO.Value_final only; NumDisp is not updated here.
        /// </summary>
        public void                     UpdateValue                                 (int finalValue)
        {
            var dmg = DmgVO;
            dmg.Value_final = finalValue;
            DmgVO = dmg;
        }
    }
}

/*
 * Keeps one multiplier display per expression type over a damage display, lays them out in a
 * shared container, and animates the damage number toward the product of their values.
 * GetExpression or AddExpression builds each display from the damage's base value. Calc multiplies
 * all their values, writes the result to the damage display at once, and returns a coroutine that
 * zooms and counts the number up while every expression runs its own Calc. Reset destroys the
 * displays so the presenter can be reused, and IsCalcurating stops a second Calc from starting
 * while one is still animating.
 */
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using pumpkin.display;
using pumpkin.text;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{

    public class ExpressionPresentation : ICalculatable
    {

        /**
          * 表現リスト.
          */
        private Dictionary<ExpressionType, ExpressionDisplay> Expressions = new Dictionary<ExpressionType, ExpressionDisplay> { };

        /**
         * ダメージ表示.
         */
        private readonly ICalculatableDisplay _dmgDislay;

        /**
         * 表現の表示場所.
         */
        private readonly DisplayObjectContainer _expressionContainer;

        /// <summary>
        /// Size given to each new ExpressionDisplay; subclasses may override it.
        /// </summary>
        protected virtual int ExpressionDispSize
        {
            get { return 80; }
        }

        /**
         * 計算中かどうか.
         */
        public bool IsCalcurating { get; private set; }


        /**
         * constructor.
         */
        public ExpressionPresentation(ICalculatableDisplay dmgDislay, DisplayObjectContainer expressionContainer)
        {
            this._dmgDislay = dmgDislay;
            this._expressionContainer = expressionContainer;
        }


        /**
          * 再利用処理.
          */
        public void Reset()
        {
            if (this.Expressions != null)
            {
                // Each display is destroyed before the dictionary is cleared, so no entry is
                // dropped without its display being destroyed.
                this.Expressions.Values.ToList().ForEach(exp => exp.Destroy());
                this.Expressions.Clear();
            }
        }

        /**
         * 指定した表現があるかどうかを返す.
         */
        public bool HasExpression(ExpressionType exprType)
        {
            // ANY works as a wildcard and is true when at least one expression is held.
            if (exprType == ExpressionType.ANY)
            {
                return this.Expressions.Count > 0;
            }
            else
            {
                return this.Expressions.ContainsKey(exprType);
            }
        }


        /**
         * 表現を確保する.
         */
        public IExpressionDisplay GetExpression(ExpressionType exprType)
        {
            // May return null, because AddExpression adds nothing when the base value is zero.
            return this.Expressions.ContainsKey(exprType) ? this.Expressions[exprType] : this.AddExpression(exprType);
        }


        /**
         * 表現をセットします.
         */
        public virtual IExpressionDisplay AddExpression(ExpressionType exprType)
        {
            var basevalue = this._dmgDislay.DmgVO.Value_base;
            // With a zero base value nothing is registered and null is returned.
            if (ReversidUtils.IsEqualsFloat(basevalue, 0))
            {
                // 基礎値がゼロで乗ぜられてもかわらないのでスキップ.
                return null;
            }
            // The ExpressionType is compared with ModifyType.ATTACK by integer value: a match
            // gives the damage number style, and anything else gives the energy style.
            var nstyle = (NumberStyle)((int)exprType == (int)ModifyType.ATTACK ? NumberStyle.DAMAGE : NumberStyle.ENERGY);
            var disp = new ExpressionDisplay(nstyle, this.ExpressionDispSize, basevalue, Align.CENTER);
            // When the type is already present, the stored display is returned and the one just
            // built is not added.
            if (this.Expressions.ContainsKey(exprType))
            {
                // 既に同種の表現が存在するならそれを返す.
                return this.Expressions[exprType];
            }
            this.Expressions.Add(exprType, disp);
            var index = 0;
            var cnt = this.Expressions.Keys.Count;
            // The container is emptied and refilled on every add so the layout follows the current
            // count.
            this._expressionContainer.removeAllChildren();
            this.Expressions.Values.Cast<ExpressionDisplay>().ToList().ForEach(expr =>
            {
                // One display is centred. With two, the first is right-aligned and the second
                // left-aligned so they sit on either side of the centre. With three or more,
                // alignment is left unchanged.
                if (cnt == 1)
                {
                    expr.NumDisp.Align = Align.CENTER;
                }
                else if (cnt == 2)
                {
                    if (index == 0)
                    {
                        expr.NumDisp.Align = Align.RIGHT;
                    }
                    else if (index == 1)
                    {
                        expr.NumDisp.Align = Align.LEFT;
                    }
                }
                expr.NumDisp.Arrange();
                this._expressionContainer.addChild(expr);
                index++;
            });
            return disp;
        }


        /**
         * 計算を行います.
         */
        public IEnumerator Calc(int forceFinalValue = -1)
        {
            // Only this captured copy is used for the zero check; the final value and the count-up
            // start read Value_base again when the lazy body runs.
            var value_base = this._dmgDislay.DmgVO.Value_base;
            return Routine2.Lazy(() =>
            {
                if (this.IsCalcurating)
                {
                    return Routine2.Empty();
                }
                if (this.Expressions.Keys.Count == 0)
                {
                    return Routine2.Empty();
                }
                if (value_base == 0)
                {
                    return Routine2.Empty();
                }
                // The ratio is the product of all expression values, for example 1.5 × 2 = 3, so a
                // base of 100 becomes 300.
                var finalRatio = this.Expressions.Values.Select(expr => expr.Value).Aggregate((a, b) => a * b);
                if (finalRatio == 1)
                {
                    // 最終的な値の変化がなければスキップ.
                    return Routine2.Empty();
                }
                // The default of -1, or any negative number, means the value is computed; 0 or
                // more replaces it.
                var finalValue = forceFinalValue > -1 ? forceFinalValue : STMath.RoundToInt(this._dmgDislay.DmgVO.Value_base * finalRatio);
                var start = this._dmgDislay.DmgVO.Value_base;
                // The display model takes the final value before the animation, which then counts
                // from the old base to it.
                this._dmgDislay.UpdateValue(finalValue);
                // The flag is set only once the serial routine starts running and is cleared after
                // the whole parallel group finishes.
                return Routine2.Serial(new[]
                {
                    Routine2.Func(() => this.IsCalcurating = true),
                    Routine2.Parallel(new[]
                    {
                        BasicAnimation.ZoomUp(this._dmgDislay.NumDisp, 1, 1f, 1.7f, 0.3f, 0.4f),
                        this._dmgDislay.NumDisp.CountUp(start, STMath.RoundToInt(finalValue), 0.2f, 0.3f),
                        Routine2.Parallel(this.Expressions.Values.Select(expr => expr.Calc()).ToArray()),
                    }),
                    Routine2.Func(() => this.IsCalcurating = false),
                });
            });
        }

    }
}

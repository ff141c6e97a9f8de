/*
 * Base for animated bonus-point panels shown after a battle. The constructor only picks the
 * largest scale the detail view may reach; Build has to be called separately to create the "cup"
 * clip and a hidden, zero-scale DetailView. The Show methods return coroutines for a caller to
 * run. ShowResult pops the detail view up to the chosen scale, and each container method fades a
 * container in while UpdatePoint counts that container's bitmap number toward a target. This class
 * never assigns the containers and number displays, so they must be set before the matching Show
 * call reads them.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;
using System.Collections;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views
{
    public class BonusResultStageEffect : DisplayObjectContainer
    {
        protected MovieClip Asset;
        protected DetailView detailView;
        private float VIEW_MAX_SCALE = 1.0f;
        protected BitmapFontDisplay winBonusNumberDisplay;
        protected BitmapFontDisplay continuousWinBonusNumberDisplay;
        protected BitmapFontDisplay totalBonusNumberDisplay;
        protected DisplayObjectContainer winContainer;
        protected DisplayObjectContainer continuousWinContainer;
        protected DisplayObjectContainer totalBonusContainer;
        protected BattleResult Result;

        public BonusResultStageEffect(BattleResult result)
        {
            // On a tablet, a loss or a win without a reward caps the pop-in scale at 0.75; every
            // other case uses 1.0.
            VIEW_MAX_SCALE = (UnityUtils.IsTablet && (result == BattleResult.LOSE || (result == BattleResult.WIN && !MainBattleBridge.HasReward())))
                ? 0.75f
                : 1.0f;
        }

        protected void Build(BattleResult result)
        {
            // Stores the result that ShowWinContainer later passes to the bonus lookups.
            Result = result;
            Asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cup");
            detailView = new DetailView(Asset);
            detailView.visible = false;
            // Starting invisible at scale 0 lets ShowResult's tween grow the view from nothing.
            detailView.scaleX = detailView.scaleY = 0;
        }

        /// <summary>
        /// 報酬ポイントを表示してBitmapFontと共にかえす
        /// </summary>
        protected DisplayObjectContainer BuildRank(out BitmapFontDisplay bitmapfontDisplayObject, Align align = Align.LEFT, float scale = 1.0f, float letterSpace = 1)
        {
            DisplayObjectContainer container = new DisplayObjectContainer();
			// The number display is handed back through the out parameter so that a caller can
			// drive it later with UpdatePoint. It starts at "0", and a "pt" label is attached and
			// then given an x of 10.
			bitmapfontDisplayObject = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, align, letterSpace);
            bitmapfontDisplayObject.String = "0";
            BitmapFontDisplay label = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.LEFT, 1);
            label.String = "pt";
            bitmapfontDisplayObject.AddLabel(label);
            label.x = 10;
            bitmapfontDisplayObject.scaleX = bitmapfontDisplayObject.scaleY = scale;
            container.addChild(bitmapfontDisplayObject);
            return container;
        }


        protected void ContinuousWin(int value, DisplayObjectContainer container, DisplayObjectContainer label, float scale = 1.0f, float letterSpace = 1)
        {
            // A streak of 1 or less hides the label and adds no number.
            if (value > 1)
            {
                BitmapFontDisplay bitmapfontDisplayObject = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.ORANGE100i, Align.LEFT, letterSpace);
                bitmapfontDisplayObject.String = value.ToString();
                bitmapfontDisplayObject.scaleX = bitmapfontDisplayObject.scaleY = scale;
                // Places the streak number at the label's position minus half its source width,
                // and minus half its source height plus 4 more.
                bitmapfontDisplayObject.x = label.x - label.srcWidth / 2;
                bitmapfontDisplayObject.y = label.y - label.srcHeight / 2 - 4;
                var digit=MathUtils.GetDigit(value);
                // Moves the label right by 5 plus 30 per unit of GetDigit(value), so that it
                // clears the number placed before it.
                label.x += 5+30*digit;
                container.addChild(bitmapfontDisplayObject);
                container.addChild(label);
            }
            else
            {
                label.visible = false;
            }
        }


        public IEnumerator ShowResult(PvPType type)
        {
            // All three PvP types play the same sound. The view then becomes visible and its scale
            // follows 0 to VIEW_MAX_SCALE over 0.4 seconds.
            return Routine2.Serial(
                Tween.Create(0, VIEW_MAX_SCALE, 0.4f, 0, Easing.easeOutBack)
                .OnStart(() =>
                {
                    if (type == PvPType.COLOSSEUM)
                    {
                        AudioManager.PlayAudioEvent("sfx_sys061_s");
                    }
                    else if (type == PvPType.CLASS_MATCH)
                    {
                        AudioManager.PlayAudioEvent("sfx_sys061_s");
                    }
                    else
                    {
                        AudioManager.PlayAudioEvent("sfx_sys061_s");
                    }

                    detailView.visible = true;
                })
                .OnUpdate((v) =>
                {
                    detailView.scaleX = detailView.scaleY = v;
                })
                .ToRoutine()
                );
        }

        public IEnumerator ShowWinContainer(PvPType type)
        {
            // The win bonus comes from a different source for COLOSSEUM, CB and CLASS_MATCH; any
            // other type only fades the container in, with no count.
            return Routine2.Parallel(Tween.Create(0, 1, 0.3f, 0, Easing.easeOutBack)
                   .OnStart(() =>
                   {
                       winContainer.visible = true;
                   })
                   .OnUpdate((v) =>
                   {
                       winContainer.alpha = v;
                   }).ToRoutine(),
                    type == PvPType.COLOSSEUM
                    ? UpdatePoint(winBonusNumberDisplay, MainBattleBridge.CupBattleBonus(Result))
                    : type == PvPType.CB 
                    ? UpdatePoint(winBonusNumberDisplay, MainBattleBridge.CustomBattleBonus(Result))
                    : type == PvPType.CLASS_MATCH
                    ? UpdatePoint(winBonusNumberDisplay, PvP.Instance.ClassMatchRegistProxy.ClassMatch.ClassMatchBattleBonus(Result))
                    : Routine2.Empty());
        }

        protected IEnumerator UpdatePoint(BitmapFontDisplay displayObject, int targetPoint)
        {
            if (displayObject == null) {
                yield break;
            }
            int number = 0;
            float targetDuration = 1.0f;
            float frameRate = 15.0f;
            // The step is targetPoint / 15, rounded, so the count takes about 15 frames. For
            // example, 100 gives a step of 7: the display shows 0, 7 and so on up to 98, and then
            // jumps to 100.
            int countUp = (int)(Mathf.RoundToInt(((float)targetPoint) / frameRate) * targetDuration);
            // A target smaller in size than about 7.5, such as 5, rounds to a step of 0, which
            // would never finish, so the step is forced to 1 or -1.
            if(countUp == 0)
            {
                countUp = targetPoint < 0 ? -1 : 1;
            }
            // A target of 0 or below goes to the counting-down branch; for 0 that loop never runs,
            // and only the final assignment shows 0.
            if (targetPoint > 0)
            {
                while (number < targetPoint)
                {
                    displayObject.Num = number;
                    number += countUp;
                    // Clamps the last step so the count never goes past the target.
                    if (targetPoint < number)
                    {
                        number = targetPoint;
                    }
                    yield return null;
                }
            }
            else
            {
                while (number > targetPoint)
                {
                    displayObject.Num = number;
                    number += countUp;
                    if (targetPoint > number)
                    {
                        number = targetPoint;
                    }
                    yield return null;
                }
            }
            // Whatever steps were taken, the display always ends on the exact target.
            displayObject.Num = targetPoint;
            yield return null;
        }


        public IEnumerator ShowContinuousWinContainer(int bonus)
        {
            // Fades the streak container in over 0.3 seconds while its number counts up to the
            // bonus.
            return Routine2.Parallel(Tween.Create(0, 1, 0.3f, 0, Easing.easeOutBack)
                    .OnStart(() =>
                    {
                        continuousWinContainer.visible = true;
                    })
                    .OnUpdate((v) =>
                    {
                        continuousWinContainer.alpha = v;
                    }).ToRoutine(),
                    UpdatePoint(continuousWinBonusNumberDisplay, bonus));
        }

        public IEnumerator ShowTotalBonusContainer(int bonus)
        {
            // Fades the total container in over 0.3 seconds while its number counts up to the
            // bonus.
            return Routine2.Parallel(Tween.Create(0, 1, 0.3f, 0, Easing.easeOutBack)
                    .OnStart(() =>
                    {
                        totalBonusContainer.visible = true;
                    })
                    .OnUpdate((v) =>
                    {
                        totalBonusContainer.alpha = v;
                    }).ToRoutine(),
                    UpdatePoint(totalBonusNumberDisplay, bonus));
        }
    }
}

/*
 * Drives a clock display built from the "clock" asset, with a child "ring" clip that spins while
 * the clock is shown. Create builds the view, initializes it with a time and skill type, and adds
 * it to the display list. Show places the clip at the screen position of the placeholder and
 * returns a tween routine that fades alpha in; the caller must run that routine. Hide stops the
 * tween and the spinner and takes the clip off the display list. ChangeColor also moves the ring's
 * "gra" clip to the current color frame. The rotate callback destroys the view when the count
 * reaches zero.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
    using pumpkin.display;
    using EvdeMex.App.ReversiD.Utils;
    using System;
    using System.Collections;
    using UnityEngine;
    
    public class ClockView : AbstractClockView
    {
        private readonly MovieClip spinner;
        private readonly MovieClip spinner_gra;
        private Utils.Routine2 twn;

        public ClockView(GameObject target) : base(target)
        {
            spinner = View.getChildByName<MovieClip>("ring");
            spinner_gra = spinner.getChildByName<MovieClip>("gra");
            spinner.stop();
        }

        /// <param name="target">The clock target object</param>
        /// <param name="initTime">Initial value of the display numeric (before existing)</param>
        /// <param name="skillType">Enum of skillType (before existing)</param>
        public static IClockView Create(GameObject target, int initTime, Common.Essentials.SkillType skillType)
        {
            // An initial time of int.MaxValue is shown as 0, and any other value passes through
            // unchanged.
            initTime = initTime == int.MaxValue ? 0 : initTime;
         
            var view = new ClockView(target);
            view.Initialize(
                initTime,
                skillType, 
                Common.Essentials.ProtectionType.UNKNOWN, 
                Common.Essentials.PenetrateType.UNKNOWN);
            
            AddToDisplayList(view);
            
            return view;
        }

        protected override string assetName => "clock";

        /// <summary>
        /// Gradual appearance (fade in)
        /// </summary>
        public override IEnumerator Show()
        {
            // When the clock is already visible, the caller gets an empty routine, so no second
            // fade runs.
            if (View.visible) return Utils.Routine2.Empty();
            
            var loc = UnityUtils.WorldToScreen(PlaceHolder.transform.position, null);
            View.x = loc.x;
            View.y = loc.y;
            
            spinner.play();

            // Stopping the previous tween keeps two tweens from writing alpha at once.
            if (twn != null) twn.Stop();
            // The view joins the display list and becomes visible only when the tween starts, and
            // OnUpdate then writes each eased value to alpha.
            twn = Utils.Tween.Create(View.alpha, 1, 1, 0, Utils.Easing.easeInOutExpo)
                .OnStart(() =>
                {
                    AddToDisplayList(this);
                    View.visible = true;
                })
                .OnUpdate(v =>
                {
                    View.alpha = v;
                })
                .ToRoutine();
            return twn;
        }

        public override void Hide()
        {
            if (twn != null) twn.Stop();
            spinner.stop();
            View.RemoveFromDisplayList();
            // Resetting alpha to 0 makes the next Show fade in from fully transparent.
            View.alpha = 0;
            View.visible = false;
        }

        public override void ChangeColor(string frameLabel)
        {
            base.ChangeColor(frameLabel);
            // The ring frame reads _currentColorIndex after the base call, so it follows the index
            // as the base leaves it.
            spinner_gra.gotoAndStop(_currentColorIndex);
        }

        public override Action<int> OnCompleteRotate => targetCount =>
        {
            // Counts other than zero leave the clock in place.
            if (targetCount == 0)
            {
                Destroy();
            }
        };
    }
}

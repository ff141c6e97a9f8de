/*
 * Drives a button that shows the current schedule term of a custom battle and a time bar.
 * UpdateTerm picks one of five asset frames by term and hides the button for any other term.
 * UpdateTimeBar shrinks the bar in proportion to the time left, capped at one hour, and switches
 * it to its second frame under ten minutes. The bar's full width is recorded once at setup and is
 * the base for every later width.
 */
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views {
    using pumpkin.events;
    using ReversiD.Views;

    public class CustomBattleTermButtonView : EvdeMex.App.ReversiD.Views.AppDisplayObjectContainer {
        /// <summary>
        /// Both limits are in milliseconds, so the now and toTime passed to UpdateTimeBar must use
        /// milliseconds as well.
        /// </summary>
        private readonly float MAX_TIME_MSEC = 3600000; // 1時間
        private readonly float RED_TIME_MSEC = 600000;  // 10分

        //============================================================
        // declaration area.
        //============================================================
        private float mTimeBarDefaultWidth = 0;
        private MovieClip mBar_mc = null;

        //============================================================
        // setup.
        //============================================================
        public CustomBattleTermButtonView(MovieClip mc) : base(mc) {
            AddChildren();
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            base.Destroy();
        }

        //============================================================
        // method.
        //============================================================
        public void UpdateTerm(BattleScheduleTerm term) {
            // Visibility is reset first so a term that was hidden before becomes visible again
            // when a known term arrives.
            visible = true;
            switch (term) {
                case BattleScheduleTerm.RESULT: (mAsset_mc as MovieClip).gotoAndStop(1); break;
                case BattleScheduleTerm.TOTALIZATION: (mAsset_mc as MovieClip).gotoAndStop(2); break;
                case BattleScheduleTerm.BATTLE: (mAsset_mc as MovieClip).gotoAndStop(3); break;
                case BattleScheduleTerm.PREPARATION: (mAsset_mc as MovieClip).gotoAndStop(4); break;
                case BattleScheduleTerm.ENTRY: (mAsset_mc as MovieClip).gotoAndStop(5); break;
                default: visible = false; break;
            }
        }

        public void UpdateTimeBar(double now, double toTime) {
            // A time already past is clamped to 0 so the rate is never negative.
            double msec = System.Math.Max(toTime - now, 0d);
            // Example: 30 minutes left is 1,800,000 ms, giving a rate of 0.5 and half the full
            // width; anything over an hour gives 1 and the full width.
            float rate = (float)(System.Math.Min(msec / MAX_TIME_MSEC, 1d));

            // Under 600,000 ms the bar switches to frame 2; for example, 5 minutes left (300,000
            // ms) shows frame 2 at 1/12 of the full width.
            mBar_mc.gotoAndStop((msec < RED_TIME_MSEC) ? 2 : 1);
            mBar_mc.width = mTimeBarDefaultWidth * rate;
        }

        //============================================================
        // private method.
        //============================================================
        private void AddChildren() {
            (mAsset_mc as MovieClip).gotoAndStop(5);

            // The asset is put on frame 5 before time_mc is looked up, and the bar is on frame 1
            // when its width is read.
            MovieClip tmc = AsMovieClip(mAsset_mc, "time_mc");
            mBar_mc = AsMovieClip(tmc, "bar_mc");
            mBar_mc.gotoAndStop(1);
            // This must be read before any UpdateTimeBar call changes the width, or the full
            // length would be recorded too short.
            mTimeBarDefaultWidth = mBar_mc.width;
        }
    }
}

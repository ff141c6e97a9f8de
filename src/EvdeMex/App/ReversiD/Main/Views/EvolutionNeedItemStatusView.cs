/*
 * Shows a status bar with complete and clear buttons and a count text while needed items are being
 * picked. The constructor loads the bar asset and wires each button straight to its
 * caller-supplied Action. Update then rewrites the count as "count/max". Destroy releases the two
 * buttons and the count display before the base container.
 */
using UnityEngine;
using pumpkin.events;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using EvdeMex.App.ReversiD.UIControls;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EvolutionNeedItemStatusView : AppDisplayObjectContainer
    {
        public EvolutionNeedItemStatusView(Action completeCallback, Action clearCallback)
        {
            // AddChildren must run before Layout because it loads the asset that the buttons and
            // the count attach to.
            AddChildren(completeCallback, clearCallback);
            Layout();
        }

        public override void Destroy()
        {
            mCompleteButton.Destroy();
            mClearButton.Destroy();
            mCount_mc.Destroy();
            base.Destroy();
        }

        public void Update(int max, int count)
        {
            // Update(5, 2) shows "2/5".
            mCount_mc.String = count + "/" + max;
        }

        private UIButton mCompleteButton;
        private UIButton mClearButton;
        private BitmapFontDisplay mCount_mc;

        private void AddChildren(Action completeCallback, Action clearCallback)
        {
            // The asset has to be added first, because the button and count setup below look up
            // and attach to mAsset_mc.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "SelectNeedCardsStatus"));

            InitCompleteButton(completeCallback);
            InitClearButton(clearCallback);
            AddCount();
        }

        private void AddCount()
        {
            // The count is right-aligned, so x = 820 below marks the right edge of the text and
            // longer counts grow to the left.
            mCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.ORANGE100, Align.RIGHT, 1f);
            mCount_mc.Size = 44;
            mAsset_mc.addChild(mCount_mc);
            mCount_mc.x = 820;
            mCount_mc.y = 27;
            // Starts at 0 until the first call to Update replaces it with the "count/max" string.
            mCount_mc.Num = 0;
        }

        private void InitCompleteButton(Action callback)
        {
            MovieClip btn_mc = AsMovieClip(mAsset_mc, "complete_btn");
            // The sender argument is ignored, and callback is invoked without a null check, so a
            // null Action throws on tap.
            mCompleteButton = new UIShiftDownButton(btn_mc, (sender) => {
                callback.Invoke();
            }, null);
        }

        private void InitClearButton(Action callback)
        {
            MovieClip btn_mc = AsMovieClip(mAsset_mc, "clear_btn");
            mClearButton = new UIShiftDownButton(btn_mc, (sender) => {
                callback.Invoke();
            }, null);
        }
    }
}

/*
 * Lays out the battle count and the win count in one row as bitmap-font numbers, each followed by
 * its label clip. Update sets the numbers, then places each item 10 px after the one before.
 * TotalWidth reports where the row ends.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleHistoryLabel : AppDisplayObjectContainer
    {

        private MovieClip mWonLabel_mc;
        private MovieClip mCountLabel_mc;
        private BitmapFontDisplay mWon_txt;
        private BitmapFontDisplay mCount_txt;

        public BattleHistoryLabel()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(int won, int count)
        {
            mWon_txt.String = won.ToString();
            mCount_txt.String = count.ToString();

            // A 30 px count puts the count label at 40. With a 50 px label the win number starts
            // at 100, and a 25 px win number puts the win label at 135.
            mCountLabel_mc.x = mCount_txt.width + 10;
            mWon_txt.x = mCountLabel_mc.x + mCountLabel_mc.width + 10;
            mWonLabel_mc.x = mWon_txt.x + mWon_txt.width + 10;

            // The count number and its label become fully transparent but still take up space in
            // the row.
            mCountLabel_mc.alpha = 0f;
            mCount_txt.alpha = 0f;
        }

        public float TotalWidth
        {
            get
            {
                // Right edge of the last item, the win label.
                return mWonLabel_mc.width + mWonLabel_mc.x;
            }
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BattleHistoryLabel"));
            mWonLabel_mc = AsMovieClip(mAsset_mc, "won_mc");
            mCountLabel_mc = AsMovieClip(mAsset_mc, "count_mc");
            AddBattleCount();
            AddWon();
        }

        private void AddBattleCount()
        {
            mCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.LEFT);
            mCount_txt.Size = 44;
            mCount_txt.y = -2.3333325f;
            mAsset_mc.addChild(mCount_txt);
        }

        private void AddWon()
        {
            mWon_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.LEFT);
            mWon_txt.Size = 44;
            mWon_txt.y = -2.3333325f;
            mAsset_mc.addChild(mWon_txt);
        }
    }
}

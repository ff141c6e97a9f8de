/*
 * Displays six element correction coefficients, HP and attack for God, Evil and Dragon, each as a
 * small "x" mark followed by the value. Both bitmaps are placed into named child clips of the
 * asset. The colour shows the direction of the value: yellow above 1, sky blue below 1 and silver
 * at exactly 1. AddChildren calls AddValue once per pair of clip names, and each call creates a
 * new bitmap pair that overwrites the two fields.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class ClassMatchElementCorrectionView : AppDisplayObjectContainer
    {
        // 属性補正係数
        private IElementCorrection mElementCorrection;

        // 表示情報
        BitmapFontDisplay xBitmap;
        /// <summary>
        /// After AddChildren these fields hold the pair from the last AddValue call, the DragonATK
        /// one, and Destroy calls Destroy on that pair directly.
        /// </summary>
        BitmapFontDisplay valueBitmap;

        public ClassMatchElementCorrectionView(MovieClip asset, IElementCorrection elementCorrection) : base(asset)
        {
            mElementCorrection = elementCorrection;
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            xBitmap.Destroy();
            valueBitmap.Destroy();
            base.removeAllChildren();
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            AddValue("GodHPx", "GodHP", mElementCorrection.GodHPCoefficient);
            AddValue("GodATKx", "GodATK", mElementCorrection.GodAttackCoefficient);
            AddValue("EvilHPx", "EvilHP", mElementCorrection.EvilHPCoefficient);
            AddValue("EvilATKx", "EvilATK", mElementCorrection.EvilAttackCoefficient);
            AddValue("DragonHPx", "DragonHP", mElementCorrection.DragonHPCoefficient);
            AddValue("DragonATKx", "DragonATK", mElementCorrection.DragonAttackCoefficient);
        }

        private void AddValue(string xName, string valueName, float number)
        {
            // アセット読み込みと設置
            MovieClip xMc = AsMovieClip(mAsset_mc, xName);
            // xName and valueName name child clips of the asset; the x mark and the number go into
            // separate clips.
            MovieClip valueMc = AsMovieClip(mAsset_mc, valueName);

            // X
            if (number > 1)
            {
                xBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100, Align.LEFT);
                valueBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.YELLOW100i, Align.LEFT);
            }
            else if (number < 1)
            {
                xBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SKYBLUE100, Align.LEFT);
                valueBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SKYBLUE100i, Align.LEFT);
            }
            else
            {
                xBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SILVER100, Align.LEFT);
                valueBitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.SILVER100i, Align.LEFT);
            }

            // The x mark is drawn smaller, at size 24, than the value at size 37.
            xBitmap.Size = 24;
            xBitmap.String = "x";
            valueMc.addChild((valueBitmap));
            valueBitmap.Size = 37;
            // The "F" format uses the current culture's default decimal digits, so 1.5 appears as
            // 1.50 where that default is two.
            valueBitmap.String = number.ToString("F");
            xMc.addChild(xBitmap);
        }
    }
}

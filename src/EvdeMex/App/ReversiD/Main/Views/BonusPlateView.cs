/*
 * Banner showing one bonus description with its remaining time, cycling through the list every
 * ROTATION_INTERVAL seconds. Update and Wait form a loop: Update shows the current entry, advances
 * mIndex and calls Wait, and Wait starts a coroutine that calls Update again after the interval.
 * StopRotation breaks the loop, and Destroy uses it before returning the text field to TTFCache. A
 * null or empty list hides the banner and ends the loop.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BonusPlateView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Design height of the plate, converted to screen size in BaseHeight by the asset's scale.
        /// </summary>
        private const float PSD_HEIGHT = 104f;
        private const float DESC_X = 48f;
        private const float ROTATION_INTERVAL = 4f;
        private List<IBonus> mBonusList;
        private UnityTTFBitmapTextField mDesc_txt;

        private Routine2 mRotationTask;
        private int mIndex;

        #region Constructor
        public BonusPlateView(List<IBonus> bonusList)
        {
            mBonusList = bonusList;
            AddChildren();
            Layout();
            Update();
        }
        #endregion

        #region Destroy
        public override void Destroy()
        {
            if (mDesc_txt != null)
            {
                TTFCache.Cache(mDesc_txt);
                mDesc_txt = null;
            }
            StopRotation();
            mBonusList = null;
            base.Destroy();
        }
        #endregion

        #region Properties
        public float BaseHeight
        {
            get
            {
                return PSD_HEIGHT * mAsset_mc.scaleX;
            }
        }
        #endregion

        #region Layout
        /// <summary>
        /// Scales the asset to the content rect width divided by 1024, centres it horizontally and
        /// places it 1 above the nav bar height. Example: a rect 768 wide gives a scale of 0.75.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            Scale(mAsset_mc, rect.width / 1024);
            x = rect.x + (rect.width - mAsset_mc.width) * 0.5f;
            y = LayoutUtils.NAV_BAR_H - 1f;
        }
        #endregion

        #region Children
        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BonusPlate"));
            AddDescText();
        }
        private void AddDescText()
        {
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC,
          ReversidText.COLOR_YELLOW_BASIC, 30, TextFieldAlign.LEFT, false, 1.2f);
            // The field comes from TTFCache and goes back through TTFCache.Cache in Destroy.
            mDesc_txt = TTFCache.Get(TTFCacheKey.BONUS_PLATE_TEXT, format);
            mDesc_txt.width = mAsset_mc.width;
            mDesc_txt.x = DESC_X;
            mDesc_txt.y = 27f;
            mAsset_mc.addChild(mDesc_txt);
        }
        #endregion

        #region Update
        /// <summary>
        /// mIndex wraps when it reaches the end, so three bonuses show 0, 1, 2, 0 and so on. It
        /// also wraps if the list has shrunk. The slide-in and fade run only when the text changes,
        /// so one bonus is re-rendered each interval but animates only when its remaining-time
        /// string changes.
        /// </summary>
        private void Update()
        {
            StopRotation();

            if (mBonusList == null || mBonusList.Count == 0)
            {
                visible = false;
                return;
            }

            if (mIndex >= mBonusList.Count)
            {
                mIndex = 0;
            }

            IBonus bonus = mBonusList[mIndex];
            string rest = DateTimeUtils.RestTime(APIClock.Instance.Now, bonus.ToTime, false);
            string nextText = bonus.Description + " " + rest;
            if (nextText != mDesc_txt.text)
            {
                mDesc_txt.x = DESC_X + 30f;
                MoveTo(mDesc_txt, DESC_X, mDesc_txt.y, 0.3f, 0f, false, "easeOutExpo");
                FadeIn(mDesc_txt, 0.2f, highPriority: false);
                mDesc_txt.text = nextText;
            }
            mIndex++;

            Wait();
        }

        /// <summary>
        /// Stops any running rotation first, so only one pending Update exists.
        /// </summary>
        private void Wait()
        {
            StopRotation();
            mRotationTask = Routine2.Serial(
             Routine2.Wait(ROTATION_INTERVAL),
                Routine2.Func((Action)(() =>
            {
                Update();
            })))
            ;
            UnityUtils.StartCoroutine(mRotationTask);
        }

        private void StopRotation()
        {
            UnityUtils.StopCoroutine(mRotationTask);
        }
        #endregion
    }
}

/*
 * Builds a vertical list of Othelloto grade plates from the grade list model. AddChildren walks
 * the grades in order and has CreatePlate fill each plate's frame, number labels and card grid. A
 * running y places each plate below the previous one. The thumbnails and number labels created are
 * kept in lists so Destroy can tear them down, and card taps reach the caller only while its
 * callback is still set. GetCurrentY reports where the lit plate sits so an owner can scroll to
 * it.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// The Othelloto grades, one plate each from the first down: the grade's label (its frame is
    /// the grade), its price, its A and S rates and the cards it adds or levels up. The current
    /// grade's plate is lit; a tap on a card reports its thumbnail.
    /// </summary>
    public class OthellotoGradeListView : AppDisplayObjectContainer
    {
        private const float PLATE_MARGIN = 30f;
        private const int CARD_COLUMNS = 4;

        private OthellotoGradeListModel mGradeList;
        private Action<CardThumbnail> mCardCallback;
        /// <summary>
        /// Every thumbnail made by CreatePlate across all plates, held so Destroy can destroy each
        /// one.
        /// </summary>
        private List<CardThumbnail> mThumbnails = new List<CardThumbnail>();
        private List<BitmapFontDisplay> mNumbers = new List<BitmapFontDisplay>();
        /// <summary>
        /// Stays 0 when the model has no current grade or none of its grades matches it.
        /// </summary>
        private float mCurrentY;

        public OthellotoGradeListView(OthellotoGradeListModel gradeList, Action<CardThumbnail> cardCallback)
        {
            mGradeList = gradeList;
            mCardCallback = cardCallback;
            AddChildren();
        }

        public override void Destroy()
        {
            foreach (var thumbnail in mThumbnails)
            {
                thumbnail.Destroy();
            }
            mThumbnails.Clear();
            foreach (var number in mNumbers)
            {
                number.Destroy();
            }
            mNumbers.Clear();
            mCardCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// The y of the current grade's plate (0 when no grade is current).
        /// </summary>
        public float GetCurrentY()
        {
            return mCurrentY;
        }

        private void AddChildren()
        {
            AddAsset(null);
            var current = mGradeList.CurrentGrade;
            float y = 0f;
            for (int i = 0; i < mGradeList.GradeCount; i++)
            {
                var grade = mGradeList[i];
                // The current grade is matched by its Grade value, not by reference, and a null
                // CurrentGrade lights no plate.
                var plate_mc = CreatePlate(grade, current != null && grade.Grade == current.Grade);
                plate_mc.y = y;
                mAsset_mc.addChild(plate_mc);
                if (current != null && grade.Grade == current.Grade)
                {
                    mCurrentY = y;
                }
                // Plates stack with a 30 gap: with heights 200 and 180, the first two plates sit
                // at y 0 and 230, and a third at 440.
                y += plate_mc.height + PLATE_MARGIN;
            }
        }

        private MovieClip CreatePlate(IOthellotoGrade grade, bool isCurrent)
        {
            var plate_mc = LinkageSWF.CreateMovieClip(LinkageSWF.OTHELLOTO, "OthellotoGradePlate") ?? new MovieClip();
            // The grade's enum value is used directly as the label's frame number.
            AsMovieClip(plate_mc, "grade_mc").gotoAndStop((int)grade.Grade);
            AsMovieClip(plate_mc, "current_mc").visible = isCurrent;

            // The price shows with a leading "x ", so a price of 300 reads "x 300"; the rates get
            // a trailing "%".
            AddNumber(plate_mc, "price_mc", "x " + grade.Price);
            AddNumber(plate_mc, "aRate_mc", grade.A_Rate + "%");
            AddNumber(plate_mc, "sRate_mc", grade.S_Rate + "%");

            // Level-up cards come first, then added cards; either list may be null and is then
            // skipped.
            var cards = new List<ImmutableCardModel>();
            if (grade.UpCards != null)
            {
                cards.AddRange(grade.UpCards);
            }
            if (grade.AddedCards != null)
            {
                cards.AddRange(grade.AddedCards);
            }
            var cards_mc = AsMovieClip(plate_mc, "cards_mc");
            for (int i = 0; i < cards.Count; i++)
            {
                // The wrapper reads mCardCallback at tap time, so taps after Destroy has cleared
                // it do nothing.
                var thumbnail = CardThumbnail.Create(sender =>
                {
                    if (mCardCallback != null)
                    {
                        mCardCallback(sender);
                    }
                }, false);
                thumbnail.Update(cards[i]);
                // Four columns with a 10 gap: card index 5 goes to column 1, row 1.
                thumbnail.x = (i % CARD_COLUMNS) * (CardThumbnail.WIDTH + 10f);
                thumbnail.y = (i / CARD_COLUMNS) * (CardThumbnail.HEIGHT + 10f);
                cards_mc.addChild(thumbnail);
                mThumbnails.Add(thumbnail);
            }
            return plate_mc;
        }

        private void AddNumber(MovieClip plate_mc, string name, string value)
        {
            var number = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1f);
            number.Size = 40;
            number.String = value;
            AsMovieClip(plate_mc, name).addChild(number);
            mNumbers.Add(number);
        }
    }
}

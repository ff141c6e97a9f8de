/*
 * This is one row of the saved-deck list, built on a StockDeckCell clip. The constructor adds the
 * asset, lays three text labels over it and wires the whole clip as a button. Update then fills
 * the row from a StockDeckModel. Destroy tears down the button and labels and drops the callback
 * and the model.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// A row of the deck storage list: the stored deck's name, its comment, the date it was
    /// saved and the favourite mark (frame 2 of "fav_mc"). Tapping the row reports it through
    /// SelectCallback.
    /// </summary>
    public class StockDeckCell : AbstractCell
    {
        public static readonly Color NAME_COLOR = ColorUtils.HexToColor(0xF7E9BA);
        public static readonly Color SUB_COLOR = ColorUtils.HexToColor(0xCECABD);

        private UIButton mButton;
        private DropshadowTextView mName_mc;
        private DropshadowTextView mComment_mc;
        private DropshadowTextView mDate_mc;
        private MovieClip mFavorite_mc;

        public StockDeckCell()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.STOCKDECK, "StockDeckCell"));
            AddLabels();
            // AddLabels and this lookup both read mAsset_mc, so both come after AddAsset.
            mFavorite_mc = mAsset_mc.AsMovieClip("fav_mc");

            mButton = new UIButton(mAsset_mc, sender =>
            {
                // SelectCallback is read at tap time, so it can be set after construction. While
                // it is null, taps do nothing.
                if (SelectCallback != null)
                {
                    SelectCallback(this);
                }
            });
        }

        public Action<StockDeckCell> SelectCallback { get; set; }

        public StockDeckModel StockDeck { get; private set; }

        public override void Destroy()
        {
            SelectCallback = null;
            StockDeck = null;
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }
            mName_mc.Destroy();
            mComment_mc.Destroy();
            mDate_mc.Destroy();
            base.Destroy();
        }

        public void Update(StockDeckModel stockDeck)
        {
            // stockDeck must not be null, because its members are read straight away.
            StockDeck = stockDeck;
            mName_mc.Text = stockDeck.DeckName;
            mComment_mc.Text = stockDeck.Comment;
            // SaveTime is read as a Unix time.
            mDate_mc.Text = DateTimeUtils.Format24ShortFromUnixTime(stockDeck.SaveTime, true);
            // Frame 1 is the row without the favourite mark.
            mFavorite_mc.gotoAndStop(stockDeck.Favorite ? 2 : 1);
        }

        private void AddLabels()
        {
            var nameFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, NAME_COLOR, 36, TextFieldAlign.LEFT, false);
            mName_mc = new DropshadowTextView(nameFormat, 560, 50);
            mAsset_mc.addChild(mName_mc);
            mName_mc.x = 120;
            mName_mc.y = 24;

            var commentFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, SUB_COLOR, 28, TextFieldAlign.LEFT, false);
            mComment_mc = new DropshadowTextView(commentFormat, 760, 40);
            mAsset_mc.addChild(mComment_mc);
            mComment_mc.x = 120;
            mComment_mc.y = 84;

            var dateFormat = ReversidText.CreateFormat(ReversidText.FONT_NUMBER, SUB_COLOR, 28, TextFieldAlign.RIGHT, false);
            // Right-aligned in a 260-wide box at x 700, the date ends at x 960. The name box (x
            // 120, 560 wide) ends at 680, so the two do not meet.
            mDate_mc = new DropshadowTextView(dateFormat, 260, 40);
            mAsset_mc.addChild(mDate_mc);
            mDate_mc.x = 700;
            mDate_mc.y = 28;
        }
    }
}

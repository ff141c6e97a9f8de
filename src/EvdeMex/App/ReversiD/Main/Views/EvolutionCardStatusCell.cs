/*
 * Shows a card's tribe header, body stats and an evolution-type label in a card tribe cell. A
 * select button is added only when a select callback is supplied. Update refreshes every view from
 * one card and one evolution type.
 */
using System;

using UnityEngine;

using pumpkin.display;
using pumpkin.geom;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EvolutionCardStatusCell : AbstractCardTribeCell
    {
        private CardTribeCellHeader mHeader_mc;
        private MovieClip mLabel_mc;
        private bool mHasButton;

        public EvolutionCardStatusCell(
            Action<ITableCell, bool> cardSelectCallback,
            Action<ITableCell> selectCallback

        ) : base(cardSelectCallback, selectCallback) {
            // Set before AddChildren runs, because AddChildren reads it; the parameterless
            // constructor therefore builds the cell with no button.
            mHasButton = (selectCallback != null) ? true : false;
            AddChildren();
        }

        public EvolutionCardStatusCell() : this(null, null) { }

        public override Rect GetRect()
        {
            var rect = base.GetRect();
            var bounds = mBodyBase_mc.getBounds(mAsset_mc);
            // Height is measured to the bottom of the body base in asset coordinates and replaces
            // the base class's height.
            rect.height = bounds.y + bounds.height;
            return rect;
        }

        public override void Destroy()
        {
            mHeader_mc.Destroy();
            mHeader_mc = null;
            base.Destroy();
        }

        public void Update(EvolutionType evolType, ImmutableCardModel card)
        {
            mHeader_mc.Update(card.Tribe, card);
            SetBodyColor(card.Tribe, false);
            SetBodyParamaters(card);
            SetEvolLabel(evolType);
        }

        private void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_TRIBE_CELL, "CardTribeCellWithName");
            asset.stopAll();
            AddAsset(asset);

            AddBody();

            if (mHasButton)
            {
                AddButton(ButtonType.SELECT);
            }

            mHeader_mc = new CardTribeCellHeader(AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "name_mc"));
            // Index 0 keeps the header beneath the body and button.
            mAsset_mc.addChildAt(mHeader_mc, 0);

        }

        private void SetEvolLabel(EvolutionType evolType)
        {
            // label_mc is looked up on the first call and reused on later ones.
            if (mLabel_mc == null) { mLabel_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "label_mc"); }
            // NORMAL shows frame 2 and COMBAT frame 3; any other evolution type falls back to
            // frame 1.
            var frame = 1;
            switch (evolType)
            {
                case EvolutionType.NORMAL:
                    frame = 2;
                    break;
                case EvolutionType.COMBAT:
                    frame = 3;
                    break;
            }
            mLabel_mc.gotoAndStop(frame);
        }
    }
}

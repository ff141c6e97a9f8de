/*
 * Footer strip of the favorite-card box: it loads the selection asset, wires its decision and
 * clear buttons, and hosts a slot view that holds the chosen cards. The constructor builds the
 * children, lays them out, then adds each card from the given list. AddCard, RemoveCard and
 * ClearAll pass straight through to the slot view. Both button callbacks receive this view rather
 * than the button.
 */
using System;
using System.Collections.Generic;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 共同編成BOX内の決定ボタン右側のCard選択状態のFooterView
    /// </summary>
    public class FavoriteCardBoxStatusView : AppDisplayObjectContainer
    {
        private CardBoxFooterSlotView mSlotCards_mc;

        private UIButton mSelectButton;
        private UIButton mClearButton;

        public FavoriteCardBoxStatusView(List<ImmutableCardModel> favoritesList, Action<FavoriteCardBoxStatusView> selectionCallback, Action<FavoriteCardBoxStatusView> clearCallback)
        {
            AddChildren(selectionCallback, clearCallback);

            Layout();

            // The list must not be null; an empty list leaves every slot empty.
            foreach (var card in favoritesList)
            {
                AddCard(card);
            }
        }

        public override void Destroy()
        {
            // Clears the cards while the slot view is still alive, then destroys it and both
            // buttons.
            ClearAll();

            mSlotCards_mc.Destroy();
            mSelectButton.Destroy();
            mClearButton.Destroy();

            base.Destroy();
        }

        public void AddCard(ImmutableCardModel card)
        {
            mSlotCards_mc.AddCard(card);
        }

        public void RemoveCard(ImmutableCardModel card)
        {
            mSlotCards_mc.RemoveCard(card);
        }

        public void ClearAll()
        {
            mSlotCards_mc.ClearAll();
        }

        private void AddChildren(Action<FavoriteCardBoxStatusView> selectCallback, Action<FavoriteCardBoxStatusView> clearCallback)
        {
            // The asset has to be added first, because both button lookups and the slot view read
            // mAsset_mc.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.FAVORITE_SELECTION, "FavoriteSelection"));
            mSelectButton = CreateButton("decision_btn", selectCallback);
            mClearButton = CreateButton("clear_btn", clearCallback);

            AddCardsView();
        }

        private void AddCardsView()
        {
            mSlotCards_mc = new CardBoxFooterSlotView(CardSlotStyle.FAVORITE_SLOT);
            mAsset_mc.addChild(mSlotCards_mc);
            mSlotCards_mc.x = 155;
            mSlotCards_mc.y = 10;
        }

        private UIButton CreateButton(string buttonName, Action<FavoriteCardBoxStatusView> callback)
        {
            // Wraps the named child clip; the handler ignores the sender and passes this view to
            // the callback.
            var button = new UIShiftDownButton(AsMovieClip(mAsset_mc, buttonName), sender => callback(this));

            return button;
        }
    }
}

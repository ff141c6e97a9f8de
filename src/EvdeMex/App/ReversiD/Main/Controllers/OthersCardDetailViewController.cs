/*
 * Shows another player's card as passed in, with no special info and no editing, and fetches only
 * the card's reference document to fill the flavor text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class OthersCardDetailViewController : CardDetailViewController
    {
        public OthersCardDetailViewController(pumpkin.display.DisplayObjectContainer container, MutableCardModel card, Action<CardDetailViewController> closeCallback) : base(container, card, null, closeCallback)
        {
            mCardDetailType = CardDetailType.OTHERS;
        }

        protected override IEnumerator RetrieveDetail()
        {
            yield return RetriveCardBoxReferenceDoc(mDisplayCard.Id);
        }
    }
}

/*
 * Shows a card the user owns, either as it is or as the result of a power-up. The second
 * constructor keeps the pre-power-up card so the footer shows progress, and always allows editing.
 * An owned card gets its full detail from the card box detail request; a summoned card reached
 * through a skill needs only its reference document.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class PosessionCardDetailViewController : CardDetailViewController
    {
        public PosessionCardDetailViewController(pumpkin.display.DisplayObjectContainer container, MutableCardModel card, CardSpecialInfo specialInfo, bool editable, Action<CardDetailViewController> closeCallback) : base(container, card, specialInfo, closeCallback)
        {
            mCardDetailType = CardDetailType.POSSESSION;
            mEditable = editable;
        }

        /// <summary>
        /// Power-up result screen: afterCard is displayed and beforeCard feeds the footer's
        /// progress display.
        /// </summary>
        public PosessionCardDetailViewController(pumpkin.display.DisplayObjectContainer container, ImmutableCardModel beforeCard, MutableCardModel afterCard, Action<CardDetailViewController> closeCallback) : base(container, afterCard, null, closeCallback)
        {
            mCardDetailType = CardDetailType.POSSESSION;
            mEditable = true;
            mPowerUpBeforeCard = beforeCard;
        }

        protected override IEnumerator RetrieveDetail()
        {
            if (IsSummonedCardDisplay)
            {
                yield return RetriveCardBoxReferenceDoc(mDisplayCard.Id);
            }
            else
            {
                yield return RetrieveCardBoxDetail();
            }
        }
    }
}

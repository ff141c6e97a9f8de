/*
 * Shows a card known only by its id. RetrieveDetail first looks the id up in the local master
 * data; only when that finds nothing does it ask the server for the reference detail. Either way,
 * it then fetches the reference document for the same id. When a summoned card is on screen, only
 * that card's document is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class ReferenceCardDetailViewController : CardDetailViewController
    {
        private string mReferenceDisplayCardId;

        /// <summary>
        /// No card reaches the base class, so mDisplayCard stays null until RetrieveDetail fills
        /// it.
        /// </summary>
        public ReferenceCardDetailViewController(pumpkin.display.DisplayObjectContainer container, string cardId, Action<CardDetailViewController> closeCallback) : base(container, null, null, closeCallback)
        {
            mCardDetailType = CardDetailType.REFERENCE;
            mReferenceDisplayCardId = cardId;
        }

        protected override IEnumerator RetrieveDetail()
        {
            if (IsSummonedCardDisplay)
            {
                yield return RetriveCardBoxReferenceDoc(mDisplayCard.Id);
                yield break;
            }
            
            ImmutableCardModel card = CardManager.Instance.Master.GetCardAt(mReferenceDisplayCardId);
            if (card != null)
            {
                mDisplayCard = card.CopyAsMutableCardModel();
            }
            
            yield return RetrieveCardBoxReferenceDetail();
            yield return RetriveCardBoxReferenceDoc(mReferenceDisplayCardId);
        }

        private IEnumerator RetrieveCardBoxReferenceDetail()
        {
            // Skipped when the master lookup already produced a card; the request carries one id,
            // so the first entry of the result is taken.
            if (mDisplayCard != null) yield break;
            bool waiting = true;
            
            CardBoxReferenceDetailAPI api = new CardBoxReferenceDetailAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate (AppAPI sender, ImmutableReferenceDetailListModel result) {
                mDisplayCard = result[0].CopyAsMutableCardModel();
                waiting = false;
            }, delegate (AppAPI sender, APIError apiError) {
                ShowAPIErrorAlert(apiError);
            });

            List<string> cards = new List<string> {
                mReferenceDisplayCardId
            };
            api.Send(cards);
            while (waiting) yield return null;
        }
    }
}

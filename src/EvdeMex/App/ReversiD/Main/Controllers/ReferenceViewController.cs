/*
 * Shows every card in the master list as a catalogue and darkens each thumbnail whose card Id is
 * not in the user's reference data. On appear it loads display bundles, then fetches the card
 * master and the reference data under the scene lock, then builds the card box view. The base
 * class handles the list and calls the overridden hooks for sorting, filtering, the full card
 * list, selection and thumbnail display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class ReferenceViewController : AbstractCardListViewController
    {
        /// <summary>
        /// Holds the card Ids the user has. It is fetched once per controller, reused on later
        /// appears and read for each thumbnail shown.
        /// </summary>
        private CardBoxReferenceModel mReference;

        public ReferenceViewController(pumpkin.display.DisplayObjectContainer container) : base(container)
        {
            Content = Content.REFERENCE;
            Title = "圖鑑";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        override protected CardSortInfo CreateCardSortInfo()
        {
            return CardSortInfoFactory.GetReference();
        }

        override protected CardFilterInfoList CreateCardFilterInfoList()
        {
            return CardFilterFactory.CreateReference(null);
        }

        override protected List<ImmutableCardModel> GetAllCardList()
        {
            // The full master list is used, not only owned cards, so unowned cards appear
            // darkened.
            return CardManager.Instance.Master.GenerateAllCardList();
        }

        override protected void OnSelectCard(CardThumbnail thumbnail)
        {
            // The thumbnail's index is mapped back to a card through GetCardAt, and only its Id is
            // passed on.
            var cardId = GetCardAt(thumbnail.Index).Id;
            PresentReferenceCardDetail(cardId);
        }

        override protected void DelegateAppearCard(int index, CardThumbnail thumbnail)
        {
            var cardId = GetCardAt(index).Id;
            // A card absent from mReference gets ToDarken(true) and a known one ToDarken(false),
            // so thumbnails must not appear before RetrieveReference completes.
            thumbnail.ToDarken(!mReference.Exists(cardId));
        }

        void StartAppearTask()
        {
            StopAppearTask();
            MainScene.Instance.Lock(true);
            // The card master is fetched before the reference data, and both are fetched before
            // the view is built.
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CARD_BOX),
                RetrieveCardMaster(),
                RetrieveReference(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddCardBoxView();
                })
            );
        }

        /// <summary>
        /// Yields each frame on a local flag that only a successful callback clears. On error the
        /// flag stays set and the wait continues while the alert's button pops the screen.
        /// </summary>
        IEnumerator RetrieveCardMaster()
        {
            var waiting = true;
            CardManager.Instance.RetrieveMaster(
                (apiError) =>
                {
                    if (apiError == null)
                    {
                        waiting = false;
                    }
                    else
                    {
                        MainScene.Instance.Unlock();
                        AlertsFactory.CreateAPIError(
                            CameraHelper.AlertLayer,
                            apiError,
                            (alert, index) =>
                            {
                                NavigationController.PopViewController();
                            },
                            "關閉"
                        );
                    }
                }
            );
            while (waiting)
            {
                yield return null;
            }
        }

        IEnumerator RetrieveReference()
        {
            // Reference data from an earlier appear is reused without a new request.
            if(mReference != null)
            {
                yield break;
            }
            MainScene.Instance.Lock(true);
            var api = new CardBoxReferenceAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, reference) =>
                {
                    mReference = reference;
                },
                (sender, apiError) => {
                    // Only this error path unlocks inside the method; on success the final step in
                    // StartAppearTask unlocks.
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(
                        CameraHelper.AlertLayer,
                        apiError,
                        (alert, index) =>
                        {
                            NavigationController.PopViewController();
                        },
                        "關閉"
                    );
                }
            );
            api.Send();
            // On error mReference stays null, so this loop keeps yielding until the screen is
            // popped.
            while (mReference == null)
            {
                yield return null;
            }
        }
    }
}

/*
 * Lets the player pick a starting tribe from the test results, confirm it, and register it with
 * the server to receive a first deck. The select view reports either a result or null. Null
 * completes with a null deck, which the owner treats as a retake; a result opens a confirm alert,
 * and a positive answer sends the tribe-test end log, whose reply carries the cards for the deck.
 * The owner enables the OK button through EnableOKButton. The view is locked while the alert, the
 * request or a card detail is open, and unlocked when they close or fail.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using System.Collections.Generic;
    using pumpkin.display;
    using UnityEngine;
    using SimpleJSON;

    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.UIControls;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Common.Models;

    public class TribeTestSelectTribeViewController : AppViewController
    {
        private Action<ICardDeck> mCompleteCallback;

        private CharacterView mCharacter_mc;
        private List<TribeTestResult> mResultList;
        private TribeTestResult mSelectedResult;

        private TribeTestResult mRecommendedResult;
        private int mSkipQuestionNo;

        private TribeTestSelectTribeView mSelectTribe_mc;

        public TribeTestSelectTribeViewController(DisplayObjectContainer container, CharacterView character_mc, List<TribeTestResult> results, TribeTestResult recommendedResult, int skipQuestionNo, Action<ICardDeck> callback) : base(container)
        {
            mCharacter_mc = character_mc;
            mResultList = results;

            mRecommendedResult = recommendedResult;
            // Preselects the recommended result; when there is none, Random.Range with an
            // exclusive upper bound picks an index from 0 to Count - 1, such as 0, 1 or 2 for
            // three results.
            mSelectedResult = mRecommendedResult;
            // おすすめキャラがいない場合はランダム
            if (mSelectedResult == null)
            {
                int index = UnityEngine.Random.Range(0, mResultList.Count);
                mSelectedResult = mResultList[index];
            }
            mSkipQuestionNo = skipQuestionNo;

            mCompleteCallback = callback;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            AddSelectView();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            RemoveSelectView();
        }

        public override void Destroy()
        {
            RemoveSelectView();

            mCompleteCallback = null;
            base.Destroy();
        }

        public void EnableOKButton()
        {
            // Has no effect while no view is built, that is, before Appear or after Disappear.
            if (mSelectTribe_mc != null)
            {
                mSelectTribe_mc.EnabledOkButton = true;
            }
        }

        private void AddSelectView()
        {
            // Removes any earlier view so that repeated Appears never stack two views.
            RemoveSelectView();

            // The first argument is true when mSkipQuestionNo is 0 or negative, which includes -1
            // after a finished test.
            mSelectTribe_mc = new TribeTestSelectTribeView((mSkipQuestionNo <= 0), mCharacter_mc, mResultList, mSelectedResult,
                                                                (TribeTestResult selectedResult) =>
            {
                // Stored before branching so that Confirm and RegisterTribe name and send this
                // choice.
                mSelectedResult = selectedResult;
                if (selectedResult == null)
                {
                    Complete(null);
                }
                else
                {
                    Confirm();
                }
            }, (UIButton sender) =>
            {
                mSelectTribe_mc.Lock(true);
                // The card detail is opened from the pressed button's asset name, and the view
                // stays locked until the detail closes.
                PresentReferenceCardDetail(sender.Asset.name, () =>
                {
                    mSelectTribe_mc.Lock(false);
                });
            });
            mView_mc.addChild(mSelectTribe_mc);
        }

        private void RemoveSelectView()
        {
            if (mSelectTribe_mc != null)
            {
                mSelectTribe_mc.Destroy();
                mView_mc.removeChild(mSelectTribe_mc);
            }
            mSelectTribe_mc = null;
        }

        private void Confirm()
        {
            mSelectTribe_mc.Lock(true);

            string title = "角色決定";
            string message = "要選擇 " + mSelectedResult.Name + " \n成為最初的夥伴嗎?";
            Alert.Create(CameraHelper.AlertLayer, title, message, null, null, (IAlert alert, int index) =>
            {
                // On a positive answer the view stays locked through the request; any other answer
                // unlocks it so the player can choose again.
                if (alert.IsSelectPositive)
                {
                    // 登録する
                    RegisterTribe();
                }
                else
                {
                    mSelectTribe_mc.Lock(false);
                }
            }, "sfx_sys005");
        }

        private void RegisterTribe()
        {
            MainScene.Instance.Lock(true);

            FirstPlayLogAPI api = new FirstPlayLogAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, JSONNode node) =>
            {
                MainScene.Instance.Unlock();
                // The deck is built from the reply's "card" array and passed to the owner.
                var deck = CardDeckModel.CreateFirstPlay(node["card"].AsArray);
                Complete(deck);
            }, (AppAPI sender, APIError error) =>
            {
                MainScene.Instance.Unlock();
                // On failure the scene is unlocked at once, and the view is unlocked when the
                // error alert closes so the player can confirm again.
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, error, (IAlert alert, int index) =>
                {
                    mSelectTribe_mc.Lock(false);
                }, "關閉");
            });
            // 0 is sent as the recommended Id when there was no recommendation, and the skip
            // number is sent exactly as received.
            api.SendWithTribeTestEnd(mRecommendedResult == null ? 0 : mRecommendedResult.Id, mSelectedResult.Id, mSkipQuestionNo);
        }

        private void Complete(ICardDeck deck)
        {
            if (mCompleteCallback != null)
            {
                mCompleteCallback(deck);
            }
        }
    }
}

/*
 * Lists the evolutions available to one target card and opens the evolution screen for the one
 * picked. The card's evolution check is fetched once and kept in the result status shared with the
 * card box and evolution screens, so later appears reuse it. Appear pops back instead when the
 * shared status says an evolution already succeeded or the target card is no longer in the deck. A
 * cell either previews the resulting card or pushes the evolution screen with the cell's index.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class EvolutionCardListViewController : AppViewController
    {
        private EvolutionStatusModel mResultStatus;
        private DeckValidator mDeckValidator;
        private MutableCardModel mTargetCard;
        private ListView<EvolutionCardStatusCell> mListView_mc;

        public EvolutionCardListViewController(
            DisplayObjectContainer container, DeckValidator deckValidator,
            MutableCardModel targetCard, EvolutionStatusModel resultStatus) : base(container)
        {
            Content = Content.CARD_BOX_EVOLUTION_LIST;
            Title = "進化 合成";
            mDeckValidator = deckValidator;
            mTargetCard = targetCard;
            mResultStatus = resultStatus;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // Returning after a successful evolution, or after the target card is gone, pops this
            // screen without building views.
            if (mResultStatus.GetDirty(EvolutionStatusDirtyType.EVOLUTION_SUCCESS) ||
                !mDeckValidator.ExistCard(mTargetCard.UqId)) {
                Back();
                return;
            }
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            // The list view is removed on disappear and rebuilt on each appear.
            base.Disappear(animated);
            RemoveListView();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            // Loads the cell graphics and the evolution check before unlocking and building the
            // list.
            RunAppearTask(new IEnumerator[] {
                LoadSwfBundles(new string[][] { LinkageSWF.CARD_TRIBE_CELL }),
                RetrieveEvolutionCheck(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();
                    AddListView();
                })
            });
        }

        private IEnumerator RetrieveEvolutionCheck()
        {
            // A check already held in the shared status skips the request.
            if (mResultStatus.EvolutionCheck != null) {
                yield break;
            }

            CardBoxEvolutionCheckAPI api = new CardBoxEvolutionCheckAPI(UserManager.Instance.Session);
            // The error path unlocks and shows an alert whose close pops back; the check stays
            // null, so the loop below keeps waiting.
            api.RegisterCallback((sender, originalCard, check) => {
                mResultStatus.EvolutionCheck = check;
            }, (sender, apiError) => {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {
                    Back();
                }, "關閉");
            });
            api.Send(mTargetCard);
            // Polls each frame until the success callback stores the check.
            while (mResultStatus.EvolutionCheck == null) {
                yield return null;
            }
        }

        private void AddListView()
        {
            RemoveListView();
            mListView_mc = new ListView<EvolutionCardStatusCell>(null,
                                                                 CreateEvolutionCardStatusCell, UpdateEvolutionCardStatusCell,
                                                                 null, null);
            mListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 50, 30, 30, 0);
            // Adds a movie clip from the card evolve linkage to the scroll view above the cells,
            // then sizes the list to one cell per evolution in the check.
            MovieClip descriptionMC = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "MessageSelect");
            mListView_mc.AddScrollViewChild(descriptionMC, 40, 100);
            mListView_mc.UpdateCellCount(mResultStatus.EvolutionCheck.EvolutionCards.Count);
            mView_mc.addChild(mListView_mc);
        }

        private EvolutionCardStatusCell CreateEvolutionCardStatusCell()
        {
            // Preview path: shows the detail of the resulting card at this index, converted with
            // CopyAsMutableCardModel; the long-touch flag is not used.
            EvolutionCardStatusCell cell = new EvolutionCardStatusCell((sender, isLongTouch) => {
                int index = sender.Index;
                ImmutableCardModel previewCard = mResultStatus.EvolutionCheck.EvolutionCards[index].Card;
                MutableCardModel mutable = previewCard.CopyAsMutableCardModel();
                PresentOthersCardDetail(mutable, null);
            }, (ITableCell sender) => {
                int index = sender.Index;
                PushEvolutionViewController(index);
            });
            return cell;
        }

        private void UpdateEvolutionCardStatusCell(EvolutionCardStatusCell cell)
        {
            ImmutableEvolutionCardModel model = mResultStatus.EvolutionCheck.EvolutionCards[cell.Index];
            cell.Update(model.EvoType, model.Card);
        }

        private void RemoveListView()
        {
            if (mListView_mc != null) {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
        }

        private void PushEvolutionViewController(int index)
        {
            // The index picks which evolution from the check the evolution screen uses. It shares
            // the validator and result status, so its outcome is checked when this screen and the
            // card box appear again.
            EvolutionViewController controller = new EvolutionViewController(NavigationController.ContentView, mDeckValidator, mTargetCard, index, mResultStatus);
            NavigationController.PushViewController(controller);
        }

        private void Back()
        {
            NavigationController.PopViewController();
        }
    }
}

/*
 * Deck selection for the BW match mode, using normal decks. Next pushes a BW-match search screen
 * built on the same container.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SelectDeckBWMatchViewController : AbstractSelectPvPDeckViewController
    {
        /// <summary>
        /// BW match reuses the normal deck type rather than a mode-specific one.
        /// </summary>
        public SelectDeckBWMatchViewController(DisplayObjectContainer container) : base(container, DeckType.NORMAL)
        {
            this.ReadyType = PvPReadyType.BW;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void Next()
        {
            // Next goes straight to the search screen with no further checks.
            PushSearchViewControoler();
        }

        void PushSearchViewControoler()
        {
            // The search screen is built on the same display container as this screen.
            SearchBWMatchViewController searchViewController = new SearchBWMatchViewController(mContainer_mc);
            NavigationController.PushViewController(searchViewController);
        }
    }
}

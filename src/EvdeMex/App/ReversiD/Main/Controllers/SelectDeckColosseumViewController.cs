/*
 * Deck selection for the colosseum mode, where the caller chooses the deck type. Next pushes a
 * colosseum search screen on the same container.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SelectDeckColosseumViewController : AbstractSelectPvPDeckViewController
    {
        /// <summary>
        /// Unlike the other deck screens, the deck type is a constructor argument passed straight
        /// to the base class.
        /// </summary>
        public SelectDeckColosseumViewController(DisplayObjectContainer container, DeckType type) : base(container, type)
        {
            this.ReadyType = PvPReadyType.CS;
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
            // No checks are made before moving on to the search screen.
            PushSearchViewControoler();
        }

        void PushSearchViewControoler()
        {
            SearchColosseumViewController searchViewController = new SearchColosseumViewController(mContainer_mc);
            NavigationController.PushViewController(searchViewController);
        }
    }
}

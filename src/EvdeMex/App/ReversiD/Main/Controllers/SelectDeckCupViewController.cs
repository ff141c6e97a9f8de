/*
 * Deck selection for cup battles using cup decks. Next pushes a cup search screen built on the
 * same container.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SelectDeckCupViewController : AbstractSelectPvPDeckViewController
    {
        /// <summary>
        /// Cup decks are fixed here, while the search screen that follows uses the colosseum
        /// timeout.
        /// </summary>
        public SelectDeckCupViewController(DisplayObjectContainer container) : base(container, DeckType.CUP)
        {
            this.ReadyType = PvPReadyType.CP;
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
            PushSearchViewControoler();
        }

        void PushSearchViewControoler()
        {
            // A fresh search screen is created on each Next, so each one starts its own search
            // when it appears.
            SearchCupViewController searchViewController = new SearchCupViewController(mContainer_mc);
            NavigationController.PushViewController(searchViewController);
        }
    }
}

/*
 * Deck selection for quick battles using normal decks. Next pushes a quick-battle search screen on
 * the same container.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SelectDeckQuickViewController : AbstractSelectPvPDeckViewController
    {
        public SelectDeckQuickViewController(DisplayObjectContainer container) : base(container, DeckType.NORMAL)
        {
            // Ready type QU matches the one the quick search screen sets, so both screens describe
            // the same mode.
            this.ReadyType = PvPReadyType.QU;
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
            // The quick search screen passes the whole selected deck to its search, not just the
            // deck number.
            SearchQuickViewController searchViewController = new SearchQuickViewController(mContainer_mc);
            NavigationController.PushViewController(searchViewController);
        }
    }
}

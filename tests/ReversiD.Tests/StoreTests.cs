using System.Linq;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using Xunit;

namespace ReversiD.Tests
{
    // Job 9: the paid purchase (星石購買): the store's products that the static data puts on sale are listed, and a
    // purchase, which the store answers unpaid, is refused and gives no VC.
    public class StoreTests
    {
        [Fact]
        public void StoreProductsOnSaleAreListedAndAnUnpaidPurchaseGivesNoVC()
        {
            Game.StartAtHome();
            var list = new ImmutablePurchaseProductListModel(0);
            var onSale = StaticData.Instance.SaleVCID.Split(',').Select(int.Parse).ToList();
            Assert.Equal(2, list.Count);
            Assert.All(Enumerable.Range(0, list.Count), i => Assert.Contains(list[i].Id, onSale));
            Assert.True(list[0].Price <= list[1].Price);

            var vc = UserManager.Instance.User.VC;
            string refused = null;
            bool paid = false;
            PurchaseHelper.Purchase(list[0], synced => paid = true, message => refused = message, error => paid = true, error => paid = true);
            Assert.True(Game.RunUntil(() => refused != null || paid, 10), "no answer from the store");
            Assert.False(paid);
            Game.RunFor(1);
            Assert.Equal(vc, UserManager.Instance.User.VC);
        }
    }
}

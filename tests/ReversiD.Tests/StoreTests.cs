using System.Linq;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using Xunit;

namespace ReversiD.Tests
{
    // Job 9: the paid purchase (星石購買): the store's products that the static data puts on sale are listed,
    // and a purchase, which the store refuses (the device is signed in as a guest only), shows the game's refusal
    // and gives no VC.
    public class StoreTests
    {
        [Fact]
        public void StoreProductsOnSaleAreListedAndAPurchaseIsRefusedWithNoVC()
        {
            Game.StartAtHome();
            Game.ClosePopupsUntil("TAB_SHOP");
            var vc = UserManager.Instance.User.VC;
            var list = new ImmutablePurchaseProductListModel(0);
            var onSale = StaticData.Instance.SaleVCID.Split(',').Select(int.Parse).ToList();
            Assert.Equal(2, list.Count);
            Assert.All(Enumerable.Range(0, list.Count), i => Assert.Contains(list[i].Id, onSale));
            try
            {
                // The tab bar takes taps once the home has settled.
                Assert.True(Game.RunUntil(() => { Stage.Tap("TAB_SHOP"); Game.RunFor(1); return Game.Names().Contains("purchase_btn"); }, 30), string.Join(", ", Game.Names()));
                Game.Tap("purchase_btn");
                // The purchase screen lists the two products, each a cell (over the shop's own purchase_btn).
                Assert.True(Game.RunUntil(() => Game.Names().Contains("StarPieceCell 2"), 10), string.Join(", ", Game.Names()));
                Assert.DoesNotContain("StarPieceCell 3", Game.Names());
                Assert.All(Enumerable.Range(0, list.Count), i => Assert.True(Game.Shows(list[i].Name), Game.Texts));

                // The first product's button: the guest's purchase is refused with the game's message.
                Game.Tap("purchase_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("遊客需要綁定才能購買\n是否立即綁定？"), 10), "no refusal:\n" + Game.Texts);
                // 取消, until the refusal is gone (a message of the inbox may have come over it).
                Assert.True(Game.RunUntil(() => { if (!Game.Shows("遊客需要綁定才能購買\n是否立即綁定？")) { return true; } Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }, 15), Game.Texts);
                Assert.Equal(vc, UserManager.Instance.User.VC);
            }
            finally
            {
                Stage.Tap("close_btn");
                Game.RunFor(1);
                Stage.Tap("TAB_PVP_BATTLE");
                Game.RunFor(2);
            }
        }

        // Job 8's refusal: the premium gacha's 1-draw (its price more than the user's VC) is refused by the gacha
        // top's own check with the VC short, before anything is drawn; its "購買" opens the purchase screen.
        [Fact]
        public void PremiumDrawWithTooLittleVCIsRefusedWithTheVCShort()
        {
            Game.StartAtHome();
            Game.ClosePopupsUntil("TAB_GACHA");
            var vc = UserManager.Instance.User.VC;
            var premium = Game.ServerData("/gacha/list")["gacha"].Childs.First(g => g["type"].Value == "premium");
            Assert.True(premium["price"].AsInt > vc);
            var drawn = false;
            System.Action<string, SimpleJSON.JSONNode> watch = (path, data) => { if (path == "/gacha/vc") { drawn = true; } };
            GameServer.Server.Requested += watch;
            try
            {
                Assert.True(Game.RunUntil(() => { Stage.Tap("TAB_GACHA"); Game.RunFor(1); return Game.Names().Contains("GachaTopViewPremium"); }, 30), string.Join(", ", Game.Names()));
                // The event-coin plate's buttons have the same names: the premium plate's is the next after its name.
                var names = Game.Names();
                var n = names.Take(names.IndexOf("GachaTopViewPremium")).Count(x => x == "exec_1_btn" || x.StartsWith("exec_1_btn ")) + 1;
                Game.Tap("exec_1_btn", n);
                Assert.True(Game.RunUntil(() => Game.Shows("不足" + (premium["price"].AsInt - vc) + "個星石。\n要前往購買嗎？"), 10), "no refusal:\n" + Game.Texts);
                Game.Tap("AlertButton_DARK_BROWN_2"); // 購買
                Game.RunFor(2);
                // The purchase it starts is refused for the guest: 取消.
                Game.RunUntil(() => { if (!Game.Shows("遊客需要綁定才能購買\n是否立即綁定？")) { return true; } Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }, 15);
                Assert.False(drawn);
                Assert.Equal(vc, UserManager.Instance.User.VC);
            }
            finally
            {
                GameServer.Server.Requested -= watch;
                Stage.Tap("close_btn");
                Game.RunFor(1);
                Stage.Tap("TAB_PVP_BATTLE");
                Game.RunFor(2);
            }
        }
    }
}

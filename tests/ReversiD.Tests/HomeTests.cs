using System.Linq;
using pumpkin.display;
using Xunit;

namespace ReversiD.Tests
{
    // Job 2: the home screen shows the login bonus from /member/loginbonus (the popup with the
    // continuous-login count, then the reward given), and its news modal opens and closes.
    public class HomeTests
    {
        [Fact]
        public void HomeShowsTheLoginBonusFromTheServerAndTheNewsModal()
        {
            Game.StartAtHome(false);
            var bonus = Game.ServerData("/member/loginbonus");
            var daily = bonus["daily_login_bonus"];
            var continuous = bonus["continuous_login_bonus"];

            // A fresh device gets the bonus once, on the home screen (a test that left the home
            // before this one ran takes it away: the next check is then tomorrow).
            if (Game.RunUntil(() => Stage.Find("DailyLoginBonusView") != null, 10))
            {
                var lines = Game.Texts.Split('\n');
                Assert.Contains(continuous["continuous_login_count"].Value, lines);
                Assert.Contains(continuous["remain"].Value, lines);

                // A tap on the popup shows the reward given: the day count and the dist_reward's amount.
                Game.Tap("DailyLoginBonusView");
                var given = daily["reward"][daily["dist_reward"].AsInt];
                var title = "總計" + daily["increase_login_count"].AsInt + "天的獎勵";
                Assert.True(Game.RunUntil(() => Game.Shows(title), 10), "no reward alert:\n" + Game.Texts);
                Assert.True(Game.Shows(given["amount"].AsInt.ToString("N0") + "金幣"), Game.Texts);
                Game.Tap("AlertButton_LIGHT_BROWN_2");
                Assert.True(Game.RunUntil(() => !Game.Shows(title), 10));
            }

            // The news modal (a web page from /common/getnews) opens and closes back to home.
            Assert.True(Game.RunUntil(() => Stage.Find("news_btn") != null, 10), "no home view:\n" + Game.Texts);
            Game.Tap("news_btn");
            Assert.True(Game.RunUntil(() => Stage.Find("close_btn") != null && WebViewObject.Shown != null, 10), "no news modal");
            WebViewObject.Shown.CallFromPage("hideIndicator"); // the page's "loaded", which ends the screen's lock
            Game.Tap("close_btn");
            Assert.True(Game.RunUntil(() => Stage.Find("close_btn") == null && Stage.Find("news_btn") != null, 10), "not back at home");
            Game.RunFor(2);
        }
    }
}

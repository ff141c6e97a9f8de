using System.Linq;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace ReversiD.Tests
{
    // Jobs 6 to 9: deck building, the card box, gacha, the shop and its purchases.
    public class CardJobsTests
    {
        private readonly ITestOutputHelper mOut;

        public CardJobsTests(ITestOutputHelper output)
        {
            mOut = output;
        }

        /// <summary>Taps the tab bar's button of that tab (the tabs' clips share their child names).</summary>
        private static void TapTab(TabContent tab)
        {
            var bar = MainScene.Instance.RootController.TabBarController.TabBar;
            var button = Find<TabButton>(bar, b => b.TabContent == tab);
            Assert.NotNull(button);
            var target = Find<DisplayObject>(button, d => d.name == "base_mc");
            TapObject(target);
        }

        private static void TapObject(DisplayObject target)
        {
            var r = target.getBounds(null);
            foreach (var type in new[] { MouseEvent.MOUSE_DOWN, MouseEvent.MOUSE_UP, MouseEvent.CLICK })
            {
                target.dispatchEvent(new MouseEvent(type));
            }
            Input.SimulateTouch(new Vector2(r.x + r.width / 2f, Screen.height - (r.y + r.height / 2f)), TouchPhase.Ended);
            Game.RunFor(0.5);
        }

        private static T Find<T>(DisplayObjectContainer container, System.Func<T, bool> match) where T : DisplayObject
        {
            for (int i = 0; i < container.numChildren; i++)
            {
                var c = container.getChildAt(i);
                var t = c as T;
                if (t != null && match(t)) { return t; }
                var cc = c as DisplayObjectContainer;
                if (cc != null)
                {
                    var found = Find(cc, match);
                    if (found != null) { return found; }
                }
            }
            return null;
        }

        private void Dump()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;
            var tbc = MainScene.Instance.RootController.TabBarController;
            var nav = tbc.GetType().GetField("mActiveNavigationController", flags).GetValue(tbc);
            var cur = nav.GetType().GetProperty("CurrentViewController").GetValue(nav);
            mOut.WriteLine("CUR " + cur);
            for (var t = cur.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(flags | System.Reflection.BindingFlags.DeclaredOnly)) { mOut.WriteLine("  " + f.Name + " = " + f.GetValue(cur)); }
            }
        }

        private void Call(string method)
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;
            var tbc = MainScene.Instance.RootController.TabBarController;
            var nav = tbc.GetType().GetField("mActiveNavigationController", flags).GetValue(tbc);
            var cur = nav.GetType().GetProperty("CurrentViewController").GetValue(nav);
            try { cur.GetType().GetMethod(method, flags).Invoke(cur, null); mOut.WriteLine("CALLED " + method); }
            catch (System.Exception e) { mOut.WriteLine("CALL " + method + ": " + e); }
        }

        [Fact]
        public void Explore()
        {
            var steps = System.Environment.GetEnvironmentVariable("CARDS_EXPLORE");
            if (string.IsNullOrEmpty(steps)) { return; }
            Game.Start();
            System.IO.File.Copy("/work/tools/notes/cards-deck-list.txt", System.IO.Path.Combine(Game.DataDir, "deck/list.txt"), true);
            Game.StartAtHome();
            foreach (var step in steps.Split(','))
            {
                if (step.StartsWith("tab:")) { TapTab((TabContent)System.Enum.Parse(typeof(TabContent), step.Substring(4))); }
                else if (step.StartsWith("wait:")) { Game.RunFor(double.Parse(step.Substring(5))); }
                else if (step == "dump") { Dump(); continue; }
                else if (step.StartsWith("call:")) { Call(step.Substring(5)); continue; }
                else { Game.Tap(step); }
                Game.RunFor(3);
                mOut.WriteLine("== " + step + "\nTEXTS:\n" + Game.Texts);
                mOut.WriteLine("NAMES: " + string.Join(", ", Stage.VisibleNames()));
            }
        }
    }
}

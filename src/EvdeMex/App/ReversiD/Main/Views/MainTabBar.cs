/*
 * Builds the bottom tab bar with one TabButton for each TabContent value except UNKNOWN, plus a
 * back button that slides in from the left. Selecting a tab resets every button, marks the chosen
 * one and reports it through the select callback, and the back button reports UNKNOWN. Backable
 * slides the back button and the tab row and shrinks or enlarges the tabs. Highlight badges for
 * five tabs are refreshed from MenuHighlightScheduler at construction and on each scheduler event,
 * and Destroy unregisters that handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using TouchScript.Gestures;
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {
    public class MainTabBar : AppDisplayObjectContainer {

        /// <summary>
        /// Holds every enum value including UNKNOWN, which has no button, so each loop skips it.
        /// </summary>
        private TabContent[] mTabContents;
        private Action<TabContent> mSelectCallback;
        private Dictionary<TabContent, TabButton> mTabButtons;
        private UIShiftDownButton mBackButton;
        /// <summary>
        /// Only the explicit lock flag; the Locked property also reports true while the bar is
        /// hidden.
        /// </summary>
        private bool mLocked;
        private bool mBackable;
        private MovieClip mBack_btn;
        private AppDisplayObjectContainer mTabBarContainer_mc;

        public TabContent SelectedTabContent { get; private set; }

        public bool Hidden {
            get { return !(mAsset_mc.visible); }
            set { mAsset_mc.visible = !value; }
        }

        public bool Backable {
            get { return mBackable; }
            set {
                // The field already defaults to false, so the constructor's Backable = false
                // returns here, and Layout sets the starting positions instead.
                if (mBackable == value)
                    return;

                mBackable = value;

                float duration = 0.1f;
                // With a 100-wide back button, backable moves it to x 0 and the tabs to x 100;
                // otherwise it moves to -100 off the left edge and the tabs to 0.
                float backX = (mBackable) ? 0f : -mBackButton.Asset.width;
                float tabX = (mBackable) ? mBackButton.Asset.width : 0f;
                MoveTo(mBackButton.Asset, backX, 0f , duration, 0f, true, "easeOutExpo");
                MoveTo(mTabBarContainer_mc, tabX, 0f , duration, 0f, true, "easeOutExpo");

                if (mBackable) {
                    foreach (var tab in mTabButtons.Values) {
                        tab.ScaleToSmall(duration);
                    }
                }
                else { 
                    foreach (var tab in mTabButtons.Values) {
                        tab.ScaleToLarge(duration);
                    }
                }
            }
        }

        public bool Locked { get { return this.Hidden || mLocked; } }

        //
        // Readonly properties
        //
        public Rect BattleTabRect {
            get {
                var battleTab = mTabButtons[TabContent.PVP_BATTLE];
                // Returns the battle tab's bounds in stage coordinates.
                return UniSWFUtils.GetBounds(battleTab, this.stage);
            }
        }


        public MainTabBar(Action<TabContent> selectedCallback)
        {
            // Enum.GetValues returns values in ascending numeric order, which sets the
            // left-to-right order of the tabs.
            mTabContents = (TabContent[])Enum.GetValues(typeof(TabContent));
            MenuHighlightScheduler.RegisterEvent(OnMenuHighlightEvent);

            mSelectCallback = selectedCallback;

            AddChildren();

            Backable = false;
            Layout();
            CheckHighlights();
        }

        public override void Destroy()
        {
            base.Destroy();

            // Guarding on mTabContents and nulling it means a second Destroy skips the button
            // cleanup.
            if (mTabContents != null) {
                foreach (TabButton tabButton in mTabButtons.Values) {
                    tabButton.Destroy();
                }
                mTabContents = null;
            }
            MenuHighlightScheduler.UnregisterEvent(OnMenuHighlightEvent);
        }

        public void Select(TabContent newContent, bool requiredCallback = true)
        {
            SelectedTabContent = newContent;
            foreach(TabContent tabContent in mTabContents) {
                if (tabContent == TabContent.UNKNOWN)
                    continue;

                TabButton tb = mTabButtons[tabContent];
                // Every button is reset before the Selected flag is set, so only the new tab stays
                // selected.
                tb.ResetState();
                tb.Selected = (tabContent == SelectedTabContent);
            }

            // Passing false lets a caller change the visual selection without triggering the
            // callback.
            if (requiredCallback)
                mSelectCallback(SelectedTabContent);
        }

        public void Indicate(TabContent tab)
        {
            // Indicate unlocks and shows the bar, then enables only the given tab.
            Lock(false);
            Hidden = false;
            UsableTabs(tab);
        }

        public void UsableAllTabs()
        {
            foreach(TabContent tabContent in mTabContents) {
                if (tabContent == TabContent.UNKNOWN)
                    continue;

                TabButton tb = mTabButtons[tabContent];
                tb.Enabled = true;
            }
        }

        public void UsableTabs(params TabContent[] tabContents)
        {
            foreach(TabContent tabContent in mTabContents) {
                if (tabContent == TabContent.UNKNOWN)
                    continue;

                TabButton tb = mTabButtons[tabContent];
                tb.Enabled = false;
            }

            // A null array leaves every tab disabled; a value with no button, such as UNKNOWN,
            // throws in the lookup below.
            if (tabContents == null)
                return;

            foreach (TabContent tabContent in tabContents) {
                TabButton tb = mTabButtons[tabContent];
                tb.Enabled = true;
            }
        }

        public override void Lock(bool isLock)
        {
            foreach(TabContent tabContent in mTabContents) {
                if (tabContent == TabContent.UNKNOWN)
                    continue;

                TabButton tb = mTabButtons[tabContent];
                tb.Lock(isLock);
            }

            mLocked = isLock;
        }

        public void HideAllLiliaNavIcons()
        {
            foreach(TabContent tabContent in mTabContents) {
                if (tabContent == TabContent.UNKNOWN)
                    continue;

                LiliaNavIconEnabledAt(tabContent, false);
            }
        }

        public void LiliaNavIconEnabledAt(TabContent tabContent, bool enabled)
        {
            TabButton tb = mTabButtons[tabContent];
            tb.LiliaIconEnabled = enabled;
        }
        //
        // Protected and private methods
        //
        protected override void Layout()
        {
            base.Layout();

            LayoutUtils.FitToStageWidth(mAsset_mc);

            // The width is forced to the screen width and scaleY is copied from scaleX to keep
            // scaling uniform. The bar then sits 179 scaled units above STAGE_H, so a scale of 0.5
            // places it 89.5 above the bottom.
            float assetWidth = Screen.width;
            mAsset_mc.width = assetWidth;
            float scaleX = mAsset_mc.scaleX;
            mAsset_mc.scaleY = scaleX;
            
            this.y = LayoutUtils.STAGE_H - (179f * scaleX);

            // The back button is parked just left of the asset's origin, which is the non-backable
            // position.
            mBack_btn.x = -mBack_btn.width;
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TAB_BAR, "TabBar"));
            AddBackButton();
            AddTabButtons();
        }

        private void AddBackButton()
        {
            mBack_btn = LinkageSWF.CreateMovieClip(LinkageSWF.TAB_BAR, "TabBarBackButton");
            mAsset_mc.addChild(mBack_btn);
            mBackButton = new UIShiftDownButton(mBack_btn, (sender) => {
                mSelectCallback(TabContent.UNKNOWN);
            });
        }

        private void AddTabButtons()
        {
            mTabBarContainer_mc = new AppDisplayObjectContainer();
            mAsset_mc.addChild(mTabBarContainer_mc);

            float rightX = 0f;
            float leftX = 0f;
            mTabButtons = new Dictionary<TabContent, TabButton>();

            foreach (var tabContent in mTabContents) {
                if (tabContent == TabContent.UNKNOWN)
                    continue;
                
                // For example, PVP_BATTLE loads the linkage "TAB_PVP_BATTLE".
                string linkage = "TAB_" + tabContent.ToString().ToUpperInvariant();
                var tab_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TAB_BAR, linkage);
                var tb = new TabButton(tabContent, tab_mc, (sender) => {
                    var newContent = sender.TabContent;
                    Select(newContent);
                });

                tb.x = rightX;
                // rightX adds full widths for the large layout, and leftX adds 0.89411765 of each
                // width for the small layout. With 170-wide tabs, the second tab sits at 170 large
                // and 152 small.
                tb.SetX(rightX, leftX);
                rightX += tb.width;
                leftX  += tb.width * 0.89411765f;


                mTabBarContainer_mc.addChild(tb);
                // Dictionary.Add throws if two enum names share an underlying value.
                mTabButtons.Add(tabContent, tb);
            }
        }

        // ハイライトイベントのコールバック
        private void OnMenuHighlightEvent(object sender, MenuHighlightEventArgs args)
        {
            CheckHighlights();
        }

        // 現在のハイライト状態を取得する
        private void CheckHighlights()
        {
            // Only these five tabs get highlight updates, and each must have a button or the
            // lookup throws.
            var tb = mTabButtons[TabContent.CARD_BOX];
            tb.UpdateHighlight(MenuHighlightScheduler.TabCardBoxEnabled);
            tb = mTabButtons[TabContent.SHOP];
            tb.UpdateHighlight(MenuHighlightScheduler.TabShopEnabled);
            tb = mTabButtons[TabContent.PVP_BATTLE];
            tb.UpdateHighlight(MenuHighlightScheduler.TabBattleEnabled);
            tb = mTabButtons[TabContent.GACHA];
            tb.UpdateHighlight(MenuHighlightScheduler.TabGachaEnabled);
            tb = mTabButtons[TabContent.MENU];
            tb.UpdateHighlight(MenuHighlightScheduler.TabMenuEnabled);
        }
    }
}

/*
 * Manages the top-right badge of a card thumbnail, where up to four icons (checked, evolution
 * type, new, notification) can be enabled but only one is shown at a time. Each property setter
 * goes through UpdateEnabledAt, which adds or removes that icon's display object in mIconCacheList
 * and then reruns ChangeIconDisplay. The dictionary is the only record of what is enabled: the
 * getters just test whether a key is present. The visible icon is the enabled one with the lowest
 * IconType value. Reset and Destroy detach every cached icon and clear the dictionary.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.events;

    // ==========================================================================
    // Icons of right top
    // ==========================================================================

    public class CardThumbnailRightTopIcon : AppDisplayObjectContainer {

        /// <summary>
        /// Kept apart from the dictionary because the evolution icon is built from this value; the
        /// getter reports it only while that icon is attached.
        /// </summary>
        private EvolutionType mCanEvolutionType;
        private Dictionary<IconType, DisplayObject> mIconCacheList = new Dictionary<IconType, DisplayObject>();

        /// <summary>
        /// Declaration order is the display priority used by ChangeIconDisplay; MAX is only the
        /// count used for the loop bound.
        /// </summary>
        private enum IconType {

            CHECKED,
            CAN_EVOLUTION_TYPE,
            NEW,
            NOTIFICATION,

            MAX
        }

        public CardThumbnailRightTopIcon() {
            AddChildren();
        }

        public bool IsNew {
            get { return mIconCacheList.ContainsKey(IconType.NEW); }
            set { UpdateEnabledAt(IconType.NEW, value); }
        }

        public EvolutionType CanEvolutionType {
            get {
                if (mIconCacheList.ContainsKey(IconType.CAN_EVOLUTION_TYPE)) {
                    return mCanEvolutionType;
                } else {
                    return EvolutionType.UNKNOWN;
                }
            }

            set {
                mCanEvolutionType = value;
                // UNKNOWN removes the evolution icon; any other value rebuilds it for the new
                // type.
                var enabled = mCanEvolutionType != EvolutionType.UNKNOWN;
                UpdateEnabledAt(IconType.CAN_EVOLUTION_TYPE, enabled);
            }
        }

        public bool Checked {
            get { return mIconCacheList.ContainsKey(IconType.CHECKED); }
            set { UpdateEnabledAt(IconType.CHECKED, value); }
        }

        public bool IsNotification {
            get { return mIconCacheList.ContainsKey(IconType.NOTIFICATION); }
            set { UpdateEnabledAt(IconType.NOTIFICATION, value); }
        }

        public override void Destroy() {
            ResetAllIcons();
            base.Destroy();
        }

        public void Reset() {
            ResetAllIcons();
        }

        private void AddChildren() {
            // No clip is passed, and mouse input is turned off on the resulting container, which
            // is the parent of every icon.
            AddAsset(null);
            AssetAsMovieClip.mouseEnabled = false;
        }

        private void ChangeIconDisplay() {
            var iconTypeLength = (int)IconType.MAX;

            var hasFound = false;

            // Walks the types in priority order, showing the first enabled one and hiding every
            // later one. For example, with NEW (2) and NOTIFICATION (3) enabled, NEW shows;
            // enabling CHECKED (0) then hides NEW.
            for (int i = 0; i < iconTypeLength; i++) {
                var iconType = (IconType)i;
                if (mIconCacheList.Keys.Contains(iconType)) {
                    if (!hasFound) {
                        mIconCacheList[iconType].visible = true;
                    } else {
                        mIconCacheList[iconType].visible = false;
                    }
                    hasFound = true;
                }
            }
        }

        private void ResetAllIcons() {
            // ToList copies the keys so the loop does not enumerate the dictionary it belongs to;
            // the dictionary is cleared only after all icons are detached.
            mIconCacheList.Keys.ToList().ForEach(icon => {
                var icon_mc = mIconCacheList[icon];
                if (icon_mc != null) {
                    mAsset_mc.removeChild(icon_mc);
                }
            });

            mIconCacheList.Clear();
        }

        private void UpdateEnabledAt(IconType iconType, bool enabled) {
            if (enabled) {
                AddIconAt(iconType);
            } else {
                RemoveIconAt(iconType);
            }

            ChangeIconDisplay();
        }

        private void AddIconAt(IconType iconType) {
            if (iconType == IconType.CAN_EVOLUTION_TYPE) {
                // The evolution icon is drawn from mCanEvolutionType, so it is always rebuilt to
                // show the current type; other icons are left alone if already present.
                RemoveIconAt(iconType);
            }

            // add only the case of not attaching.
            if (!mIconCacheList.ContainsKey(iconType)) {
                DisplayObject icon_mc = null;

                switch (iconType) {
                case IconType.NEW:
                    var t = NewIconType.CARD; // 決めうち
                    icon_mc = new NewIcon(t, true);
                    icon_mc.x = 115f;
                    icon_mc.y = 4f;
                    break;
                case IconType.CHECKED:
                    icon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceChecked");
                    icon_mc.x = 156f;
                    icon_mc.y = 15f;
                    break;
                case IconType.CAN_EVOLUTION_TYPE:
                    icon_mc = IconFactory.CreateEvolutionTypeIcon(mCanEvolutionType, 66f);
                    icon_mc.x = 156f;
                    icon_mc.y = 15f;
                    break;
                case IconType.NOTIFICATION:
                    icon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Notification");
                    icon_mc.x = 125f;
                    icon_mc.y = -10f;
                    break;
                }

                // A null clip is neither attached nor cached, so that icon keeps reporting as
                // disabled.
                if (icon_mc != null) {
                    mAsset_mc.addChild(icon_mc);
                    mIconCacheList[iconType] = icon_mc;
                }
            }
        }

        /// <summary>Remove Icon</summary>
        private void RemoveIconAt(IconType iconType) {
            // Removing a type that is not attached does nothing.
            if (mIconCacheList.ContainsKey(iconType)) {
                var icon_mc = mIconCacheList[iconType];
                mAsset_mc.removeChild(icon_mc);
                mIconCacheList.Remove(iconType);
            }
        }
    }
}

/*
 * Shows one of up to three marker icons (leader, helper, favorite) on a card tile and cycles
 * through them when more than one applies. Active types are kept in a sorted list. On each frame,
 * OnUpdate picks an index from the shared CardThumbnailAnimationSync counter modulo the list size,
 * so all tiles step together. The icon fades with the shared alpha only while cycling. Icon clips
 * are created when first shown, cached per type and hidden rather than removed, until Reset or
 * Destroy drops them. The frame listener runs only after Update is called.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CardThumbnailBlinkIcon : AppDisplayObjectContainer
    {
        /// <summary>
        /// List.Sort orders by these values, so icons cycle in the order leader, helper, favorite.
        /// </summary>
        enum BlinkIconType
        {
            UNKNOWN = 0,
            LEADER_CARD,
            HELPER_CARD,
            FAVORITE_CARD,
        }

        /// <summary>
        /// Index into mTypeList of the shown icon. After a removal it can exceed the list, which
        /// ChangeIconDisplay checks.
        /// </summary>
        private int mCurrentTypeIndex;
        private List<BlinkIconType> mTypeList = new List<BlinkIconType>();
        private Dictionary<BlinkIconType, MovieClip> mIconCacheList = new Dictionary<BlinkIconType, MovieClip>();

        public CardThumbnailBlinkIcon()
        {
            AddChildren();
        }

        public bool IsLeaderCard
        {
            get { return mTypeList.Contains(BlinkIconType.LEADER_CARD); }
            set { UpdateAt(BlinkIconType.LEADER_CARD, value); }
        }

        public bool IsHelperCard
        {
            get { return mTypeList.Contains(BlinkIconType.HELPER_CARD); }
            set { UpdateAt(BlinkIconType.HELPER_CARD, value); }
        }

        public bool IsFavoriteCard
        {
            get { return mTypeList.Contains(BlinkIconType.FAVORITE_CARD); }
            set { UpdateAt(BlinkIconType.FAVORITE_CARD, value); }
        }

        public override void Destroy()
        {
            removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
            ResetAllIcons();
            base.Destroy();
        }

        public void Reset()
        {
            removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
            ResetAllIcons();
        }

        public void Update()
        {
            ChangeIconDisplay();
            // Removing the listener before adding it keeps repeated Update calls from registering
            // it twice.
            removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
            addEventListener(CEvent.ENTER_FRAME, OnUpdate);
        }

        void AddChildren()
        {
            AddAsset(null);
            AssetAsMovieClip.mouseEnabled = false;
        }

        void OnUpdate(CEvent e)
        {
            int count = mTypeList.Count;
            if (count == 0) {
                return;
            }
            // Example: with two active types and a shared count of 5, 5 % 2 = 1, so the second
            // type is shown.
            int nextIndex = CardThumbnailAnimationSync.Count % count;
            if (mCurrentTypeIndex != nextIndex) {
                mCurrentTypeIndex = nextIndex;
                ChangeIconDisplay();
            } else {
                UpdateIconAlpha();
            }
        }

        private void UpdateIconAlpha()
        {
            float alpha = 1;
            // A single icon stays fully opaque. Only cycling icons take the shared alpha.
            if (mTypeList.Count > 1) {
                alpha = CardThumbnailAnimationSync.CurrentAlpha;
            }
            mAsset_mc.alpha = alpha;
        }

        void ChangeIconDisplay()
        {
            UpdateIconAlpha();
            HideAllIcons();
            // The index can be out of range after types are removed or reset, in which case no
            // icon is shown.
            if (mTypeList.Count <= mCurrentTypeIndex) {
                return;
            }
            ShowIconAt(mTypeList[mCurrentTypeIndex]);
        }

        void UpdateAt(BlinkIconType iconType, bool enable)
        {
            if (enable) {
                AddAt(iconType);
            } else {
                RemoveAt(iconType);
            }
        }

        void AddAt(BlinkIconType icon)
        {
            // Re-sorting after each add keeps the cycle order independent of the order the flags
            // were set.
            if (!mTypeList.Contains(icon)) {
                mTypeList.Add(icon);
                mTypeList.Sort();
            }
            ChangeIconDisplay();
        }

        void RemoveAt(BlinkIconType icon)
        {
            if (mTypeList.Contains(icon)) {
                mTypeList.Remove(icon);
                mTypeList.Sort();
            }
            // The removed icon is hidden explicitly in case the list no longer holds it and
            // ChangeIconDisplay skips it.
            HideIconAt(icon);
            ChangeIconDisplay();
        }

        MovieClip GetIconAt(BlinkIconType icon)
        {
            if (mIconCacheList.ContainsKey(icon)) {
                return mIconCacheList[icon];
            }
            return null;
        }

        void ShowIconAt(BlinkIconType type)
        {
            switch (type)
            {
                case BlinkIconType.HELPER_CARD:
                    ShowHelperIcon();
                    break;
                case BlinkIconType.LEADER_CARD:
                    ShowLeaderIcon();
                    break;
                case BlinkIconType.FAVORITE_CARD:
                    ShowFavoriteIcon();
                    break;
            }
        }

        void ShowLeaderIcon()
        {
            MovieClip leader = GetIconAt(BlinkIconType.LEADER_CARD);
            if (leader != null) {
                leader.visible = true;
                return;
            }
            // キャッシュにない場合は、生成してキャッシュ
            leader = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceLeaderCard");
            mAsset_mc.addChild(leader);
            leader.x = 9;
            leader.y = 8;
            mIconCacheList[BlinkIconType.LEADER_CARD] = leader;
        }

        void ShowHelperIcon()
        {
            MovieClip leader = GetIconAt(BlinkIconType.HELPER_CARD);
            if (leader != null) {
                leader.visible = true;
                return;
            }
            leader = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceHelperCard");
            mAsset_mc.addChild(leader);
            leader.x = 9;
            leader.y = 8;
            mIconCacheList[BlinkIconType.HELPER_CARD] = leader;
        }
        
        void ShowFavoriteIcon()
        {
            MovieClip leader = GetIconAt(BlinkIconType.FAVORITE_CARD);
            if (leader != null) {
                leader.visible = true;
                return;
            }
            leader = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceFavoriteCard");
            mAsset_mc.addChild(leader);
            leader.x = 9;
            leader.y = 8;
            mIconCacheList[BlinkIconType.FAVORITE_CARD] = leader;
        }

        void HideIconAt(BlinkIconType icon)
        {
            MovieClip targetIcon = GetIconAt(icon);
            if (targetIcon != null) {
                targetIcon.visible = false;
            }
        }

        void HideAllIcons()
        {
            mIconCacheList.Keys.ToList().ForEach((BlinkIconType icon)=>{
                HideIconAt(icon);
            });
        }

        void ResetAllIcons()
        {
            // Removes the cached clips and clears the type list, so every marker flag reads false
            // after Reset. mCurrentTypeIndex is not reset, which the bounds check in
            // ChangeIconDisplay handles.
            mIconCacheList.Keys.ToList().ForEach((BlinkIconType icon)=> {
                var targetIcon = GetIconAt(icon);
                if (targetIcon != null)
                {
                    mAsset_mc.removeChild(targetIcon);
                }
            });
            mIconCacheList.Clear();
            mTypeList.Clear();
        }

    }
}

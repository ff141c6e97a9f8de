/*
 * Holds one EvolutionAnimationViewItem per required item and spreads them evenly on a circle
 * around a point at the horizontal stage center, 55% of the way down. StartAnimation gives each
 * item its index, angle, radius and scale. It reports completion when the item with the last index
 * finishes; that item's staggered timing is the longest, so it ends last.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace EvdeMex.App.ReversiD.Main.Views {
    public class EvolutionAnimationViewItems : AppDisplayObjectContainer {

        private List<EvolutionAnimationViewItem> mAnimationItems;

        public EvolutionAnimationViewItems(List<ImmutableEvolutionNeedItemModel> needItems) : base() {
            AddChildren(needItems);
        }

        public override void Destroy() {
            mAnimationItems.ForEach(delegate (EvolutionAnimationViewItem item_mc) {
                item_mc.Destroy();
            });

            base.Destroy();
        }

        public void StartAnimation(Action<EvolutionAnimationViewItems> completeCallback) {

            Vector2 center = new Vector2(LayoutUtils.STAGE_W * 0.5f, LayoutUtils.STAGE_H * 0.55f);


            // Angles start at -135 and step evenly: 4 items give -135, -45, 45, 135 and 3 items
            // give -135, -15, 105.
            float anglePerThumbnail = 360f / mAnimationItems.Count;
            int index = 0;
            float radius = center.y * 0.53f;
            // Exactly three items get a tighter radius, 0.46 of center.y instead of 0.53.
            if (mAnimationItems.Count == 3) {
                radius = center.y * 0.46f;
            }

            float scale = 1.8f;

            mAnimationItems.ForEach(delegate (EvolutionAnimationViewItem item_mc) {

                float startAngle = anglePerThumbnail * index - 135;



                item_mc.StartAnimation(index++, startAngle, radius, center, scale, delegate (int itemIndex) {
                    // With an empty list no item runs, so completeCallback is never called.
                    if (itemIndex == mAnimationItems.Count - 1) {
                        completeCallback(this);
                    }
                });

            });
        }

        #region private Method

        private void AddChildren(List<ImmutableEvolutionNeedItemModel> needItems) {

            mAsset_mc = new AppDisplayObjectContainer();
            addChild(mAsset_mc);

            mAnimationItems = new List<EvolutionAnimationViewItem>();
            foreach (ImmutableEvolutionNeedItemModel item in needItems) {

                EvolutionAnimationViewItem anim = new EvolutionAnimationViewItem(item);
                mAsset_mc.addChild(anim);

                mAnimationItems.Add(anim);
            }
        }


        #endregion
    }
}

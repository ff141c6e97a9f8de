/*
 * Cycles a card thumbnail through its special-info labels one at a time, in step with the shared
 * CardThumbnailAnimationSync clock. Update stores the info and, when it has specials, picks the
 * current type from the shared Count and starts an ENTER_FRAME handler. Otherwise it stops the
 * handler and removes the label. Each frame the label's alpha and vertical slide follow the shared
 * fade, and when Count moves on, the label for the next type replaces the old one.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.events;
    using UnityEngine;

    public class CardThumbnailSpecialInfo : AppDisplayObjectContainer {

        /// <summary>
        /// Vertical offset in pixels of a label at zero alpha.
        /// </summary>
        private const int FADE_MOVE_POINT = 25;

        private int mCurrentTypeIndex;
        /// <summary>
        /// +1 for positive types and -1 for others, flipping the direction the label slides.
        /// </summary>
        private int mDirection = 1;
        private CardSpecialInfo mInfo;
        private MovieClip mInfo_mc;

        public CardThumbnailSpecialInfo() {
        }

        public override void Destroy() {
            removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
            RemoveInfo();
            base.Destroy();
        }

        public void Update(CardSpecialInfo info) {
            if (mInfo == info) { return; }
            mInfo = info;

            if (mInfo != null && mInfo.HasSpecial) {
                // Deriving the index from the shared counter keeps thumbnails in step; for
                // example, Count 7 with 3 types gives index 1.
                mCurrentTypeIndex = CardThumbnailAnimationSync.Count % mInfo.TypeCount;
                addEventListener(CEvent.ENTER_FRAME, OnUpdate);
                AddInfo();
            } else {
                removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
                RemoveInfo();
            }
        }

        private void AddInfo() {
            RemoveInfo();

            var type = mInfo.Types[mCurrentTypeIndex];
            // HomeField types get no label; the previous label has already been removed above.
            if (type == CardSpecialInfo.CardSpecialInfoType.HomeField) { return; }

            var infoAssetName = type.ToString();

            if (mInfo.IsPositiveType(type)) {
                mDirection = 1;
            } else {
                mDirection = -1;
            }

            mInfo_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, infoAssetName);
            mInfo_mc.mouseEnabled = false;
            // Starts transparent; OnUpdate sets the real alpha on the next frame.
            mInfo_mc.alpha = 0f;
            addChild(mInfo_mc);
        }

        private void OnUpdate(CEvent e) {
            if (mInfo_mc != null) {
                mInfo_mc.alpha = CardThumbnailAnimationSync.CurrentAlpha;
                // At alpha 1 the label sits at y 0, and at alpha 0 it is 25 px off. For example,
                // direction -1 with fade direction 1 puts it at -25.
                mInfo_mc.y = Mathf.Lerp(
                    FADE_MOVE_POINT * mDirection * CardThumbnailAnimationSync.CurrentFadeDirection,
                    0f,
                    mInfo_mc.alpha
                );
            }

            // mInfo is set here because the handler is registered only after HasSpecial was true.
            var newTypeIndex = CardThumbnailAnimationSync.Count % mInfo.TypeCount;
            if (mCurrentTypeIndex != newTypeIndex) {
                mCurrentTypeIndex = newTypeIndex;
                AddInfo();
            }
        }

        private void RemoveInfo() {
            if (mInfo_mc != null) {
                removeChild(mInfo_mc);
                mInfo_mc = null;
            }
        }
    }
}

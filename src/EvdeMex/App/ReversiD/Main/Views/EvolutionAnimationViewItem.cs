/*
 * One required item in the evolution animation: a card or evolution-item thumbnail that starts
 * invisible, flies in from twice its orbit radius at a fixed angle around a center, then shrinks
 * into that center. Two serial tweens write only mCurrentRadius, mCurrentScale and alpha. An
 * ENTER_FRAME handler turns those values into position and scale on every frame, adds a small
 * wobble and moves a particle object along with the item.
 */
using System;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views {

	public class EvolutionAnimationViewItem : AppDisplayObjectContainer {

        /// <summary>
        /// Orbit angle in degrees, set once in StartAnimation, so the item moves only along its
        /// radius.
        /// </summary>
        private float mAngle;
        private float mWaveAngle;
        /// <summary>
        /// Degrees added to mWaveAngle per frame; drawn at random between -5 and 5, so each item
        /// wobbles at its own speed and direction.
        /// </summary>
        private float mWaveSpeed;
        private float mRadius;
        private float mCurrentRadius;
        private float mCurrentScale;
        private Vector2 mCenter;
        private float mScale;
        private int mIndex;

        private Routine mRoutine;

        private GameObject mParticle_go;

        private Thumbnail mThumb_mc;

        public EvolutionAnimationViewItem(ImmutableEvolutionNeedItemModel needItem) : base() {

            alpha = 0;

            NeedItem = needItem;

            AddChildren();
            Layout();
        }

        public override void Destroy() {

            mThumb_mc.Destroy();

            mRoutine.Stop();
            UnityEngine.Object.Destroy(mParticle_go);

            base.Destroy();
        }

        public ImmutableEvolutionNeedItemModel NeedItem { get; private set; }

        public void StartAnimation(int index, float startAngle, float radius, Vector2 center, float scale, Action<int> completeCallback) {
            
            mIndex = index;
            mAngle = startAngle;
            mRadius = radius;
            mCenter = center;
            mScale = scale;
            mWaveSpeed = UnityEngine.Random.Range(-5f, 5f);
            // Starts at double radius and scale while alpha is still 0, so the item stays hidden
            // until the first tween fades it in.
            mCurrentRadius = mRadius * 2;
            mCurrentScale = mScale * 2;

            addEventListener(CEvent.ENTER_FRAME, OnFrameChanged);

            // v runs from 1 to 0, so radius and scale shrink from 2x to 1x while alpha rises from
            // 0 to 1; the 0.4 + 0.1·index timing value (0.4, 0.5, 0.6…) staggers the items by
            // index.
            TweenRoutine tw1 = Routine.Tween(Tween.Create(1, 0, 0.5f, (mIndex * 0.1f) + 0.4f, Easing.easeOutExpo).OnUpdate(delegate (float v) {
                mCurrentRadius = mRadius + v * mRadius;
                mCurrentScale = mScale + v * mScale;
                alpha = 1 - v;
            }));

            // Radius and scale fall from 1x to 0, pulling the item into the center, and the item's
            // index is reported at the end.
            TweenRoutine tw2 = Routine.Tween(Tween.Create(1, 0, 0.65f, 0.5f, Easing.easeInExpo).OnUpdate(delegate(float v) {
                mCurrentRadius = mRadius * v;
                mCurrentScale = mScale * v;
            }).OnComplete(delegate () {
                completeCallback(index);
            }));

            mRoutine = Routine.Serial(tw1, tw2);

            UnityUtils.StartCoroutine(mRoutine);
        }
		
        #region private Method



        private void AddChildren() {
            
            // 初期化
            AddAsset();

            // アイテムを作成
            if(NeedItem.Card != null) {
                CardThumbnail thumb_mc = CardThumbnail.Create(null, false, false);
                thumb_mc.StatusHidden = true;
                thumb_mc.Update(NeedItem.Card);
                mThumb_mc = thumb_mc;
            } else {
                EvolutionItemThumbnail thumb_mc = new EvolutionItemThumbnail(false);
                thumb_mc.Update(NeedItem.EvoItem);
                mThumb_mc = thumb_mc;
            }

            // Offset so the thumbnail is drawn up and to the left of the container origin, which
            // is the point that orbits.
            mThumb_mc.x = -85;
            mThumb_mc.y = -85;
            mAsset_mc.addChild(mThumb_mc);

            // 縮小
            Scale(mAsset_mc, LayoutUtils.MIN_SCALE * 0.7f);
        }

        private void OnFrameChanged(CEvent e) {

            float rad;

            // Degrees are converted to radians; at -135°, for example, cos and sin are both about
            // -0.707, so both offsets from the center are negative.
            rad = mAngle / 360f * Mathf.PI * 2;
            x = Mathf.Cos(rad) * mCurrentRadius + mCenter.x;
            y = Mathf.Sin(rad) * mCurrentRadius + mCenter.y;

            Scale(this, mCurrentScale);

            // Wobble: the inner asset circles on a 10-unit radius at mWaveSpeed degrees per frame,
            // separate from the orbit.
            mWaveAngle += mWaveSpeed;
            rad = mWaveAngle / 360f * Mathf.PI * 2;
            mAsset_mc.x = Mathf.Cos(rad) * 10;
            mAsset_mc.y = Mathf.Sin(rad) * 10;

            UpdateParticle();
        }

        /// <summary>
        /// 粒子を更新
        /// </summary>
        private void UpdateParticle() {

            // World position of the wobbling asset, converted with the back 3D camera so the
            // particle follows it.
            Vector3 pos = CameraHelper.ToWorld(mAsset_mc.x + x, mAsset_mc.y + y, CameraHelper.Back3D.GetComponent<Camera>());

            // The particle is created on the first frame; card items have no EvoItem and use the
            // OTHER type.
            if (mParticle_go == null) {

                EvolutionItemType type = EvolutionItemType.OTHER;
                if(NeedItem.EvoItem != null) {
                    type = NeedItem.EvoItem.Type;
                }

                mParticle_go = ParticleFactory.CreateEvolutionItem(type, pos, CameraHelper.Back3DLayer);
            }

            mParticle_go.transform.localPosition = pos;
        }

        #endregion
    }
}

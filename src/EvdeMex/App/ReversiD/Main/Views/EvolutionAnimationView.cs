/*
 * Plays a card evolution sequence. On construction it turns on the 3D and back 2D cameras, hides
 * the main scene background and starts one serial coroutine. The coroutine zooms out the
 * pre-evolution character and runs ShowItems, where the required items orbit and converge and then
 * a light flashes. It then runs ShowAfterCard, which shows result particles, the evolved
 * character, rarity and title, and finally adds a skip button and closes itself four seconds
 * later. A skip during ShowItems is passed through a shared isDone flag that the pending timers
 * check before they act. Close tears down timers and child views, and Destroy also stops the
 * coroutine and restores the cameras and background.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;


namespace EvdeMex.App.ReversiD.Main.Views {
	public class EvolutionAnimationView : AbstractCharacterDisplay {

        /// <summary>
        /// Handle of the light-step timer; both nested timeouts are stored here in turn, so
        /// ClearTimingTimer cancels whichever of them is pending.
        /// </summary>
        private int mItemsTimingId = 0;
        /// <summary>
        /// Handle of the 2200 ms timeout that spawns mBeforeEffect_go.
        /// </summary>
        private int mBeforeEffectTimingId = 0;

        private ImmutableEvolutionResultModel mResult;
        private ImmutableEvolutionCardModel mEvolutionCard;

        private Routine mAnimationRoutine;
        private EvolutionAnimationViewTitle mTitle_mc;
        private EvolutionAnimationViewItems mItems_mc;
        private BackgroundView mSkipButtonArea_mc;

        /// <summary>
        /// Particle object spawned by that timeout; destroyed when the after-card phase starts and
        /// again in Destroy.
        /// </summary>
        private GameObject mBeforeEffect_go;

        public EvolutionAnimationView(ImmutableEvolutionResultModel result, ImmutableEvolutionCardModel evolutionCard, Action completeCallback) : base(completeCallback) {
            mResult = result;
            mEvolutionCard = evolutionCard;

            AddChildren();

            // These are switched on here and switched off only in Destroy, so each construction
            // must be paired with a Destroy call.
            CameraHelper.Activate3Ds(true);
            CameraHelper.ActivateBack2D(true);
            MainScene.Instance.HiddenBackground = true;

            StartAnimation();
        }

        public override void Destroy() {
            CameraHelper.Activate3Ds(false);
            CameraHelper.ActivateBack2D(false);
            MainScene.Instance.HiddenBackground = false;

            UnityUtils.StopCoroutine(mAnimationRoutine);
            mAnimationRoutine = null;

            ClearTimingTimer();
            RemoveAllViews();

            UnityEngine.Object.Destroy(mBeforeEffect_go);

            base.Destroy();
        }

        /// <summary>
        /// Reached from both skip buttons and from the four-second Skip coroutine, so it can run
        /// more than once; RemoveItems and RemoveSkipButtonArea null-check their fields, so a
        /// second call does nothing for them.
        /// </summary>
        public override void Close() {
            ClearTimingTimer();

            RemoveAllViews();

            base.Close();
        }

        protected override void AddChildren() {
            AddAsset();
            AddSkipButtonArea();
        }

        #region private Method

        private void ClearTimingTimer() {
            Timer.ClearTimeout(mItemsTimingId);
            Timer.ClearTimeout(mBeforeEffectTimingId);
        }

        private void StartAnimation() {
            ShowFloor(CameraHelper.Back2DStage, 0.2f);

            mAnimationRoutine = Routine.Serial(
                Routine.Wait(0.13f),

                Routine.Func(delegate() {
                    ZoomOutCharacter(CameraHelper.Back2DStage, mResult.BeforeCard.AssetId, 0.3f, 0.0f);
                }),

                Routine.Wait(0.10f),
                ShowItems(),
                ShowAfterCard(),

                // スキップボタンは必ず最後に作成する
                Routine.Func(delegate() {
                    // btn is declared before it is assigned so the click handler can destroy the
                    // very button that invoked it.
                    UIButton btn = null;
                    btn = CreateSkipButton(delegate () {
                        Close();
                        btn.Destroy();
                    });
                }),
                Skip()
            );
            UnityUtils.StartCoroutine(mAnimationRoutine);
        }

        private void StartTitleAnimation() {
            mTitle_mc = new EvolutionAnimationViewTitle(mResult.EvolutionCard, mEvolutionCard.EvoType);
            mAsset_mc.addChild(mTitle_mc);
            mTitle_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mTitle_mc.y = LayoutUtils.STAGE_H * 0.18f;
            LayoutUtils.ScaleToStageScale(mTitle_mc);

            mTitle_mc.StartAnimation();
        }

        private void AddSkipButtonArea() {
            mSkipButtonArea_mc = new BackgroundView(0, true);
            addChild(mSkipButtonArea_mc);
        }

        /// <summary>
        /// Also un-hides the main scene background, so Close already shows it again before Destroy
        /// runs.
        /// </summary>
        private void RemoveSkipButtonArea() {
            if (mSkipButtonArea_mc != null) {
                mSkipButtonArea_mc.Destroy();
                removeChild(mSkipButtonArea_mc);
                mSkipButtonArea_mc = null;
            }

            MainScene.Instance.HiddenBackground = false;
        }

        /// <summary>
        /// Builds one animated item per required item of the evolution card and forwards the items
        /// view's completion to completeCallback.
        /// </summary>
        private void AddItems(Action completeCallback) {
            AudioManager.PlayAudioEvent("sfx_sys033");

            mItems_mc = new EvolutionAnimationViewItems(mEvolutionCard.NeedItems);
            mItems_mc.StartAnimation(delegate (EvolutionAnimationViewItems sender) {
                completeCallback();
            });
            mAsset_mc.addChild(mItems_mc);
        }

        private void RemoveItems() {
            if (mItems_mc != null) {
                mItems_mc.Destroy();
                mAsset_mc.removeChild(mItems_mc);
                mItems_mc = null;
            }
        }

        private void RemoveAllViews() {
            RemoveItems();
            RemoveSkipButtonArea();
            RemoveCharacter();
        }

        /// <summary>
        /// The loop below ends only when isDone is true: either the skip button was pressed, or the
        /// items finished, then 300 ms passed, the light was shown and another 1750 ms elapsed.
        /// </summary>
        private IEnumerator ShowItems() {

            bool isDone = false;

            // スキップ
            UIButton btn = CreateSkipButton(delegate () {
                isDone = true;
            });

            // エフェクト表示
            mBeforeEffectTimingId = Timer.SetTimeout(2200, delegate () {

                // The sound plays even after a skip; isDone suppresses only the particle creation.
                AudioManager.PlayAudioEvent("sfx_sys034");

                if (!isDone) {
                    mBeforeEffect_go = ParticleFactory.CreateEvolutionBefore(CameraHelper.Front3DLayer);
                    // The effect is placed at the floor's screen position, converted to world
                    // space with the front 3D camera.
                    mBeforeEffect_go.transform.position = CameraHelper.ToWorld(mFloor_mc.x, mFloor_mc.y, CameraHelper.Front3D.GetComponent<Camera>());
                }
            });
           
            // アイテム表示
            AddItems(delegate () {

                // After a skip the light chain is never started.
                if (isDone) {
                    return;
                }
               

                // 光を発生
                mItemsTimingId = Timer.SetTimeout(300.0f, delegate () {

                    if (isDone) {
                        return;
                    }

                    ShowBrightnessLight(1200.0f, 0.75f, 0.65f);

                    // Overwrites the outer handle with this inner timer, so clearing still targets
                    // the step that is pending.
                    mItemsTimingId = Timer.SetTimeout(1750, delegate () {
                        isDone = true;
                        AudioManager.PlayAudioEvent("jingle006");
                    });

                });
            });

            while (!isDone) {
                yield return null;
            }

            // スキップボタン破棄
            btn.Destroy();

            yield return null;
        }

        /// <summary>
        /// Switches to the evolved state; the before-effect and the items are removed first so they
        /// do not overlap the result particles and the evolved character.
        /// </summary>
        private IEnumerator ShowAfterCard() {

            UnityEngine.Object.Destroy(mBeforeEffect_go);

            RemoveItems();

            mEffect_go = ParticleFactory.CreateEvolutionResult(CameraHelper.Front3DLayer, CameraHelper.Back3DLayer);

            RemoveCharacter();

            ZoomInCharacter(mAsset_mc, mResult.EvolutionCard.AssetId, 0.55f, 0.0f);

            ShowRarity(mResult.EvolutionCard.RarityType, 0.2f, 0.6f);
            StartTitleAnimation();

            yield return null;
           
        }

        /// <summary>
        /// The skip area itself becomes the button, so a press on it runs callback; ShowItems
        /// destroys its button before the final one is created on the same area.
        /// </summary>
        private UIButton CreateSkipButton(Action callback) {

            UIButton btn = new UIButton(mSkipButtonArea_mc, delegate(UIButton sender) {
                callback();
            });

            return btn;
        }

        /// <summary>
        /// Closes the view automatically four seconds after the final skip button appears, unless
        /// the user pressed it first.
        /// </summary>
        private IEnumerator Skip() {
            yield return new WaitForSeconds(4);
            Close();

        }



        #endregion
    }
}

/*
 * Base for full-screen character presentations that build their layers on demand and return
 * control through one completion callback. Subclasses call ShowFloor, ZoomInCharacter or
 * ZoomOutCharacter, ShowRarity, ShowRarityTitle and ShowBrightnessLight. Most of these create
 * their element the first time it is needed and return the tween, so callers can chain timing with
 * OnComplete. A timeout id in mDisplayIntervalId is shared with subclasses, and ClearTimer cancels
 * it in both Close and Destroy. Close fires the callback at most once, while Destroy tears down
 * the character, light, effect and floor after the base teardown.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Utils;
using System;
using EvdeMex.App.ReversiD.Assets;
using UnityEngine;
using pumpkin.tweener;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public abstract class AbstractCharacterDisplay : AppDisplayObjectContainer
    {
        /// <summary>
        /// Id of a Timer timeout that subclasses schedule; ClearTimer passes it to
        /// Timer.ClearTimeout so Close and Destroy can cancel the pending step.
        /// </summary>
        protected int mDisplayIntervalId;
        /// <summary>
        /// Invoked by Close and then cleared; Destroy clears it without invoking it.
        /// </summary>
        protected Action mCompleteCallback;

        protected CharacterView mCharacter_mc;
        protected MovieClip mFloor_mc;
        /// <summary>
        /// Assigned by ShowRarity and placed under mAsset_mc; each call creates a new badge and
        /// overwrites this reference.
        /// </summary>
        protected CardRarityBadge mRarity_mc;
        /// <summary>
        /// Assigned by subclasses; RemoveEffect destroys it as a Unity GameObject.
        /// </summary>
        protected GameObject mEffect_go;
        /// <summary>
        /// White full-screen layer added directly to this container rather than to mAsset_mc, so it
        /// sits above the children that were added before it.
        /// </summary>
        protected BackgroundView mLight_mc;

        /// <summary>
        /// Black background that owns the floor clip; detaching it in RemoveFloor takes the floor
        /// clip with it.
        /// </summary>
        private BackgroundView mFloorBg_mc;

        /// <summary>
        /// 子を追加する
        /// </summary>
        protected abstract void AddChildren();

        public AbstractCharacterDisplay(Action completeCallback)
        {
            this.mCompleteCallback = completeCallback;
        }

        public override void Destroy()
        {
            base.Destroy();

            // Each Remove method checks its own field for null, so layers that were never created
            // are skipped.
            this.RemoveCharacter();
            this.RemoveBrightnessLight();
            this.RemoveEffect();
            this.RemoveFloor();
            this.ClearTimer();

            // Dropped without being called, so destroying a display never reports completion; only
            // Close does.
            this.mCompleteCallback = null;
        }

        /// <summary>
        /// カードに戻る
        /// </summary>
        public virtual void Close()
        {
            // The timer is cancelled first so a step scheduled by the subclass cannot run after
            // completion has been reported.
            this.ClearTimer();
            if(this.mCompleteCallback != null)
            {
                this.mCompleteCallback();
                // Nulling after the call turns any repeated Close into a no-op.
                this.mCompleteCallback = null;
            }
        }

        /// <summary>
        /// Floorを追加する
        /// </summary>
        /// <param name="container"></param>
        protected void AddFloor(DisplayObjectContainer container)
        {
            // The floor is parented to its own background, and that background is what goes into
            // the container.
            this.mFloorBg_mc = new BackgroundView(BackgroundStyle.BLACK, 1f, true);
            container.addChild(this.mFloorBg_mc);

            this.mFloor_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CHARACTER, "MagicSquare");
            this.mFloorBg_mc.addChild(this.mFloor_mc);

            // The clip is scaled uniformly to 1.55 times MAX_SCALE, then Y is squashed to 28% of
            // that. For example, a MAX_SCALE of 1 gives 1.55 by 0.434, so the clip looks flattened
            // onto the ground.
            var scale = LayoutUtils.MAX_SCALE * 1.55f;
            this.Scale(this.mFloor_mc, scale);
            this.mFloor_mc.scaleY = this.mFloor_mc.scaleY * 0.28f;
            // Centred horizontally and placed three quarters of the way down the stage.
            this.mFloor_mc.x = LayoutUtils.STAGE_W * 0.5f;
            this.mFloor_mc.y = LayoutUtils.STAGE_H * 0.75f;

            // Starts hidden; ShowFloor fades it in.
            this.mFloor_mc.visible = false;
        }

        private void RemoveFloor()
        {
            // Only the background is detached and destroyed; the floor clip is its child and goes
            // with it.
            if (this.mFloorBg_mc != null)
            {
                this.mFloorBg_mc.parent.removeChild(this.mFloorBg_mc);
                this.mFloorBg_mc.Destroy();
            }
        }

        /// <summary>
        /// 床の表示を行う
        /// </summary>
        /// <param name="container"></param>
        /// <param name="time"></param>
        protected TweenerObj ShowFloor(DisplayObjectContainer container, float time = 0.2f)
        {
            // The floor is built on the first call; later calls reuse the same clip and only
            // replay the linear fade.
            if (this.mFloor_mc == null)
            {
                this.AddFloor(container);
            }
            return this.FadeIn(this.mFloor_mc, time, 0, false, "linear");
        }

        /// <summary>
        /// キャラクターの縮小アニメーション
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assetId"></param>
        /// <param name="time"></param>
        /// <param name="delay"></param>
        protected TweenerObj ZoomOutCharacter(DisplayObjectContainer container, string assetId, float time = 0f, float delay = 0f)
        {
            // A missing character is created hidden. Visibility is switched on in OnStart, so the
            // character stays invisible through any delay and appears only when the tween begins.
            // With the default time of 0 the zoom is immediate.
            if (this.mCharacter_mc == null)
            {
                this.AddCharacter(container, assetId);
            }

            return this.mCharacter_mc.ZoomOut(time, delay).OnStart(() => { this.mCharacter_mc.visible = true; });
        }

        /// <summary>
        /// キャラクターの拡大アニメーション
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assetId"></param>
        /// <param name="time"></param>
        /// <param name="delay"></param>
        protected TweenerObj ZoomInCharacter(DisplayObjectContainer container, string assetId, float time = 0.4f, float delay = 0f)
        {
            // Same lazy creation and OnStart reveal as ZoomOutCharacter, with a 0.4 s default
            // duration.
            if (this.mCharacter_mc == null)
            {
                this.AddCharacter(container, assetId);
            }

            return this.mCharacter_mc.ZoomIn(time, delay).OnStart(() => { this.mCharacter_mc.visible = true; });
        }

        /// <summary>
        /// キャラクターを追加する
        /// </summary>
        /// <param name="container"></param>
        /// <param name="assetId"></param>
        protected void AddCharacter(DisplayObjectContainer container, string assetId)
        {
            // Any existing character is destroyed first, so at most one character view is held at
            // a time.
            this.RemoveCharacter();
            this.mCharacter_mc = new CharacterView();
            // The asset load runs as a coroutine that is started but not awaited, so the view is
            // added and sized right away.
            UnityUtils.StartCoroutine(this.mCharacter_mc.Show(assetId, false));
            container.addChild(this.mCharacter_mc);
            this.mCharacter_mc.ResizeToScreenSize(1);
            // Kept hidden until a zoom tween's OnStart shows it.
            this.mCharacter_mc.visible = false;
        }

        /// <summary>
        /// Characterを削除する
        /// </summary>
        protected void RemoveCharacter()
        {
            if(this.mCharacter_mc != null)
            {
                this.mCharacter_mc.Destroy();
                this.mCharacter_mc.parent.removeChild(this.mCharacter_mc);
                // Clearing the field makes the next zoom call build a fresh character.
                this.mCharacter_mc = null;
            }
        }

        /// <summary>
        /// レアリティを表示する
        /// </summary>
        /// <param name="rarityType"></param>
        /// <param name="time"></param>
        protected void ShowRarity(RarityType rarityType, float time, float delay = 0f)
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL, "CardRarity");
            // Offsetting by half the asset's size puts the badge's origin at the asset's centre,
            // so the position and scale below act around the centre.
            asset.x = asset.width * -0.5f;
            asset.y = asset.height * -0.5f;
            this.mRarity_mc = new CardRarityBadge(asset);
            this.mRarity_mc.Update(rarityType);
            this.mAsset_mc.addChild(this.mRarity_mc);
            // Placed at 75% of stage width and 80% of stage height, starting transparent.
            this.mRarity_mc.x = LayoutUtils.STAGE_W * 0.75f;
            this.mRarity_mc.y = LayoutUtils.STAGE_H * 0.8f;
            this.mRarity_mc.alpha = 0;

            this.Scale(this.mRarity_mc, LayoutUtils.MIN_SCALE * 1.4f);

            // Unlike the other Show methods, the fade tween is not returned, so callers cannot
            // chain on it.
            this.FadeIn(this.mRarity_mc, time, delay, false, "linear");
        }

        /// <summary>
        /// レアリティタイトルを表示する
        /// </summary>
        /// <param name="rarityType"></param>
        protected TweenerObj ShowRarityTitle(RarityType rarityType)
        {
            string identifierName = null;
            // Plain and plus grades share one title clip. Any other rarity leaves identifierName
            // null, and an empty MovieClip is used, so the tweens still run and a tween is still
            // returned, but nothing is visible.
            switch (rarityType)
            {
                case RarityType.B:
                case RarityType.B_plus:
                    identifierName = "RarityTitle_B";
                    break;

                case RarityType.A:
                case RarityType.A_plus:
                    identifierName = "RarityTitle_A";
                    break;

                case RarityType.S:
                case RarityType.S_plus:
                    identifierName = "RarityTitle_S";
                    break;
            }

            var asset = identifierName != null ? LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, identifierName) : new MovieClip();

            this.mAsset_mc.addChild(asset);
            asset.alpha = 0;
            asset.x = LayoutUtils.STAGE_W * 0.5f;
            asset.y = LayoutUtils.STAGE_H * 0.175f;
            // The title starts at twice MIN_SCALE and shrinks to MIN_SCALE over 0.2 s while fading
            // in over 0.25 s. The returned tween is the scale tween, so a caller's OnComplete
            // fires at 0.2 s, before the fade ends.
            this.Scale(asset, LayoutUtils.MIN_SCALE * 2f);
            this.FadeIn(asset, 0.25f, 0f, false, "linear");
            return this.ScaleTo(asset, LayoutUtils.MIN_SCALE, 0.2f, 0f, false, "easeInOutExpo");
        }

        /// <summary>
        /// 演出に合わせて明るくするための背景を追加
        /// </summary>
        protected void AddBrightnessLight()
        {
            // Replaces any existing light layer.
            this.RemoveBrightnessLight();

            this.mLight_mc = new BackgroundView(BackgroundStyle.WHITE, 1f, false);
            this.addChild(this.mLight_mc);
            this.mLight_mc.visible = false;
        }

        /// <summary>
        /// 演出に合わせて明るくするための背景を削除
        /// </summary>
        protected void RemoveBrightnessLight()
        {
            if (this.mLight_mc != null)
            {
                this.mLight_mc.Destroy();
                this.mLight_mc = null;
            }
        }

        /// <summary>
        /// 明るくして消すことをイーズを効かせて行う
        /// また、固定時間後に自動で消えるようにする
        /// </summary>
        /// <param name="fadeInTime">フェードインする時間[ms]、指定されていなければ一瞬で明るくなって消える</param>
        /// <param name="fadeOutTime">フェードアウトする時間（秒）</param>
        /// <param name="fadeOutDelay">フェードインしてからフェードアウトの開始までのディレイ（秒）</param>
        protected void ShowBrightnessLight(float fadeInTime, float fadeOutTime = 0.75f, float fadeOutDelay = 0.15f)
        {
            if (this.mLight_mc == null)
            {
                this.AddBrightnessLight();
            }

            // fadeInTime is in milliseconds and is converted with 0.001, so 300 becomes 0.3 s,
            // while the fade-out values are already in seconds. A zero or negative fadeInTime
            // skips the fade-in and runs only the fade-out after fadeOutDelay.
            if (fadeInTime <= 0)
            {
                this.FadeOut(this.mLight_mc, fadeOutTime, fadeOutDelay, false, "linear");
            }
            else
            {
                // The fade-out is chained in OnComplete, so fadeOutDelay counts from the moment
                // the light is fully bright.
                this.FadeIn(this.mLight_mc, fadeInTime * 0.001f, 0, false, "easeInQuad").OnComplete(() => {
                    this.FadeOut(mLight_mc, fadeOutTime, fadeOutDelay, false, "linear");
                });
            }
        }

        /// <summary>
        /// インターバルをクリア
        /// </summary>
        protected void ClearTimer()
        {
            Timer.ClearTimeout(this.mDisplayIntervalId);
        }

        /// <summary>
        /// エフェクトを削除する
        /// </summary>
        protected void RemoveEffect()
        {
            if(this.mEffect_go != null)
            {
                UnityEngine.Object.Destroy(this.mEffect_go);
                this.mEffect_go = null;
            }
        }
    }
}

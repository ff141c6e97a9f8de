namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System;
    using System.Collections;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Utils;
    using UnityEngine;

    /// <summary>
    /// 時計爆弾表示
    /// The count of a clock bomb on its piece, shown like a clock, coloured by what the bomb
    /// does.
    /// </summary>
    public class ClockBombView : AbstractClockView
    {
        public ClockBombView(GameObject target) : base(target)
        {
        }

        public static IClockView Create(GameObject target, int initTime, SkillType skillType, ProtectionType protectionType, PenetrateType penetrateType)
        {
            initTime = initTime == int.MaxValue ? 0 : initTime;
            var view = new ClockBombView(target);
            view.Initialize(initTime, skillType, protectionType, penetrateType);
            AddToDisplayList(view);
            return view;
        }

        protected override string assetName => "clockBomb";

        public override IEnumerator Show()
        {
            return Utils.Routine2.Func(() =>
            {
                var loc = UnityUtils.WorldToScreen(PlaceHolder.transform.position, null);
                View.x = loc.x;
                View.y = loc.y;
                View.alpha = 1;
                View.visible = true;
            });
        }

        public override void Hide()
        {
            UniSWFUtils.RemoveFromDisplayList(View);
            View.alpha = 0;
            View.visible = false;
        }

        public override Action<int> OnCompleteRotate => targetCount =>
        {
            if (targetCount == 0)
            {
                Destroy();
            }
        };

        /// <summary>
        /// A haste brings the count down, a delay puts it up: the clock shows the new count.
        /// </summary>
        public IEnumerator HasteOrDelay(int count, Transform cell, bool isHaste)
        {
            return Utils.Routine2.Serial(
                Show(),
                Utils.Routine2.Func(() => ChangeCountClockView(count)),
                Utils.Routine2.Wait(isHaste ? 0.3f : 0.5f));
        }
    }

    /// <summary>
    /// How the dragon scale mark cycles: the frames it fades in, stays, fades out and stays
    /// away, the delay between marks, and its colour over the cycle.
    /// </summary>
    public class DragonScaleEffectParams
    {
        private static DragonScaleEffectParams _instance;

        public static DragonScaleEffectParams Instance { get { return _instance ?? (_instance = new DragonScaleEffectParams()); } }

        public float fadeInFrames = 10;
        public float visibleFrames = 30;
        public float fadeOutFrames = 10;
        public float invisibleFrames = 10;
        public float delayFrames = 5;
        public AnimationCurve color_h = new AnimationCurve(new Keyframe(0f, 30f), new Keyframe(1f, 50f));
        public AnimationCurve color_s = new AnimationCurve(new Keyframe(0f, 200f), new Keyframe(1f, 255f));
        public AnimationCurve color_v = new AnimationCurve(new Keyframe(0f, 255f), new Keyframe(1f, 255f));
    }

    /// <summary>
    /// How a piece moves: appearing when put, and turning over when flipped.
    /// </summary>
    public static class GamePieceBehaviour
    {
        public static readonly Vector3 PIECE_SCALE = new Vector3(1f, 1f, 1f);

        public static IEnumerator AppearPieceAnimationTask(GamePiece piece)
        {
            return Utils.Tween.Create(0f, 1f, 0.2f, 0f, Utils.Easing.easeOutBack)
                .OnUpdate(v => piece.transform.localScale = PIECE_SCALE * v)
                .ToRoutine();
        }

        public static IEnumerator Flip(GamePiece piece)
        {
            var start = piece.transform.localRotation;
            return Utils.Tween.Create(0f, 180f, 0.3f, 0f, Utils.Easing.easeInOutExpo)
                .OnUpdate(v => piece.transform.localRotation = start * Quaternion.Euler(v, 0f, 0f))
                .ToRoutine();
        }
    }
}

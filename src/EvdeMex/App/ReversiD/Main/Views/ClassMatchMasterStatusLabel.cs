/*
 * Label for a class-match status, built in one of two separate modes. The (current, total, color)
 * constructor builds a "current, delimiter, total" asset, which SetLabel updates and
 * StartAnimateIfRequired animates. The (style, current, x, y) constructor builds only a
 * zero-padded number display, _numDisplay, which CountUpAnimation animates. SetLabel and
 * StartAnimateIfRequired need the first constructor's text fields. CountUpAnimation needs the
 * second constructor's _numDisplay.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.tweener;
    using System.Collections;
    using Color = UnityEngine.Color;

    /// <summary>
    /// ClassMatchMasterStatusLabel
    /// </summary>
    public class ClassMatchMasterStatusLabel : AppDisplayObjectContainer
    {
        /// <summary>
        /// 現在値
        /// </summary>
        private int mCurrent;

        /// <summary>
        /// 合計値
        /// </summary>
        private int mTotal;

        /// <summary>
        /// テキストカラー
        /// </summary>
        private Color mColor;

        /// <summary>
        /// 現在値テキスト
        /// </summary>
        private ClassMatchStatusText mCurrent_txt;

        /// <summary>
        /// 合計値テキスト
        /// </summary>
        private ClassMatchStatusText mTotal_txt;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="current">現在値</param>
        /// <param name="total">合計値</param>
        /// <param name="color">テキストカラー</param>
        public ClassMatchMasterStatusLabel(int current, int total, Color color)
        {
            mCurrent = current;
            mTotal = total;
            mColor = color;

            AddChildren();
            // Layout runs after AddChildren, so the asset and texts exist when it runs.
            Layout();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="style">数字のデザイン</param>
        /// <param name="current">現在値</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public ClassMatchMasterStatusLabel(NumberStyle style, int current, float x, float y)
        {
            this._numDisplay = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.CENTER);
            this._numDisplay.Size = 100;
            // Pads to three digits: 7 shows as "007", and 1234 stays "1234".
            this._numDisplay.String = string.Format("{0:000}", current);
            this._numDisplay.x = x;
            this._numDisplay.y = y;
        }

        public BitmapFontDisplay _numDisplay { get; private set; }

        /// <summary>
        /// 削除
        /// </summary>
        public override void Destroy()
        {
            // This check matters because the first constructor never creates _numDisplay.
            if (this._numDisplay != null)
            {
                this._numDisplay.Destroy();
            }
            base.Destroy();
        }

        /// <summary>
        /// ラベルをセット
        /// </summary>
        /// <param name="newCurrent">更新後の現在値</param>
        /// <param name="newTotal">更新後の合計値</param>
        public void SetLabel(int newCurrent, int newTotal)
        {
            mCurrent = newCurrent;
            // Both stored values and their texts are replaced at once, with no animation.
            mCurrent_txt.Text = mCurrent.ToString();
            mTotal = newTotal;
            mTotal_txt.Text = mTotal.ToString();
        }

        /// <summary>
        /// アニメーションさせる
        /// クラスマッチ開催中のみ行う
        /// </summary>
        /// <param name="required">アニメーションが必要か</param>
        /// <param name="newCurrent">更新後の現在値</param>
        /// <param name="newTotal">更新後の合計値</param>
        public void StartAnimateIfRequired(bool required, int newCurrent, int newTotal)
        {
            // When not required, neither the animation nor the sound runs.
            if (!required) return;

            // The coroutine runs through UnityUtils, and the sound effect starts at the same
            // moment.
            UnityUtils.StartCoroutine(Animate(newCurrent, newTotal));
            Assets.AudioManager.PlayAudioEvent ("sfx_sys052");
        }

        /// <summary>
        /// 子を追加する
        /// </summary>
        private void AddChildren()
        {
            var size = 100.0f;

            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassMatchStatusLabel"));
            var delimiter_mc = AsMovieClip(mAsset_mc, "delimiter_mc");

            mCurrent_txt = new ClassMatchStatusText(size, mColor);
            mCurrent_txt.Text = mCurrent.ToString();
            mAsset_mc.addChild(mCurrent_txt);

            // The current text is given a width of 100, so the delimiter sits 10 beyond it at x
            // 110, y 15. The total text starts at the delimiter's right edge.
            delimiter_mc.x = size + 10;
            delimiter_mc.y = 15;

            mTotal_txt = new ClassMatchStatusText(size, mColor);
            mTotal_txt.x = delimiter_mc.x + delimiter_mc.width;
            mTotal_txt.Text = mTotal.ToString();
            mAsset_mc.addChild(mTotal_txt);
        }

        /// <summary>
        /// テキストの変更を行います
        /// </summary>
        /// <param name="newCurrent">更新後の現在値</param>
        /// <param name="newTotal">更新後の合計値</param>
        private IEnumerator Animate(int newCurrent, int newTotal)
        {
            // Cleared in the glow's fade-in completion, so the coroutine stays alive until the
            // glow begins fading out and shrinking.
            bool animating = true;

            var iconGlow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ImageStatusGlow");
            addChild(iconGlow_mc);
            iconGlow_mc.blendMode = BlendMode.ADD;
            iconGlow_mc.x = -70;
            iconGlow_mc.y = 30;
            Scale(iconGlow_mc, 0.8f);
            FadeIn(iconGlow_mc, 0.15f, ease: "linear").OnComplete(() =>
            {
                FadeOut(iconGlow_mc, 0.3f, easing: "linear");
                ScaleTo(iconGlow_mc, 0, 0.8f, ease: "easeInOutQuart");
                animating = false;
            });

            // The numbers switch 0.1 s in, while the 0.15 s glow fade-in is still running. Only
            // the current text then fades in from alpha 0 over 0.2 s.
            yield return new UnityEngine.WaitForSeconds(0.1f);
            SetLabel(newCurrent, newTotal);
            mCurrent_txt.alpha = 0;
            FadeIn(mCurrent_txt, 0.2f, ease: "linear");

            while (animating) yield return null;
        }

        /// <summary>
        /// カウントアップをアニメーションさせる
        /// </summary>
        /// <param name="count">カウント</param>
        public IEnumerator CountUpAnimation(int count)
        {
            // Builds the routine but does not start it; the caller must run it. It fades out over
            // 0.15 s, sets the padded count, then fades in over 0.3 s while scaling from 1.5 down
            // to 1.
            return Routine2.Serial(
                    Tween.Create(1, 0, 0.15f, 0, Easing.linear).OnUpdate(v => _numDisplay.alpha = v).ToRoutine(),
                    Routine2.Func(() =>
                    {
                        _numDisplay.String = string.Format("{0:000}", count);
                    }),
                    Routine2.Parallel(
                        Tween.Create(0, 1, 0.3f, 0, Easing.linear).OnUpdate(v => _numDisplay.alpha = v).ToRoutine(),
                        Tween.Create(1.5f, 1, 0.3f, 0, Easing.linear).OnUpdate(v => _numDisplay.scaleX = _numDisplay.scaleY = v).ToRoutine()
                    )
                );
        }
    }
}

/*
 * Shows and hides a native Android activity indicator through a static facade that holds at most
 * one IIndicator. Appear and AppearBlack get an instance from IndicaterLoader, which always builds
 * AndroidNativeIndicator; that class calls show, showBlack or hide statically on a Java class
 * through AndroidJavaClass. Disappear hides the indicator and drops the instance, so the next show
 * loads a new one.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
    public interface IIndicator
    {
        bool IsAnimating { get; set; }
        void Appear();
        void AppearBlack();
        void Disappear();
    }

    /// <summary>
    /// UnityHelperはメインスレッド外でメインスレッドの操作を行っているので怒られるため、
    /// Unityプラグインを新規に作成
    /// 
    /// Androidのネイティブの青いモヤインジケイターを表示するクラス。
    /// OpenGLを操作するアプリ以外は画面が黒くなるバグがある。
    /// </summary>
    public class NativeIndicatorUtils
    {
        // エフェクトがかかっていたら同時にかからないようにする
        public static bool IsAnimating
        {
            get
            {
                // Reads false whenever no instance is held.
                return (indicator != null && indicator.IsAnimating);
            }
        }

        /// <summary>
        /// ネイティブのインジケーターの表示開始
        /// </summary>
        public static void Appear()
        {
            // ローダーを用いてインジケーターを初期化
            indicator = IndicaterLoader.Load();
            // Unlike AppearBlack, this replaces any instance already held.
            if (indicator != null)
            {
                // ネイティブのインジケーターの表示開始
                indicator.Appear();
            }
        }

        public static void AppearBlack()
        {
            // Does nothing while an instance is held, even one that is not animating.
            if (indicator != null)
            {
                return;
            }
            // Any UnityException raised while loading or showing is swallowed.
            try
            {
                indicator = IndicaterLoader.Load();
                if (indicator != null)
                {
                    indicator.AppearBlack();
                }
            }
            catch (UnityException)
            {
            }
        }

        /// <summary>
        /// ネイティブのインジケーターを終了させる
        /// </summary>
        public static void Disappear()
        {
            if (indicator != null)
            {
                indicator.Disappear();
                // Clearing the field makes IsAnimating read false and makes the next show load a
                // fresh instance.
                indicator = null;
            }
        }

        static IIndicator indicator = null;
    }

    class IndicaterLoader
    {
        public static IIndicator Load()
        {
            return new AndroidNativeIndicator();
        }
    }

    /// <summary>
    /// Only toggles the flag and makes no native call; the loader never returns it.
    /// </summary>
    class EmptyIndicator : IIndicator
    {
        public bool IsAnimating { get; set; }

        public void Appear()
        {
            if (!IsAnimating)
            {
                this.IsAnimating = true;
            }
        }

        public void AppearBlack()
        {
            if (!IsAnimating)
            {
                this.IsAnimating = true;
            }
        }

        public void Disappear()
        {
            this.IsAnimating = false;
        }
    }

    class AndroidNativeIndicator : IIndicator
    {
        public bool IsAnimating { get; set; }

        public void Appear()
        {
            // The flag stops repeated show calls on the same instance from reaching Java again.
            // Disappear always calls hide.
            if (!IsAnimating)
            {
                this.IsAnimating = true;
                var ac = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator");
                ac.CallStatic("show");
            }
        }

        public void AppearBlack()
        {
            if (!IsAnimating)
            {
                this.IsAnimating = true;
                var ac = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator");
                ac.CallStatic("showBlack");
            }
        }

        public void Disappear()
        {
            this.IsAnimating = false;
            var ac = new AndroidJavaClass("evdemex.reversi.reversiindicator.ActivityIndicator");
            ac.CallStatic("hide");
        }
    }
}

/*
 * Base view for the app's screens. It holds one child clip as its asset and moves that clip's
 * position onto itself. It also offers helpers that tween colour, alpha, position, scale and
 * rotation. Subclasses load the asset with AddAsset and may override Layout and Destroy as hooks.
 * Each tween helper packs its targets plus time, delay and usually a transition name into a
 * collection, hands it to Tweener.addTween and returns the tween object. An optional flag first
 * removes any tweens already running on the target.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.text;

using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.utils;
using pumpkin.tweener;

using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Views
{
    public class AppDisplayObjectContainer : DisplayObjectContainer
    {
        /// <summary>
        /// The single wrapped clip; it is null until AddAsset runs, and Asset, AssetAsMovieClip and
        /// Lock read it.
        /// </summary>
        protected DisplayObjectContainer mAsset_mc;

        public AppDisplayObjectContainer() {}

        public AppDisplayObjectContainer(MovieClip asset)
        {
            AddAsset(asset);
        }

        /// <summary>
        /// Finds a named child of the given object, typed as a movie clip; AsTextField below does
        /// the same for a text field.
        /// </summary>
        public static MovieClip AsMovieClip(DisplayObject target, string name)
        {
            return target.getChildByName<MovieClip>(name);
        }

        public static TextField AsTextField(DisplayObject target, string name)
        {
            return target.getChildByName<TextField>(name);
        }

        public DisplayObjectContainer Asset
        {
            get { return mAsset_mc; }
        }

        public MovieClip AssetAsMovieClip
        {
            get { return mAsset_mc as MovieClip; }
        }

        /// <summary>
        /// Blocks or restores input on the asset and all its children. It does nothing when the
        /// asset is not a movie clip.
        /// </summary>
        public virtual void Lock(bool isLock = true)
        {
            MovieClip asset_mc = this.mAsset_mc as MovieClip;

            if (asset_mc != null)
            {
                asset_mc.mouseEnabled = !isLock;
                asset_mc.mouseChildrenEnabled = !isLock;
            }
        }

		/// <summary>
		/// Scale the specified target and newScale.
		/// </summary>
		/// <param name="target">Target.</param>
		/// <param name="newScale">New scale.</param>
		public void Scale(DisplayObject target, float newScale)
		{
			// One factor is used for both axes, which keeps the aspect ratio.
			target.scaleX = target.scaleY = newScale;
		}

		/// <summary>
		/// Colors to.
		/// </summary>
		/// <returns>The to.</returns>
		/// <param name="target">Target.</param>
		/// <param name="color">to Color.</param>
		/// <param name="time">Time.</param>
		public TweenerObj ColorTo(DisplayObject target, Color color, float time, float delay = 0f, bool removedTweens = false)
		{
            // Clearing first keeps an older tween on the same object from running alongside the
            // new colour tween.
            if (removedTweens)
            {
                Tweener.removeTweens(target);
            }

			// A zero time applies the colour at once and returns null, so callers must handle
			// having no tween object.
			if (time == 0f)
			{
				target.colorTransform = color;
				return null;
			}

            var args = new GenericCollection();
            args.Add("colorTransform", color);
            args.Add("time", time);
            args.Add("delay", delay);
            return Tweener.addTween(target, args);
		}
              
        /// <summary>
        /// フェードイン
        /// </summary>
        /// <returns>The in.</returns>
        /// <param name="target">Target.</param>
        /// <param name="time">Time.</param>
        public TweenerObj FadeIn(DisplayObject target = null, float time = 0.3f, float delay = 0f, bool highPriority = false, string ease = "linear")
		{
            if (highPriority)
            {
                // The null check is repeated here because target has not yet been defaulted to
                // this.
                Tweener.removeTweens(target == null ? this : target);
            }

			if (target == null)
			{
				target = this;
			}
			// Alpha is forced to 0 before tweening to 1, so the fade always starts fully
			// transparent, even if the object was already showing.
			target.alpha = 0f;
			target.visible = true;

			var args = new GenericCollection();
            args.Add("alpha", 1);
            args.Add("time", time);
            args.Add("delay", delay);
            args.Add("transition", ease);
            return Tweener.addTween(target, args);
		}

		/// <summary>
		/// フェードアウト
		/// </summary>
		/// <returns>The out.</returns>
		/// <param name="target">Target.</param>
		/// <param name="time">Time.</param>
        public TweenerObj FadeOut(DisplayObject target = null, float time = 0.1f, float delay = 0f, bool removedTweens = false, string easing = "linear")
		{
            if (removedTweens)
            {
                Tweener.removeTweens(target == null ? this : target);
            }

            if (target == null)
			{
				target = this;
			}
			// Unlike FadeIn, alpha is left where it is, so the fade runs from the current value
			// down to 0; visible is set true here and this method does not clear it afterwards.
			target.visible = true;
			                        
			var args = new GenericCollection();
            args.Add("alpha", 0f);
            args.Add("time", time);
            args.Add("delay", delay);
            args.Add("transition", easing);
            return Tweener.addTween(target, args);
		}

        /// <summary>
        /// 移動
        /// </summary>
        /// <returns>The to.</returns>
        /// <param name="target">Target.</param>
        /// <param name="toX">To x.</param>
        /// <param name="toY">To y.</param>
        /// <param name="time">Time.</param>
        public TweenerObj MoveTo(DisplayObject target, float toX, float toY, float time, float delay = 0f, bool clearVars = false, string easing = "easeOutExpo")
        {
            if (clearVars)
            {
                Tweener.removeTweens(target == null ? this : target);
            }

            if (target == null)
            {
                target = this;
            }

            // With no time the position is set at once; the tween arguments are still built and
            // added below.
            if (time <= 0f)
            {
                target.x = toX;
                target.y = toY;
            }
            
            var args = new GenericCollection();
            args.Add("x", toX);
            args.Add("y", toY);
            args.Add("transition", easing);
            args.Add("time", time);
            args.Add("delay", delay);

			return Tweener.addTween(target, args);
        }

        /// <summary>
        /// スケーリング    
        /// </summary>
        /// <returns>掛け先</returns>
        /// <param name="target">対象物.</param>
        /// <param name="toScale">掛け数.</param>
        /// <param name="time">Time.</param>
        public TweenerObj ScaleTo(DisplayObject target, float toScale, float time, float delay = 0f, bool highPriority = false, string ease = "easeInOutExpo")
        {
            // Here and in the three helpers below, the target is used as given, with no fallback
            // to this.
            if (highPriority)
            {
                Tweener.removeTweens(target);
            }

			var args = new GenericCollection();
            args.Add("scaleX", toScale);
            args.Add("scaleY", toScale);
            args.Add("transition", ease);
            args.Add("time", time);
            args.Add("delay", delay);
            return Tweener.addTween(target, args);
        }

        /// <summary>
        /// スケーリング X    
        /// </summary>
        /// <returns>掛け先</returns>
        /// <param name="target">対象物.</param>
        /// <param name="toScale">掛け数.</param>
        /// <param name="time">Time.</param>
        public TweenerObj ScaleXTo(DisplayObject target, float toScale, float time, float delay = 0f, bool removedTweens = false, string transition = "easeInOutExpo")
        {
            if (removedTweens)
            {
                Tweener.removeTweens(target);
            }

            var args = new GenericCollection();
            args.Add("scaleX", toScale);
            args.Add("transition", transition);
            args.Add("time", time);
            args.Add("delay", delay);
            return Tweener.addTween(target, args);
        }

        /// <summary>
        /// スケーリング Y    
        /// </summary>
        /// <returns>掛け先</returns>
        /// <param name="target">対象物.</param>
        /// <param name="toScale">掛け数.</param>
        /// <param name="time">Time.</param>
        public TweenerObj ScaleYTo(DisplayObject target, float toScale, float time, float delay = 0f, bool removedTweens = false, string transition = "easeInOutExpo")
        {
            if (removedTweens)
            {
                Tweener.removeTweens(target);
            }

            var args = new GenericCollection();
            args.Add("scaleY", toScale);
            args.Add("transition", transition);
            args.Add("time", time);
            args.Add("delay", delay);
            return Tweener.addTween(target, args);
        }

        /// <summary>
        /// 角度
        /// </summary>
        /// <returns>The to.</returns>
        /// <param name="target">Target.</param>
        /// <param name="toRotation">To rotation.</param>
        /// <param name="time">Time.</param>
        public TweenerObj RotateTo(DisplayObject target, float toRotation, float time, float delay = 0f, bool removedTweens = false, string transition = "easeInOutExpo")
        {
            if (removedTweens)
            {
                Tweener.removeTweens(target);
            }

			var args = new GenericCollection();
            args.Add("rotation", toRotation);
            args.Add("transition", transition);
            args.Add("time", time);
            args.Add("delay", delay);
            return Tweener.addTween(target, args);
        }

		/// <summary>
		/// Removes the tweens. Default this
		/// </summary>
		/// <param name="target">Target.</param>
		public void RemoveTweens(DisplayObject target = null)
		{
            // Null means this container itself.
            Tweener.removeTweens(target == null ? this : target);
		}

        /// <summary>
        /// 各クラスにて実装
        /// </summary>
        public virtual void Destroy()
        {
        }

        /// <summary>
        /// Hook with no body here; ActivityIndicator's constructor and BackgroundView's clip
        /// constructor call it.
        /// </summary>
        protected virtual void Layout()
        {
            // override target
        }

        /// <summary>
        /// With no clip, an empty one is created, so the asset slot holds a clip after this call.
        /// </summary>
        protected virtual void AddAsset(MovieClip asset = null)
        {
            if (asset == null)
            {
                mAsset_mc = new MovieClip();
            }
            else
            {
                mAsset_mc = asset;
            }

            // The clip's position moves onto this container and the clip is zeroed inside it. A
            // clip at (40, 120) leaves the container at (40, 120) and the clip at (0, 0), so
            // moving the container moves the art.
            x = mAsset_mc.x;
            y = mAsset_mc.y;
            mAsset_mc.x = 0f;
            mAsset_mc.y = 0f;
            this.addChild(mAsset_mc);
        }

        /// <summary>
        /// Accepts null, so a subclass can pass a button that was never created.
        /// </summary>
        protected void UpdateHighlightButtonAt(UIButton btn, bool enabled)
        {
            if (btn == null)
            {
                return;
            }
            btn.UpdateHighlight(enabled);
        }
    }
}

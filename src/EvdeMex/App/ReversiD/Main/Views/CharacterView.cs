/*
 * Loads a character image as a material from an asset bundle and draws it into an inner sprite,
 * then positions and animates that sprite. Show picks the resolution variant and records the asset
 * id and type. Destroy uses that record to unload the same material, and ResizeToScreenSize uses
 * it to scale the image. Show is therefore expected to run before either of those methods.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using pumpkin.tweener;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CharacterView : AppDisplayObjectContainer
	{
		public const int PSD_SIZE = 660;
		string mAssetType;
		int mSize;
		string mAssetId;
		/// <summary>
		/// This sprite receives the drawn material; the outer container is what gets moved, scaled
		/// and faded.
		/// </summary>
		Sprite mCharacter_mc;

		public CharacterView()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			RemoveCharacter();
			AssetBundleUtils.UnloadCharaMaterial(mAssetId, mAssetType);
			base.Destroy();
		}

		public IEnumerator Show(string assetId, bool largeSize = false)
		{
			mAssetId = assetId;
			// Clears any earlier drawing so a second Show replaces the image rather than layering
			// over it.
			mCharacter_mc.graphics.clear();
			// A large request or a tablet uses the 1024 "Main" variant; everything else uses the
			// 512 variant.
			if(largeSize || UnityUtils.IsTablet) {
				mAssetType = "Main";
				mSize = 1024;
			} else {
				mAssetType = "512";
				mSize = 512;
			}
			var request = AssetBundleUtils.LoadCharaMaterial(mAssetId, mAssetType);
			// Yielding the request suspends the caller's coroutine until the bundle load
			// completes.
			yield return request;
			var charaMat = request.GetMaterial();
			UniSWFUtils.DrawMaterial(charaMat, mCharacter_mc);
		}

		public void ResizeToScreenSize(float toScale = 1f)
		{
			// Leaving toScale at 1 means "fit to the stage", giving a scale that makes the image
			// 90% of the stage width.
			if(toScale == 1f) {
				toScale = LayoutUtils.STAGE_W / mSize * 0.9f;
			}
			Scale(mCharacter_mc, toScale);
			// Shifting the sprite by half its scaled size puts the image centre at the container
			// origin. For example, size 512 at scale 0.5 gives an offset of -128 on both axes.
			mCharacter_mc.x = -mSize * toScale * 0.5f;
			mCharacter_mc.y = -mSize * toScale * 0.5f;
			// The container is then placed at the horizontal centre and 55% down the stage, so
			// scale tweens grow from the image centre.
			x = LayoutUtils.STAGE_W * 0.5f;
			y = LayoutUtils.STAGE_H * 0.55f;
		}

		public TweenerObj Hide(float toScale = 0.5f, float time = 0.5f, float delay = 0f)
		{
			// Shrinks and fades together; only the fade tweener is returned, so callers chain on
			// its completion.
			ScaleTo(this, toScale, time, delay, false, "easeInOutExpo");
			return FadeOut(this, time, delay, false, "easeInOutExpo");
		}

		public TweenerObj ZoomOut(float time = 0.2f, float delay = 0f)
		{
			// Starts at four times the size and settles to normal while fading in.
			Scale(this, 4f);
			ScaleTo(this, 1f, time, delay, false, "easeOutExpo");
			return FadeIn(this, time, delay, false, "easeOutExpo");
		}

		public TweenerObj ZoomIn(float time = 0.3f, float delay = 0f)
		{
			Scale(this, 0.1f);
			ScaleTo(this, 1f, time, delay, false, "easeInOutExpo");
			// The fade uses 70% of the zoom time, so the image is fully opaque before the scale
			// tween ends.
			return FadeIn(this, time * 0.7f, delay, false, "easeInExpo");
		}

		protected void AddChildren()
		{
			mCharacter_mc = new Sprite();
			addChild(mCharacter_mc);
		}

		protected void RemoveCharacter()
		{
			// The guard makes a repeated removal do nothing.
			if(mCharacter_mc != null) {
				mCharacter_mc.graphics.clear();
				removeChild(mCharacter_mc);
				mCharacter_mc = null;
			}
		}
	}
}

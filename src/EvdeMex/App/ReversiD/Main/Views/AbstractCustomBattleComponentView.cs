/*
 * Base for custom battle component views that wrap a movie clip and hand out TTF text fields from
 * a shared cache. CreateTTFText gets a field with a 32-size gothic format, sets its width and
 * returns it without adding it to the display, so the subclass places it. Every field created this
 * way is recorded in mTexts, and Destroy returns each one to TTFCache and clears the list before
 * the base teardown.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using System.Collections.Generic;
	using Assets;
	using ReversiD.Common.Views;
	using Caches;
	using pumpkin.display;
	using pumpkin.swf;
	using pumpkin.text;
	using ReversiD.Views;

    public abstract class AbstractCustomBattleComponentView : AppDisplayObjectContainer
	{
        //
        // Field
        //
        private List<UnityTTFBitmapTextField> mTexts = new List<UnityTTFBitmapTextField>();


        //
        // Init / Dispose
        //
        public AbstractCustomBattleComponentView( MovieClip mc ) : base( mc )
        {
        }

        override public void Destroy()
        {
            for ( int i = 0; i < mTexts.Count; ++i )
                TTFCache.Cache( mTexts[i] );

            mTexts.Clear();

            base.Destroy();
        }


        //
        // TTF作成
        //
        protected UnityTTFBitmapTextField CreateTTFText( float txtWidth, int align, UnityEngine.Color color )
        {
            TextFormat txtFormat = ReversidText.CreateFormat( ReversidText.FONT_GOTHIC, color, 32, align, false, 1.2f );
            UnityTTFBitmapTextField txt = TTFCache.Get( TTFCacheKey.COMMON, txtFormat );
            txt.width = txtWidth;
            mTexts.Add( txt );
            return txt;
        }
	}
}

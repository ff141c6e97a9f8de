/*
 * Base for notification list panels that wrap an existing movie clip asset. It gives subclasses
 * the header frame numbers and a helper that places one centred "empty list" text field. That
 * field is taken from TTFCache on creation and handed back to TTFCache when the view is destroyed.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

using View = pumpkin.display.MovieClip;

using I = pumpkin.display.DisplayObject;
using O = pumpkin.display.DisplayObjectContainer;
using E = pumpkin.events.Event;
using M = pumpkin.display.MovieClip;
using F = pumpkin.text.TextField;
using B = pumpkin.display.SimpleButton;
using R = pumpkin.swf.UnityTTFBitmapTextField;
using S = pumpkin.swf.SWFLib;

using Const = EvdeMex.App.ReversiD.Common.Views.ReversidText;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public abstract class AbstractNotificationListView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Each value is used as a frame number for a header clip's gotoAndStop, so the numbers
        /// must match the frames in the asset.
        /// </summary>
        protected enum HeaderTextTypes
        {
            NONE = 1,
            EVENT = 2,
            CARD = 3
        }

        private R mEmpty_txt;

        /*=========================================================================================================
         * Override
         *=======================================================================================================*/
        public AbstractNotificationListView(View asset) : base(asset) { }

        /// <summary>
        /// The empty-text field came from TTFCache.Get, so it is passed back through TTFCache.Cache
        /// instead of being left with the destroyed view.
        /// </summary>
        override public void Destroy()
        {
            base.Destroy();
            TTFCache.Cache(mEmpty_txt);
        }

        /// <summary>
        /// Adds the text to parent_mc at the given position and stretches it to this view's width,
        /// so the centre alignment centres it across the whole panel.
        /// </summary>
        protected void AddEmptyText(O parent_mc, float textX, float textY, string text)
        {
            TextFormat format = Const.CreateFormat(Const.FONT_GOTHIC, Const.COLOR_LIGHT_GRAY, 32, TextFieldAlign.CENTER, false, 1.2f);

            mEmpty_txt = TTFCache.Get(TTFCacheKey.COMMON, format);
            mEmpty_txt.text = text;

            parent_mc.addChild(mEmpty_txt);
            mEmpty_txt.x = textX;
            mEmpty_txt.y = textY;
            mEmpty_txt.width = width;
        }
    }
}

/*
 * Builds the select-menu header asset and puts a single centred title text field on its title
 * holder; the Title property reads and writes that field's text.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// Header of the select menus (filters, sorts, groups): the menu's title on its plate.
    /// </summary>
    public class SelectMenuHeader : AppDisplayObjectContainer
    {
        private UnityTTFBitmapTextField mTitle_txt;

        public SelectMenuHeader()
        {
            AddChildren();
            Layout();
        }

        public string Title
        {
            get { return mTitle_txt.text; }
            // A null title is stored as empty text.
            set { mTitle_txt.text = value ?? string.Empty; }
        }

        public override void Destroy()
        {
            // Only the reference is dropped here; the field itself was added under the asset's
            // title holder.
            mTitle_txt = null;
            base.Destroy();
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "SelectMenuHeader"));
            var title_mc = AsMovieClip(mAsset_mc, "title_mc");
            var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 44, TextFieldAlign.CENTER, false, 1.2f);
            mTitle_txt = ReversidText.CreateField(format);
            mTitle_txt.width = 800;
            mTitle_txt.height = 60;
            // The field is 800 wide and shifted left by half of that, 400, so its centred text
            // sits on the holder's origin.
            mTitle_txt.x = -mTitle_txt.width / 2f;
            title_mc.addChild(mTitle_txt);
        }
    }
}

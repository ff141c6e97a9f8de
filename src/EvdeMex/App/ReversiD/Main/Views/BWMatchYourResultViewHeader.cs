/*
 * Builds the header of the personal result view: it shows the base clip's frame for the team and
 * adds a right-aligned, 30-size light-gray name line. The line reads the team label, then "チーム：",
 * then the team name.
 */
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BWMatchYourResultViewHeader : AppDisplayObjectContainer
    {
        private UnityTTFBitmapTextField mName_txt;

        public BWMatchYourResultViewHeader(MovieClip asset_mc, BWMatchTeam team, string teamName)
            : base(asset_mc)
        {
            AddChildren(team, teamName);
        }

        private void AddChildren(BWMatchTeam team, string teamName)
        {
            MovieClip base_mc = AsMovieClip(mAsset_mc, "base");
            // The frame shown is the team enum's numeric value, so changing that enum's values
            // changes which frame is picked.
            base_mc.gotoAndStop((int)team);

            TextFormat format = ReversidText.CreateFormat(
                ReversidText.FONT_MINCYO, ColorUtils.HexToColor(0xf1f1f1), 30, TextFieldAlign.RIGHT, false, 1.2f);
            mName_txt = ReversidText.CreateField(format);
            // The field spans x 0 to 970, so right alignment puts the end of the text near x 970.
            mName_txt.width = 970.0f;
            mName_txt.x = 0.0f;
            mName_txt.y = 30.0f;
            // Team B with name "Alpha" gives "黒チーム：Alpha"; any value other than B or W gives an
            // empty prefix, so the text starts with "チーム：".
            string teamValue = team == BWMatchTeam.B ? "黒" : team == BWMatchTeam.W ? "白" : string.Empty;
            mName_txt.text = teamValue + "チーム：" + teamName;
            mAsset_mc.addChild(mName_txt);
        }
    }
}

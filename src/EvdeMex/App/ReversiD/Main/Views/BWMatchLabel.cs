/*
 * Base for the match-entry label rows. It keeps the team and the name field that subclasses fill
 * in, and it builds name text whose color depends on the team.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using EvdeMex.App.ReversiD.Common.Views;
    using EvdeMex.App.ReversiD.Views;

    public class BWMatchLabel : AppDisplayObjectContainer {

        protected BWMatchTeam mTeam;
        protected pumpkin.swf.UnityTTFBitmapTextField mName_txt;

        public BWMatchLabel(BWMatchTeam team) {
            this.mTeam = team;
        }

        public override void Destroy() {
            base.Destroy();
        }

        protected pumpkin.swf.UnityTTFBitmapTextField CreateNameLabel(float toX, float toY, float maxWidth = 330f) {
            // Dark text (0x222222) for team W and light text (0xCCCCCC) for any other team, so the
            // name contrasts with that team's background.
            var color = (mTeam == BWMatchTeam.W) ? ColorUtils.HexToColor(0x222222) : ColorUtils.HexToColor(0xCCCCCC);
            var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, color, 32, pumpkin.text.TextFieldAlign.LEFT, true, 1.2f);
            var name_txt = ReversidText.CreateField(format);

            name_txt.x = toX;
            name_txt.y = toY;
            name_txt.width = maxWidth;
            // The field is returned without being added. The caller sets its text and adds it to
            // its own container.
            return name_txt;
        }

    }

}

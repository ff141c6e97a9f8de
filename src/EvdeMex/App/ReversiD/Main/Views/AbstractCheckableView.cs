/*
 * Builds a check indicator from a library clip. The constructor adds whatever the virtual Create
 * returns as the asset, then looks up the indicator and the three-part base by child name.
 * RadioButton and CheckBox differ only in the clip they link and the Type they set. Checked is
 * simply the indicator's visibility, and UpdateLayout stretches the base body to a given height.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views {

    public class AbstractCheckableView : AppDisplayObjectContainer, ICheckableView {

        protected MovieClip mIndicator_mc;
        protected MovieClip mIndicatorBase_mc;
        protected MovieClip mBase_mc;
        protected MovieClip mBaseTop_mc;
        protected MovieClip mBaseBody_mc;
        protected MovieClip mBaseBottom_mc;

        public AbstractCheckableView() {

            // Create is virtual and is called from the base constructor, so an override runs
            // before the subclass constructor body; Type is set only afterwards.
            AddAsset(Create());
            mIndicator_mc = AsMovieClip(mAsset_mc, "indicator_mc");
            mIndicatorBase_mc = AsMovieClip(mAsset_mc, "indicatorBase_mc");
            mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
            mBaseTop_mc = AsMovieClip(mBase_mc, "top_mc");
            mBaseBody_mc = AsMovieClip(mBase_mc, "body_mc");
            mBaseBottom_mc = AsMovieClip(mBase_mc, "bottom_mc");
        }

        public bool Checked {
            get { return mIndicator_mc.visible; }
            set { mIndicator_mc.visible = value; }
        }

        public void UpdateLayout(float bodyH) {

            mBaseBody_mc.height = bodyH;
            // The bottom piece overlaps the body by one unit: a body at y 10 with height 100 puts
            // the bottom at y 109.
            mBaseBottom_mc.y = mBaseBody_mc.y + mBaseBody_mc.height - 1.0F;
        }

        public CheckableType Type { get; set; }

        protected virtual MovieClip Create() {
            return null;
        }
    }

    public class RadioButton : AbstractCheckableView {

        public RadioButton() {
            Type = CheckableType.RADIO;
        }

        protected override MovieClip Create() {
            return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "Radio");
        }
    }

    public class CheckBox : AbstractCheckableView {

        public CheckBox() {
            Type = CheckableType.CHECKBOX;
        }

        protected override MovieClip Create() {
            return LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SELECT_MENU, "CheckBox");
        }
    }
}

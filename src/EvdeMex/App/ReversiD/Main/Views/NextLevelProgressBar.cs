/*
 * Wraps an existing clip that holds red and yellow bar children and sets their horizontal fill
 * from two percentages. Both bars start empty, and Update converts a 0–100 value to scaleX, so 45
 * becomes 0.45.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using pumpkin.display;
    using pumpkin.tweener;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.swf;

    public class NextLevelProgressBar : AppDisplayObjectContainer
    {
        public NextLevelProgressBar(MovieClip asset) : base(asset)
        {
            this.InitReferences();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void Update(float expProgress, float resultProgress)
        {
            mYellow_mc.scaleX = expProgress * 0.01f;
            mRed_mc.scaleX = resultProgress * 0.01f;
        }

        private void InitReferences()
        {
            this.mRed_mc = AsMovieClip(this.mAsset_mc, "red_mc");
            this.mYellow_mc = AsMovieClip(this.mAsset_mc, "yellow_mc");

            this.mRed_mc.scaleX = 0f;
            this.mYellow_mc.scaleX = 0f;
        }

        private MovieClip mRed_mc;
        private MovieClip mYellow_mc;
    }
}

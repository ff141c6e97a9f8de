using pumpkin.display;
using pumpkin.text;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// The named-child lookups of AppDisplayObjectContainer as extension methods, so any clip can
    /// be asked for a child clip or text field: asset_mc.AsMovieClip("ok_btn").
    /// </summary>
    public static class DisplayObjectExtensions
    {
        public static MovieClip AsMovieClip(this DisplayObject target, string name)
        {
            return AppDisplayObjectContainer.AsMovieClip(target, name);
        }

        public static TextField AsTextField(this DisplayObject target, string name)
        {
            return AppDisplayObjectContainer.AsTextField(target, name);
        }
    }
}

/*
 * A banner with an image URL, a web URL, a description and an end time flagged by HasDuration.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface IBanner
    {
        string BannerUrl { get; }
        string Description { get; }
        bool HasDuration { get; }
        double ToTime { get; }
        string WebUrl { get; }
    }
}

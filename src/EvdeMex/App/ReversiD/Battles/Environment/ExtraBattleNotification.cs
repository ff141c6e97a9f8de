using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Environment
{
    /// <summary>
    /// 隠しバトル
    /// The notice of a hidden battle after the last wave: whether there is one, its text, banner
    /// and sound.
    /// </summary>
    public class ExtraBattleNotification
    {
        public bool HasExtraBattle { get; private set; }
        public string HTMLText { get; private set; }
        public string BannerURL { get; private set; }
        public string SE { get; private set; }

        public static ExtraBattleNotification Create(JSONNode node)
        {
            var n = new ExtraBattleNotification();
            if (node == null)
            {
                return n;
            }
            n.HasExtraBattle = node["has_extra_battle"] != null ? node["has_extra_battle"].AsBool : node["html_text"] != null;
            n.HTMLText = node["html_text"] == null ? string.Empty : node["html_text"].Value;
            n.BannerURL = node["banner_url"] == null ? string.Empty : node["banner_url"].Value;
            n.SE = node["se"] == null ? string.Empty : node["se"].Value;
            return n;
        }
    }
}

/*
 * Holds the ticket count, the season and the banner display window. Update re-parses in place, and
 * a null node leaves all values unchanged. IsNew and IsNearEnd check whether now falls within 72
 * hours after FromTime or within 72 hours before ToTime. BannerId is derived from the season on
 * each parse.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Models
{
    /// <summary>
    /// おせろ登録券情報モデル
    /// </summary>
    public class OthellotoTicketInfoModel : AppModel, IOthellotoTicketInfo, IOtherAreaCellInfo
    {
        // 残りチケット枚数
        public int Ticket { get; set; }
        // シーズン（NA1, NA2...）
        public string Season { get; private set; }
        // バナーエリアに表示開始するUnixtime
        public double FromTime { get; private set; }
        // バナーエリアに表示終了するUnixtime
        public double ToTime { get; private set; }
        // バナーエリアリソースID
        public string BannerId { get; private set; }

        public OthellotoTicketInfoModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 指定した引数で自身の情報を更新する
        /// </summary>
        /// <param name="node"></param>
        public void Update(JSONNode node)
        {
            Parse(node);
        }

        public bool IsNew(double now)
        {
            // The difference is read as milliseconds. For example, now - FromTime = 3,600,000 is 1
            // hour, which is true; a negative difference is false.
            TimeSpan span = TimeSpan.FromMilliseconds(now - this.FromTime);
            return (0 <= span.TotalHours && span.TotalHours < 72);
        }

        public bool IsNearEnd(double now)
        {
            // True when ToTime is still ahead of now by less than 72 hours, in the same
            // millisecond units.
            TimeSpan span = TimeSpan.FromMilliseconds(this.ToTime - now);
            return (0 <= span.TotalHours && span.TotalHours < 72);
        }

        private void Parse(JSONNode node)
        {
            if (node == null)
            {
                // Returns early, so previous values, including Ticket, stay as they were.
                return;
            }

            this.Ticket = ParseJSONValue<int>(node, "othelloto_ticket");
            this.Season = ParseJSONValue<string>(node, "season", string.Empty);
            this.FromTime = ParseJSONValue<double>(node, "from_time");
            this.ToTime = ParseJSONValue<double>(node, "to_time");
            // Season "NA1" gives "othellotoNA1"; a missing season defaults to empty and gives
            // "othelloto".
            this.BannerId = "othelloto" + Season;
        }
    }
}

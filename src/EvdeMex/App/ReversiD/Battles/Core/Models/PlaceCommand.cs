using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// 配置命令
    /// Which backstage card (uqid) goes to which cell, as the player, the AI or the opponent over
    /// the socket decides it. Until Place is called it holds no command.
    /// </summary>
    public class PlaceCommand : IPlaceCommand
    {
        public PlaceCommand()
        {
            Col = -1;
            Row = -1;
        }

        public bool HasCommand { get; protected set; }

        public bool IsTimeout { get; set; }

        public int Col { get; protected set; }

        public int Row { get; protected set; }

        public string UqId { get; protected set; }

        public JSONClass PlaceInfo
        {
            get
            {
                var json = new JSONClass();
                json["col"].AsInt = Col;
                json["row"].AsInt = Row;
                json["uqid"] = UqId;
                return json;
            }
        }

        public virtual void Place(int col, int row, string uqid)
        {
            Col = col;
            Row = row;
            UqId = uqid;
            HasCommand = true;
        }

        public override string ToString()
        {
            return string.Format("[PlaceCommand {0} ({1},{2})]", UqId, Col, Row);
        }
    }

    /// <summary>
    /// 予約配置命令
    /// A command filled in later, from another thread (the AI search) or from the socket; the
    /// state that waits for it reads HasCommand each frame.
    /// </summary>
    public class PlaceRsvCommand : PlaceCommand
    {
        private readonly object _lock = new object();

        public PlaceRsvCommand()
        {
        }

        public override void Place(int col, int row, string uqid)
        {
            lock (_lock)
            {
                base.Place(col, row, uqid);
            }
        }
    }
}

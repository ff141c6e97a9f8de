/*
 * A ranking row for the BW match, built from the BATTLE_COMMON asset with a win-total icon. Update
 * fills the leader card thumbnail, base frame, name, rank and win count from one IBWMatchRanking.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;

namespace EvdeMex.App.ReversiD.Main.Views {

  /// <summary>
  /// BWマッチランキングセル.
  /// </summary>
  public class RankingBWMatchCell : AbstractRankingCell {

    /// <summary>
    /// Callback-free constructor that chains with null.
    /// </summary>
    public RankingBWMatchCell() : this(null) {}

    public RankingBWMatchCell(Action<ITableCell> selectedCallback) : base(selectedCallback) {
      AddChildren();
    }

    /// <summary>
    /// 該当はプレイヤーのデータセットをセットする.
    /// </summary>
    /// <param name="isSelf">自分自身かどうか.</param>
    /// <param name="ranking">該当プレイヤーのデータ.</param>
    public void Update(bool isSelf, IBWMatchRanking ranking) {
      mCardThumb_mc.Update (ranking.User.LeaderCard, CardSort.GETTIME, 0f);
      // The piece color is switched for members of team W.
      mCardThumb_mc.UpdatePieceColor (ranking.Team == BWMatchTeam.W);
      // Frame 3 marks the player's own row; other rows use the team's enum value as the frame.
      mBase_mc.gotoAndStop (isSelf ? 3 : (int)ranking.Team);
      UpdateUsernameStatus (ranking);
      UpdateRanking (ranking);
      // Example: WinCnt 12 shows "12W".
      mPoint_mc.String = ranking.WinCnt.ToString() + "W";
    }

    public override void Destroy () {
      base.Destroy ();
    }

    protected override MovieClip CreateRankingBaseCell(){
      return LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_COMMON, "BWMatchRankingCell");
    }

    protected override MovieClip CreateIcon(){
      var icon = IconFactory.CreateWinTotal ();
      icon.x = 440;
      icon.y = 52;
      return icon;
    }
  }

}

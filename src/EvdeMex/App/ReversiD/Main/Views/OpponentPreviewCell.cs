/*
 * A UserCell variant built from the FRIEND asset's OpponentPreviewCell clip, showing username,
 * last play time, comment and battle history but no button. Update records the opponent and passes
 * it, together with isLastHighestClassId, to the base update. UpdateBattleHistory forwards win and
 * battle counts to the history view. The static constructor measures a throwaway instance to set
 * CELL_RECT.
 */
using System;
using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Views {
    public class OpponentPreviewCell : UserCell {

    public static readonly UnityEngine.Rect CELL_RECT;
    static OpponentPreviewCell () {
      var cell = new OpponentPreviewCell ();
      CELL_RECT = new UnityEngine.Rect (0f, 0f, cell.width, cell.height);
      cell.Destroy ();
    }

    public OpponentPreviewCell () : base () {
      // デフォルトコンストラクタ
    }

    /// <summary>
    /// 編成対面セル新規作成
    /// </summary>
    /// <param name="leaderCardCallback"></param>
    public OpponentPreviewCell (Action<ITableCell> leaderCardCallback) {
      // Assigned in the constructor body, after the implicit base constructor has already run.
      mLeaderCardCallback = leaderCardCallback;
    }

    public IPvPBattleOpponent Opponent { get; private set; }

    public override void Destroy () {
      Opponent = null;
      base.Destroy ();
    }

    /// <summary>
    /// UserCellアップデート
    /// </summary>
    /// <param name="opponent">対面情報</param>
    /// <param name="isLastHighestClassId">最終在籍クラスがいまの最高在籍クラスかどうか</param>
    public void Update (IPvPBattleOpponent opponent, bool isLastHighestClassId = true) {
      Opponent = opponent;
      base.Update (opponent, isLastHighestClassId);
    }

    public void UpdateBattleHistory (int wonCount, int battleCount) {
      mHistory_mc.Update (wonCount, battleCount);
    }

    protected override MovieClip CreateAsset () {
      return LinkageSWF.CreateMovieClip (LinkageSWF.FRIEND, "OpponentPreviewCell");
    }

    protected override void AddChildren () {
      AddAsset (CreateAsset ());
      AddUsernameStatus ();
      AddLastPlayTime ();
      // The comment spans the width of the asset, which has already been added when this line
      // runs.
      AddComment (this.width);
      AddHistory ();
    }
  }
}

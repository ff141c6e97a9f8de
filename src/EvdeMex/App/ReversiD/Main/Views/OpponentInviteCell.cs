/*
 * A UserCell variant built from the FRIEND asset's OpponentInviteCell clip, listing an opponent
 * who can be invited. It keeps the IPvPBattleOpponent given to Update and passes it to the base
 * update with true as the second argument. The static constructor measures a throwaway instance to
 * set CELL_RECT.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.events;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Views {
  public class OpponentInviteCell : UserCell {

    public static readonly Rect CELL_RECT;
    static OpponentInviteCell () {
      var cell = new OpponentInviteCell (null, null);
      CELL_RECT = new Rect (0f, 0f, cell.width, cell.height);
      cell.Destroy ();
    }

    public OpponentInviteCell (Action<ITableCell> leaderCardSelectedCallback, Action<ITableCell> selectedCallback) : base (leaderCardSelectedCallback, selectedCallback) {
    }

    public override void Destroy () {
      Opponent = null;
      base.Destroy ();
    }

    public IPvPBattleOpponent Opponent { get; private set; }

    public void Update (IPvPBattleOpponent opponent) {
      Opponent = opponent;
      base.Update (opponent, true);
    }

    /// <summary>
    /// Setting this only switches the button; reading it returns the base value, which this setter
    /// leaves unchanged.
    /// </summary>
    public override bool Enabled
    {
      get
      {
        return base.Enabled;
      }

      set
      {
        mButton.Enabled = value;
      }
    }

    protected override MovieClip CreateAsset () {
      return LinkageSWF.CreateMovieClip (LinkageSWF.FRIEND, "OpponentInviteCell");
    }

    /// <summary>
    /// Compared with the preview cell, this variant also calls AddButton and AddDisable, and limits
    /// the comment to a width of 450.
    /// </summary>
    protected override void AddChildren () {
      AddAsset(CreateAsset());
      AddUsernameStatus();
      AddLastPlayTime();
      AddComment(450);
      AddButton();
      AddDisable();
      AddHistory();
    }
  }
}

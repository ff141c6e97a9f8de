/*
 * Shows one card's power-up result: a tribe header taken from the name_mc clip, and a
 * PowerUpStatusCellBody wrapping body_mc whose base frame follows the card's tribe. The
 * constructor stores the card callback before AddChildren so the body receives it. Update sends
 * the card to the header and forwards every power-up figure unchanged to the body. ReloadThumb and
 * SetVisibleThumb are also passed straight to the body.
 */
using System;

using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

  /// <summary>
  /// 強化結果画面カード情報セル
  /// </summary>
  public class PowerUpStatusCell : AbstractCell {

    CardTribeCellHeader mHeader_mc;
    PowerUpStatusCellBody mStatusBody_mc;
    MovieClip mBody_mc;
    /// <summary>
    /// Given to the body, which calls it with the body itself and whether the touch was long.
    /// </summary>
    Action<ITableCell, bool> mCardCallback;

    // コンストラクタ
    public PowerUpStatusCell (Action<ITableCell, bool> cardCallback) {
      mCardCallback = cardCallback;
      AddChildren ();
    }

    /// <summary>
    /// The header reference is cleared after destruction; the body and mBody_mc references are
    /// kept.
    /// </summary>
    public override void Destroy () {
      mHeader_mc.Destroy ();
      mHeader_mc = null;
      mStatusBody_mc.Destroy ();
      mCardCallback = null;
      base.Destroy ();
    }

    /// <summary>
    /// ヘッダーとBodyを更新します.
    /// </summary>
    /// <param name="card">カード</param>
    /// <param name="needGold">Gold</param>
    /// <param name="obtainEXP">獲得経験値</param>
    /// <param name="expProgressAfter">次の経験値ゲージ</param>
    /// <param name="levelAfter">次のレベル</param>
    /// <param name="nextLevelEXPAfter">次レベルに必要な経験値</param>
    /// <param name="hpPlus">HP増加値</param>
    /// <param name="atkPlus">攻撃力増加値</param>
    public void Update (ImmutableCardModel card,
                        long needGold,
                        long obtainEXP,
                        float expProgressAfter,
                        int levelAfter,
                        long nextLevelEXPAfter,
                        double skillLevelUpRate,
                        double comboSkillLevelUpRate,
                        int hpPlus,
                        int atkPlus) {
      this.mHeader_mc.Update (card.Tribe, card);
      UpdateBody (card,
                  needGold,
                  obtainEXP,
                  expProgressAfter,
                  levelAfter,
                  nextLevelEXPAfter,
                  skillLevelUpRate,
                  comboSkillLevelUpRate,
                  hpPlus,
                  atkPlus);
    }

    public void ReloadThumb () {
      mStatusBody_mc.ReloadThumb ();
    }

    /// <summary>
    /// サムネイル(チップ)の表示/非表示.
    /// </summary>
    public void SetVisibleThumb (bool state) {
      mStatusBody_mc.SetVisibleThumb (state);
    }

    /// <summary>
    /// 子要素を追加します.
    /// </summary>
    void AddChildren () {
      MovieClip asset = LinkageSWF.CreateMovieClip (LinkageSWF.CARD_TRIBE_CELL, "PowerUpCellWithName");
      // Stops every nested clip so no timeline plays before frames are chosen.
      asset.stopAll ();
      AddAsset (asset);
      mHeader_mc = new CardTribeCellHeader (mAsset_mc.AsMovieClip ("name_mc"));
      // Index 0 puts the header below every other child of the asset.
      mAsset_mc.addChildAt (mHeader_mc, 0);
      AddBody ();
    }

    void AddBody () {
      mBody_mc = mAsset_mc.AsMovieClip ("body_mc");
      // mCardCallback must already be set at this point, because the body keeps the value it
      // receives here.
      mStatusBody_mc = new PowerUpStatusCellBody (mBody_mc, this.mCardCallback);
      mAsset_mc.addChild (mStatusBody_mc);
    }

    void UpdateBody (ImmutableCardModel card,
                     long needGold,
                     long obtainEXP,
                     float expProgressAfter,
                     int levelAfter,
                     long nextLevelEXPAfter,
                     double skillLevelUpRate,
                     double comboSkillLevelUpRate,
                     int hpPlus,
                     int atkPlus) {
      SetBodyColor (card.Tribe);
      mStatusBody_mc.Update (card,
                             needGold,
                             obtainEXP,
                             expProgressAfter,
                             levelAfter,
                             nextLevelEXPAfter,
                             skillLevelUpRate,
                             comboSkillLevelUpRate,
                             hpPlus,
                             atkPlus);
    }

    void SetBodyColor (Tribe tribe) {
      MovieClip frame = mBody_mc.AsMovieClip ("base_mc");
      // The tribe's enum value is used directly as the frame number.
      frame.gotoAndStop ((int)tribe);
    }
  }
}

/*
 * Lays out the power-up figures for the main card cell. Each override calls its base method to
 * create the text, then sets size 38 and a position inside the asset. The thumbnail override
 * builds a CardThumbnail whose tap reports this body and whether the touch was long. The
 * constructor wraps the given asset before AddChildren so the texts have a parent.
 */
using System;

using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {
  public class PowerUpStatusCellBody : AbstractPowerUpStatusCellBody {
    Action<ITableCell, bool> mCardCallback;

    public PowerUpStatusCellBody (MovieClip asset, Action<ITableCell, bool> cardCallback): base () {
      mCardCallback = cardCallback;
      AddAsset(asset);
      AddChildren ();
    }

    // Upgradeの値
    protected override void AddObtainExp () {
      base.AddObtainExp ();
      mObtainExp_txt.Size = 38;
      mObtainExp_txt.x = 914;
      mObtainExp_txt.y = 31;
    }

    // Exp
    protected override void AddNextLevelExp () {
      // The next-level EXP and next-level texts share one position.
      base.AddNextLevelExp ();
      mNextLevelExp_txt.Size = 38;
      mNextLevelExp_txt.x = 668;
      mNextLevelExp_txt.y = -4;
    }

    // Lv
    protected override void AddNextLevel () {
      base.AddNextLevel ();
      mNextLevel_txt.Size = 38;
      mNextLevel_txt.x = 668;
      mNextLevel_txt.y = -4;
    }

    // [Gold]
    protected override void AddRequiredGold () {
      base.AddRequiredGold ();
      mRequiredGold_txt.Size = 38;
      mRequiredGold_txt.x = 914;
      mRequiredGold_txt.y = 227;
    }

    // Sp
    protected override void AddSkillLevelUp () {
      base.AddSkillLevelUp ();
      mSkillLvUp_txt.Size = 38;
      mSkillLvUp_txt.x = 592;
      mSkillLvUp_txt.y = 143;
    }

    // Combo SP
    protected override void AddComboSkillLevelUp () {
      base.AddComboSkillLevelUp ();
      mComboSkillLvUp_txt.Size = 38;
      mComboSkillLvUp_txt.x = 592;
      mComboSkillLvUp_txt.y = 183;
    }

    // HP+
    protected override void AddHPPlus () {
      base.AddHPPlus ();
      mHPPlus_txt.Size = 38;
      mHPPlus_txt.x = 914;
      mHPPlus_txt.y = 143;
    }

    // ATK+
    protected override void AddATKPlus () {
      base.AddATKPlus ();
      mATKPlus_txt.Size = 38;
      mATKPlus_txt.x = 914;
      mATKPlus_txt.y = 183;
    }

    protected override void AddCardThumbnail () {
      // The null check lets the body be built without a callback; the field is read at tap time.
      mThumb_mc = CardThumbnail.Create (sender => {
        if (this.mCardCallback != null) {
          mCardCallback (this, sender.IsLongTouch);
        }
      }, true, false);
      mThumb_mc.x = 36;
      mThumb_mc.y = 6;
      mAsset_mc.addChild (mThumb_mc);
    }
  }
}

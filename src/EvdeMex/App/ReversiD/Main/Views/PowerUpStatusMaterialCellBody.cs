/*
 * Uses the same layout scheme as PowerUpStatusCellBody for a material card, with size 36 texts at
 * other positions and a thumbnail scaled to 0.74. Its callback takes no arguments, so a tap only
 * signals that the thumbnail was touched. The asset is wrapped before AddChildren so the texts
 * have a parent.
 */
using System;

using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {
  public class PowerUpStatusMaterialCellBody : AbstractPowerUpStatusCellBody {
    Action mCardCallback;

    public PowerUpStatusMaterialCellBody (MovieClip asset, Action cardCallback) : base () {
      mCardCallback = cardCallback;
      AddAsset (asset);
      AddChildren ();
    }

    // Upgradeの値
    protected override void AddObtainExp () {
      base.AddObtainExp ();
      mObtainExp_txt.Size = 36;
      mObtainExp_txt.x = 660;
      mObtainExp_txt.y = -40;
    }

    // Exp
    protected override void AddNextLevelExp () {
      base.AddNextLevelExp ();
      mNextLevelExp_txt.Size = 36;
      mNextLevelExp_txt.x = 450;
      mNextLevelExp_txt.y = 1;
    }

    // Lv
    protected override void AddNextLevel () {
      base.AddNextLevel ();
      // Same x as the next-level EXP text but 4 units lower (5 against 1).
      mNextLevel_txt.Size = 36;
      mNextLevel_txt.x = 450;
      mNextLevel_txt.y = 5;
    }

    // [Gold]
    protected override void AddRequiredGold () {
      base.AddRequiredGold ();
      mRequiredGold_txt.Size = 36;
      mRequiredGold_txt.x = 660;
      mRequiredGold_txt.y = 130;
    }

    // Sp
    protected override void AddSkillLevelUp () {
      base.AddSkillLevelUp ();
      mSkillLvUp_txt.Size = 36;
      mSkillLvUp_txt.x = 447;
      mSkillLvUp_txt.y = 52;
    }

    // Combo SP
    protected override void AddComboSkillLevelUp () {
      base.AddComboSkillLevelUp ();
      mComboSkillLvUp_txt.Size = 36;
      mComboSkillLvUp_txt.x = 447;
      mComboSkillLvUp_txt.y = 90;
    }

    // HP+
    protected override void AddHPPlus () {
      base.AddHPPlus ();
      mHPPlus_txt.Size = 36;
      mHPPlus_txt.x = 660;
      mHPPlus_txt.y = 52;
    }

    // ATK+
    protected override void AddATKPlus () {
      base.AddATKPlus ();
      mATKPlus_txt.Size = 36;
      mATKPlus_txt.x = 660;
      mATKPlus_txt.y = 90;
    }

    protected override void AddCardThumbnail () {
      mThumb_mc = CardThumbnail.Create (sender => {
        if (mCardCallback != null) {
          mCardCallback ();
        }
      }, true, false);
      mThumb_mc.x = 49;
      mThumb_mc.y = -50;
      // Scaling after positioning keeps the thumbnail's top-left at 49, -50.
      Scale (mThumb_mc, 0.74f);
      mAsset_mc.addChild (mThumb_mc);
    }
  }
}

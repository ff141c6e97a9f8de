/*
 * Displays one mission row with a description, a progress bar and count, a reward thumbnail, an
 * optional timed footer, status badges, a notification icon and two buttons. The constructor
 * builds every child once from the MISSION asset. Update can then refresh the same cell many times
 * from an IMission, choosing the mission button frame and the badges from the mission's status.
 * Text fields are borrowed from TTFCache and handed back in Destroy. The clear, complete and new
 * markers are created on first use and afterwards only shown or hidden.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Caches;

namespace EvdeMex.App.ReversiD.Main.Views {

  /// <summary>
  /// ミッション画面 セル
  /// </summary>
  public class MissionCell : AbstractCell {

    public static readonly Rect CELL_RECT;
    public static readonly Rect CELL_RECT_WITHOUT_FOOTER;
    /// <summary>
    /// Builds a cell with null callbacks only to read its size, once with the footer shown and once
    /// with it hidden, then destroys it; the callbacks are only read when a button is tapped.
    /// </summary>
    static MissionCell () {
      var cell = new MissionCell (null, null, null);
      CELL_RECT = new Rect (0f, 0f, cell.width, cell.height);
      cell.mFooter_mc.visible = false;
      CELL_RECT_WITHOUT_FOOTER = new Rect (0f, 0f, cell.width, cell.height);
      cell.Destroy ();
    }

    /// <summary>
    /// Stored by Update; when false the cell is tinted gray, the mission button is forced to frame
    /// 1 and the new icon is hidden.
    /// </summary>
    bool mSelectable = true;

    Action<ITableCell> mCardCallback;
    Action<ITableCell> mChangeCallback;

    UIShiftDownButton mChangeButton;
    UIShiftDownButton mMissionButton;

    MovieClip mFooter_mc;
    MovieClip mProgressBar_mc;
    RewardThumbnail mReward_mc;

    MovieClip mChange_btn;
    MovieClip mMission_btn;

    MovieClip mClear_mc;
    MovieClip mComplete_mc;
    NewIcon mNew_mc;

    UnityTTFBitmapTextField mDesc_txt;
    UnityTTFBitmapTextField mRestTime_txt;
    UnityTTFBitmapTextField mDuration_txt;
    protected BitmapFontDisplay mProgress_txt;
    NotificationIconView mNotificationIconView;
    public IMission Mission { get; private set; }

    /// <summary>
    /// 破棄します.
    /// </summary>
    public override void Destroy () {
      // Text fields go back to TTFCache and owned views are destroyed before removeAllChildren
      // detaches the rest; RemoveNew(true) destroys the new icon instead of only hiding it.
      RemoveProgress ();
      RemoveReward ();
      RemoveDescription ();
      RemoveDuration ();
      RemoveRestTime ();
      RemoveNew (true);
      mNotificationIconView.Destroy ();
      DestroyButtons ();
      removeAllChildren ();
      base.Destroy ();
    }

    public MissionCell (Action<ITableCell> selecteCallback, Action<ITableCell> cardSelectCallback, Action<ITableCell> changeSelectCallback) : base (selecteCallback) {
      mCardCallback = cardSelectCallback;
      mChangeCallback = changeSelectCallback;
      AddChildren ();
    }

    /// <summary>
    /// 各状態をアップデートします.
    /// </summary>
    /// <param name="now"></param>
    /// <param name="isSelectable"></param>
    /// <param name="isChangeable"></param>
    /// <param name="mission"></param>
    public void Update (double now, bool isSelectable, bool isChangeable, IMission mission) {
      this.Mission = mission;
      this.mSelectable = isSelectable;
      mDesc_txt.text = Mission.Description;
      // Multiplying by 1f forces float division. Example: Count 3 and ClearCount 5 give 0.6; Count
      // 7 gives 1.4, which is clamped to a full bar while the text still reads 7/5.
      var progressRate = Mission.Count * 1f / Mission.ClearCount;
      mProgressBar_mc.scaleX = Mathf.Min (1f, progressRate);
      mProgress_txt.String = Mission.Count + "/" + Mission.ClearCount;
      mReward_mc.Update (Mission.Reward);

      // Set before the status switch so ShowInvalidStatus can still hide the change button for an
      // unknown status.
      mChange_btn.visible = isChangeable;
      // Only a positive ToTime shows the footer; otherwise its rest time and duration texts are
      // left unchanged.
      mFooter_mc.visible = Mission.ToTime > 0d;
      if (mFooter_mc.visible) {
        mRestTime_txt.text = DateTimeUtils.RestTime (now, Mission.ToTime, false);
        mDuration_txt.text = DateTimeUtils.CreateDurationText (Mission.ToTime, "開放時間");
      }
      mNotificationIconView.Update(Mission.NotificationEnabled);


      // Frame 2 is used for a progressing mission with a link, frame 3 for achieved, and frame 1
      // for complete, invalid or progress without a link.
      switch (mission.Status) {
        case MissionStatus.PROGRESS:
          ShowProgressStatus ();
          break;
        case MissionStatus.ACHIEVE:
          ShowAchieveStatus ();
          break;
        case MissionStatus.COMPLETE:
          ShowCompleteStatus ();
          break;
        default:
          ShowInvalidStatus ();
          break;
      }
      mAsset_mc.colorTransform = mSelectable ? Color.white : Color.gray;
      // An unselectable cell overrides the status frame with frame 1, so the Enabled check that
      // follows turns the button off.
      if (!mSelectable) {
        mMission_btn.gotoAndStop(1);
      }
      // Frame 1 is the disabled look; any other frame leaves the button active.
      mMissionButton.Enabled = mMission_btn.currentFrame != 1;
      // The new icon is only hidden here, so a later Update can show it again.
      if (mSelectable && mission.IsNew) {
        AddNew();
      } else {
        RemoveNew();
      }
    }

    /// <summary>
    /// The asset must be added before InitReferences looks up its named clips, and the footer and
    /// progress bar must be found before the texts are placed against them.
    /// </summary>
    void AddChildren () {
      AddAsset (LinkageSWF.CreateMovieClip (LinkageSWF.MISSION, "MissionCell"));
      InitReferences ();
      InitButtons ();

      AddProgress ();
      AddReward ();
      AddDescription ();
      AddRestTime ();
      AddNotificationIcon ();
      AddDuration ();
    }

    void ShowProgressStatus () {
      mMission_btn.gotoAndStop (2);
      RemoveClear ();
      RemoveComplete ();
      // A progressing mission with no link, or one flagged IsCompleteMission, falls back to frame
      // 1, which leaves the mission button disabled.
      if (Mission.Link == null || Mission.IsCompleteMission) {
        mMission_btn.gotoAndStop (1);
      }
    }

    void ShowAchieveStatus () {
      mMission_btn.gotoAndStop (3);
      AddClear ();
      RemoveComplete ();
    }

    void ShowCompleteStatus () {
      mMission_btn.gotoAndStop (1);
      AddComplete ();
      AddClear ();
    }

    void ShowInvalidStatus () {
      mMission_btn.gotoAndStop (1);
      RemoveClear ();
      RemoveComplete ();
      mChange_btn.visible = false;
    }

    void InitReferences () {
      mFooter_mc = mAsset_mc.AsMovieClip ("footer_mc");
      mProgressBar_mc = mAsset_mc.AsMovieClip ("progressBar_mc");
      mChange_btn = mAsset_mc.AsMovieClip ("change_btn");
      mMission_btn = mAsset_mc.AsMovieClip ("mission_btn");
      // Stopped so the clip stays on the frame chosen by the Show*Status methods.
      mMission_btn.stop ();
    }

    void InitButtons () {
      mChangeButton = new UIShiftDownButton (mChange_btn, sender => mChangeCallback (this));
      mMissionButton = new UIShiftDownButton (mMission_btn, sender => this.SelectPositive ());
      // A disabled mission button is not tinted; its frame 1 artwork shows the state instead.
      mMissionButton.DisabledColor = Color.white;
    }

    void DestroyButtons () {
      if (mChangeButton != null) {
        mChangeButton.Destroy ();
        mChangeButton = null;
      }
      if (mMissionButton != null) {
        mMissionButton.Destroy ();
        mMissionButton = null;
      }
    }

    void AddReward () {
      mReward_mc = new RewardThumbnail (true, false, false, () => mCardCallback (this));
      mReward_mc.x = 48;
      mReward_mc.y = 0;
      mAsset_mc.addChild (mReward_mc);
    }

    void RemoveReward () {
      if (mReward_mc != null) {
        mReward_mc.Destroy ();
        mAsset_mc.removeChild (mReward_mc);
        mReward_mc = null;
      }
    }

    void AddProgress () {
      mProgress_txt = BitmapFontDisplay.Create (LinkageSWF.COMMON_SKILL_ICON, NumberStyle.WHITE84B, Align.CENTER, 1.0f);
      mAsset_mc.addChild (mProgress_txt);
      // Centers the count over the bar using the bar's width at creation, before Update rescales
      // it, and raises it 5 units above the bar.
      mProgress_txt.x = mProgressBar_mc.x + mProgressBar_mc.width * 0.5f;
      mProgress_txt.y = mProgressBar_mc.y - 5;
      mProgress_txt.Size = 40;
    }

    void RemoveProgress () {
      if (mProgress_txt != null) {
        mProgress_txt.Destroy ();
        mProgress_txt = null;
      }
    }

    void AddClear () {
      // Created once and then only toggled, so repeated Updates reuse one clip.
      if (mClear_mc == null) {
        mClear_mc = LinkageSWF.CreateMovieClip (LinkageSWF.MISSION, "MissionCell_StatusCleared");
        mAsset_mc.addChild (mClear_mc);
        mClear_mc.x = 488;
        mClear_mc.y = 95;
      }
      mClear_mc.visible = true;
    }

    void RemoveClear () {
      if (mClear_mc == null) {
        return;
      }
      mClear_mc.visible = false;
    }

    void AddComplete () {
      if (mComplete_mc == null) {
        mComplete_mc = LinkageSWF.CreateMovieClip (LinkageSWF.MISSION, "MissionCell_StatusComplete");
        // Added to the cell itself rather than to mAsset_mc, unlike the clear badge.
        addChild (mComplete_mc);
        mComplete_mc.x = 782;
        mComplete_mc.y = 119;
      }
      mComplete_mc.visible = true;
    }

    void RemoveComplete () {
      if (mComplete_mc == null) {
        return;
      }
      mComplete_mc.visible = false;
    }

    void AddNew () {
      if (mNew_mc == null) {
        mNew_mc = new NewIcon (NewIconType.CELL, true);
        mAsset_mc.addChild (mNew_mc);
        Scale (mNew_mc, 0.8f);
        mNew_mc.x = 665;
        mNew_mc.y = -5;
      }
      mNew_mc.visible = true;
    }

    /// <summary>
    /// isDestroy is true only from Destroy; other calls just hide the icon for reuse.
    /// </summary>
    void RemoveNew (bool isDestroy = false) {
      if (mNew_mc == null) {
        return;
      }
      mNew_mc.visible = false;
      if (isDestroy) {
        mNew_mc.Destroy ();
        mNew_mc = null;
      }
    }

    void AddDescription () {
      if (mDesc_txt != null) {
        // 一度生成したらずっと使いまわす
        return;
      }
      TextFormat textFormat = null;
      // A format is built only when the cache holds nothing for this key; otherwise Get is called
      // with a null format.
      if (TTFCache.Empty (TTFCacheKey.MISSION_CELL)) {
        textFormat = ReversidText.CreateFormat (ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_DARK, 30, TextFieldAlign.LEFT, true, 1.25f);
      }
      mDesc_txt = TTFCache.Get (TTFCacheKey.MISSION_CELL, textFormat);
    
      mAsset_mc.addChild (mDesc_txt);
      mDesc_txt.width = 461;
      mDesc_txt.height = 250;
      mDesc_txt.x = 265;
      mDesc_txt.y = 24;
    }

    void RemoveDescription () {
      if (mDesc_txt == null) {
        return;
      }
      mAsset_mc.removeChild (mDesc_txt);
      // Returns the field to TTFCache so a later AddDescription can take it again.
      TTFCache.Cache (mDesc_txt);
      mDesc_txt = null;
    }

    void AddRestTime () {
      if (mRestTime_txt != null) {
        // 一度生成したらずっと使いまわす
        return;
      }
      mRestTime_txt = CreateRestTimeText ();
      // Moves the field 10 units left of where CreateRestTimeText placed it.
      mRestTime_txt.x -= 10;
      mRestTime_txt.y = 4;
      mFooter_mc.addChild (mRestTime_txt);
    }

    void RemoveRestTime () {
      if (mRestTime_txt == null) {
        return;
      }
      TTFCache.Cache (mRestTime_txt);
      mFooter_mc.removeChild (mRestTime_txt);
      mRestTime_txt = null;
    }

    void AddDuration () {
      if (mDuration_txt != null) {
        return;
      }
      mDuration_txt = CreateMessageText (ReversidText.COLOR_BROWN_ULTRA_LIGHT);
      mDuration_txt.y = 4;
      mFooter_mc.addChild (mDuration_txt);
    }

    void RemoveDuration () {
      if (mDuration_txt == null) {
        return;
      }
      TTFCache.Cache (mDuration_txt);
      mFooter_mc.removeChild (mDuration_txt);
      mDuration_txt = null;
    }

    void AddNotificationIcon ()
    {
      mNotificationIconView = new NotificationIconView ();
      mAsset_mc.addChild (mNotificationIconView);
      mNotificationIconView.x = 10;
      mNotificationIconView.y = -15;
    }
  }
}

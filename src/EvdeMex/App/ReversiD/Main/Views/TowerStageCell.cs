/*
 * Displays one tower stage as a table row: the constructor stores the callbacks and builds every
 * child clip from the tower SWF linkage, Update(IBattleStage) fills them in, and Destroy releases
 * them. Most children hang off mCell_mc, the linked "TowerCell" clip, or off its body clip
 * mBase_mc. Update ends with Layout, which depends on the rule label's new width. The animation
 * methods return tweeners so callers can chain them. The floor number displays are not built in
 * AddChildren; Update recreates them on each call.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;
using pumpkin.tweener;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class TowerStageCell : AbstractCell
    {
        //=================================
        // MARK: - Properties
        //=================================
        private Action<TowerStageCell> mCardSelectCallback;
        private Action<TowerStageCell> mFriendsSelectCallback;
        private TowerCellFocusFrame mFocusFrame_mc;
        private MovieClip mBase_mc;
        private MovieClip mFloor_mc;
        private MovieClip mCompleted_mc;
        private MovieClip mYou_mc;
        private MovieClip mClearIcon_mc;
        private MovieClip mFriend_couter_mc;
        private MovieClip mCell_mc;
        private UIButton mCellButton;
        private UIButton mFriendButton;
        private RewardThumbnail mRewardThumb_mc;
        private pumpkin.swf.UnityTTFBitmapTextField mStage_txt;
        private BitmapFontDisplay mLayorNum_mc;
        private BitmapFontDisplay mLayorNumShadow_mc;
        private BitmapFontDisplay mClearedFriendCount_mc;
        private RuleLabelView mRuleLabelView_mc;
        private NotificationIconView mNotificationIconView;
        //=================================
        // MARK: - Accessors
        //=================================
        public bool Updated { get; private set; }
        //=================================
        // MARK: - Constructors
        //=================================
        public TowerStageCell()
            : this(null, null, null)
        {
        }
        public TowerStageCell(Action<TowerStageCell> cardSelectCallback, Action<ITableCell> selectCellCallback, Action<TowerStageCell> friendsSelectCallback)
            : base(selectCellCallback)
        {
            // These callbacks are stored before AddChildren runs, because the button and thumbnail
            // lambdas built there call them later.
            mCardSelectCallback = cardSelectCallback;
            mFriendsSelectCallback = friendsSelectCallback;

            AddChildren();
        }
        //=================================
        // MARK: - Public Methods
        //=================================
        public override void Destroy()
        {
            // Each child is released before base.Destroy. The stage text field goes back to
            // TTFCache rather than being destroyed.
            RemoveRewardThumb();
            RemoveStageName();
            RemoveClearedFriendCount();
            RemoveLayorNumber();
            RemoveFocusFrame();
            RemoveRuleLabel();
            RemoveNotificationIcon();
            base.Destroy();
        }

        public override Rect GetRect()
        {
            // The height is fixed at 210 whatever the content. The width follows the body clip.
            return new Rect(0, 0, mBase_mc.width, 210);
        }

        public void Update(IBattleStage stage)
        {
            Updated = true;

            bool cleared = (stage.Flag == BattleFlag.CLEARED);
            // This is a frame number for gotoAndStop, where frames count from 1: frame 2 is the
            // boss floor and frame 1 the normal floor.
            int layorNum = stage.IsBoss ? 2 : 1;

            SetClearDisplay(cleared);
            mCompleted_mc.visible = cleared;

            mStage_txt.text = stage.Name;
            mFloor_mc.gotoAndStop(layorNum);
            mYou_mc.visible = (stage.Flag == BattleFlag.YOU);

            mClearedFriendCount_mc.Num = stage.ClearFriendsCount;

            // Only card rewards keep the thumbnail button enabled, so mCardSelectCallback is
            // reached only for cards.
            mRewardThumb_mc.Update(stage.Reward);
            if (mRewardThumb_mc.Reward.Type != ReversiD.Common.Essentials.RewardType.CARD)
            {
                mRewardThumb_mc.ButtonEnabled = false;
            }

            NumberStyle numberStyle = stage.IsBoss ? NumberStyle.YELLOW100 : NumberStyle.ORANGE100;
            // The number style depends on IsBoss, so both number displays are destroyed and
            // rebuilt in the new colour on every update.
            RemoveLayorNumber();
            AddLayorNumber(numberStyle);
            // This pads to two digits: No 7 gives "07" and No 12 gives "12".
            string stageNo = stage.No < 10 ? "0" + stage.No : stage.No.ToString();
            // The shadow and the main number share one string so they stay aligned.
            mLayorNum_mc.String = mLayorNumShadow_mc.String = stageNo;

            mRuleLabelView_mc.Update(stage.EntryRule, stage.DeckRule, stage.IsRetryEnable);

            mNotificationIconView.Update(stage.NotificationEnabled);

            // This runs last because Layout positions the rule label by the width it has after its
            // Update.
            Layout();
        }

        public void SetClearDisplay(bool cleared)
        {
            mCompleted_mc.visible = cleared;
            mClearIcon_mc.visible = cleared;
            // Cleared cells are tinted with the button disabled colour. Other cells go back to
            // white.
            mCell_mc.colorTransform = cleared ? UIButton.DISABLED_COLOR : Color.white;
        }

        public TweenerObj StartClearAnimation(Action completeCallback)
        {
            // The badge starts at 1.8 scale and is shown at once, then bounces down to 1 over 0.3
            // seconds.
            Scale(mCompleted_mc, 1.8f);
            SetClearDisplay(true);
            AudioManager.PlayAudioEvent("sfx_sys064_s");
            
            // completeCallback may be null; it is invoked only when set.
            return ScaleTo(mCompleted_mc, 1, 0.3f, 0, false, "easeOutBounce")
                .OnComplete(() => { completeCallback?.Invoke(); });
        }

        public TweenerObj StartFocusInAnimation(float time)
        {
            mFocusFrame_mc.visible = true;
            // When time is 0 the focus happens instantly, with no sound and no bounce.
            if (time > 0)
            {
                AudioManager.PlayAudioEvent("sfx_sys065_s");
            }

            mFocusFrame_mc.FocusIn(time);

            // The target is the cell's current x and y, so this tween moves nothing. It supplies
            // the returned handle and the OnStart hook, and its timing uses 0 and time in the
            // opposite order from Move.
            return MoveTo(this, x, y, 0, time, false, "easeOutExpo")
                .OnStart(() =>
                {
                    if (time > 0)
                    {
                        // The inner clip jumps up 10 and bounces back to its saved y over 0.3
                        // seconds, leaving the cell itself still.
                        float tmpY = mCell_mc.y;
                        mCell_mc.y -= 10;
                        MoveTo(mCell_mc, mCell_mc.x, tmpY, 0.3f, 0, true, "easeOutBounce");
                    }
                });
        }

        public TweenerObj Move(TowerStageCell cell, float toX, float toY, float time)
        {
            // The move is vertical only: the given cell keeps its current x.
            return MoveTo(cell, cell.x, toY, time, 0, false, "easeOutExpo");
        }

        //=================================
        // MARK: - Protected Methods
        //=================================
        protected override void Layout()
        {
            base.Layout();
            // This right-aligns the label with a 26 margin. For example, a cell width of 900 and a
            // label width of 200 give x = 674.
            mRuleLabelView_mc.x = mCell_mc.width - mRuleLabelView_mc.width - 26;
        }

        //=================================
        // MARK: - Private Methods
        //=================================
        private void AddChildren()
        {
            AddAsset();

            mCell_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TOWER, "TowerCell");
            // mCell_mc sits under mAsset_mc, which AddAsset in the base class prepares.
            mAsset_mc.addChild(mCell_mc);

            mBase_mc = mCell_mc.AsMovieClip("body_mc");

            mCompleted_mc = mCell_mc.AsMovieClip("completed_mc");
            mCompleted_mc.mouseEnabled = false;
            // The badge is reparented onto mAsset_mc, above the cell and outside mCell_mc, whose
            // colorTransform SetClearDisplay changes.
            mAsset_mc.addChild(mCompleted_mc);
            mCompleted_mc.visible = false;

            mFriend_couter_mc = mBase_mc.AsMovieClip("friend_couter_mc");
            // The friend counter is lifted from the body into mCell_mc, where it carries its own
            // button.
            mCell_mc.addChild(mFriend_couter_mc);

            // This needs mBase_mc, which is set above.
            AddChallangeableIcon();

            mFloor_mc = mBase_mc.AsMovieClip("layer_mc");
            // The floor clip stays stopped until Update picks a frame.
            mFloor_mc.stop();

            // These helpers rely on mCell_mc, mBase_mc, mFriend_couter_mc and mFloor_mc, which are
            // all set above.
            AddRewardThumb();
            AddStageName();
            AddClearedFriendCount();
            InitCellButton();
            InitFriendButton();
            AddFocusFrame();
            AddRuleLabel();
            AddNotificationIcon();
        }

        private void InitCellButton()
        {
            // Without the inherited positive callback no cell button is created, so the body is
            // not clickable.
            if (mPositiveCallback == null)
            {
                return;
            }

            mCellButton = new UIButton(mBase_mc, (sender) => { SelectPositive(); });
            // The body keeps its white colour even when the button is disabled.
            mCellButton.EnabledFrame = false;
            mCellButton.DisabledColor = Color.white;
        }

        private void InitFriendButton()
        {
            // The friend callback is invoked without a null check when the counter is tapped.
            mFriendButton = new UIButton(mFriend_couter_mc, (sender) => { mFriendsSelectCallback(this); });
            mFriendButton.EnabledFrame = true;
        }

        private void AddFocusFrame()
        {
            // The frame wraps two clips from the body, one above and one below. It stays hidden
            // until StartFocusInAnimation.
            mFocusFrame_mc = new TowerCellFocusFrame(
              mBase_mc.AsMovieClip("focus_frame_top_mc"),
              mBase_mc.AsMovieClip("focus_frame_bottom_mc"));
            mFocusFrame_mc.visible = false;
        }

        private void RemoveFocusFrame()
        {
            if (mFocusFrame_mc != null)
            {
                mFocusFrame_mc.Destroy();
                mFocusFrame_mc = null;
            }
        }
        
        private void AddRewardThumb()
        {
            // The thumbnail sits at 690,8 at 0.83 scale. A tap reports this cell to the card
            // callback.
            mRewardThumb_mc = new RewardThumbnail(true, true, false, () => { mCardSelectCallback(this); });
            mRewardThumb_mc.scaleX = mRewardThumb_mc.scaleY = 0.83f;
            mRewardThumb_mc.x = 690;
            mRewardThumb_mc.y = 8;

            mCell_mc.addChild(mRewardThumb_mc);
        }

        private void RemoveRewardThumb()
        {
            if (mRewardThumb_mc != null)
            {
                mRewardThumb_mc.Destroy();
                mRewardThumb_mc = null;
            }
        }

        private void AddStageName()
        {
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.CLLOR_YELLOW_SATURATION_LIGHT, 42, TextFieldAlign.LEFT, false, 1.2f);
            // The text field is borrowed from TTFCache and returned through TTFCache.Cache in
            // RemoveStageName.
            mStage_txt = TTFCache.Get(TTFCacheKey.COMMON, format);
            // This uses the cell's own width at construction time.
            mStage_txt.width = width;
            mStage_txt.x = 210;
            mStage_txt.y = 70;
            mBase_mc.addChild(mStage_txt);
        }

        private void RemoveStageName()
        {
            if (mStage_txt != null)
            {
                TTFCache.Cache(mStage_txt);
                mStage_txt = null;
            }
        }

        private void AddChallangeableIcon()
        {
            mYou_mc = mBase_mc.AsMovieClip("you_mc");
            mYou_mc.visible = false;

            mClearIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Cleared");
            mClearIcon_mc.visible = false;
            mClearIcon_mc.x = 170;
            mClearIcon_mc.y = -10;
            mBase_mc.addChild(mClearIcon_mc);
        }

        private void AddClearedFriendCount()
        {
            // The count is right-aligned, so a growing number extends leftward from x = 75.
            mClearedFriendCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS,NumberStyle.MIDDLEGREEN100, Align.RIGHT);
            mClearedFriendCount_mc.Size = 40;
            mClearedFriendCount_mc.x = 75;
            mClearedFriendCount_mc.y = 83;
            mFriend_couter_mc.addChild(mClearedFriendCount_mc);
        }

        private void RemoveClearedFriendCount()
        {
            if (mClearedFriendCount_mc != null)
            {
                mClearedFriendCount_mc.Destroy();
                mClearedFriendCount_mc = null;
            }
        }

        private void AddLayorNumber(NumberStyle style)
        {
            // The shadow is added to the floor clip first, so it draws beneath the coloured number
            // at the same position.
            mLayorNumShadow_mc = CreateBitmapFontDisplay(NumberStyle.BLACK100i, Align.CENTER, 80, 10);
            mLayorNum_mc = CreateBitmapFontDisplay(style, Align.CENTER, 80, 10);

            float x = 90;
            mLayorNumShadow_mc.x = mLayorNum_mc.x = x;

            float y = 54;
            mLayorNumShadow_mc.y = mLayorNum_mc.y = y;

            mFloor_mc.addChild(mLayorNumShadow_mc);
            mFloor_mc.addChild(mLayorNum_mc);
        }

        private BitmapFontDisplay CreateBitmapFontDisplay(NumberStyle style, Align aligin,float fontSize, float y)
        {
            float scale = 1;
            // The y set here is overwritten to 54 by AddLayorNumber.
            BitmapFontDisplay bitmapFontDisplay = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, aligin, scale);

            bitmapFontDisplay.y = y;
            bitmapFontDisplay.Size = fontSize;
            return bitmapFontDisplay;
        }

        private void RemoveLayorNumber()
        {
            // Both displays are null-checked, so this is safe before the first Update and on
            // repeated calls.
            if (mLayorNum_mc != null)
            {
                mLayorNum_mc.Destroy();
                mLayorNum_mc = null;
            }
            if (mLayorNumShadow_mc != null)
            {
                mLayorNumShadow_mc.Destroy();
                mLayorNumShadow_mc = null;
            }
        }

        private void AddRuleLabel()
        {
            mRuleLabelView_mc = new RuleLabelView();
            mCell_mc.addChild(mRuleLabelView_mc);
            mRuleLabelView_mc.y = -24;
        }

        private void RemoveRuleLabel()
        {
            if (mRuleLabelView_mc != null)
            {
                // The label is detached from mCell_mc before it is destroyed.
                mCell_mc.removeChild(mRuleLabelView_mc);
                mRuleLabelView_mc.Destroy();
                mRuleLabelView_mc = null;
            }
        }

        private void AddNotificationIcon()
        {
            mNotificationIconView = new NotificationIconView();
            mCell_mc.addChild(mNotificationIconView);
            mNotificationIconView.x = -20;
            mNotificationIconView.y = -25;
        }

        private void RemoveNotificationIcon()
        {
            // This is a no-op when the icon was never added or has already been removed.
            if (mNotificationIconView == null)
            {
                return;
            }

            mCell_mc.removeChild(mNotificationIconView);
            mNotificationIconView.Destroy();
            mNotificationIconView = null;
        }
    }
}

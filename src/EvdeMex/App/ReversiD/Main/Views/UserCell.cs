/*
 * Holds table cell views. UserCell shows one user: name and status, last-login text, rank,
 * comment, leader card thumbnail, new badge, win/battle history, and an optional helper panel. The
 * constructor builds the children, and Update fills them from an IUser, so the thumbnail exists
 * only after the first Update. Tapping the cell uses the base select callback, tapping the
 * thumbnail uses the leader-card callback, and helper cards use the helper callback, each
 * receiving this cell. UserPreviewCell hides the footer parts. ChannelButton keeps its new badge
 * in step with user data through an event subscription that Destroy removes.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Utils;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class UserCell : AbstractCell
	{
		/// <summary>
		/// Set by Update and cleared by Destroy.
		/// </summary>
		public IUser Friend { get; private set; }

		protected Action<ITableCell> mLeaderCardCallback;
		protected Action<ITableCell, ImmutableCardModel> mHelperCardCallback;
		protected UIShiftDownButton mButton;
		protected BitmapFontDisplay mRank_txt;
		protected CellUserCommentText mComment_txt;
		protected CellLastPlayTimeText mLastPlayTime_txt;
		protected CardThumbnail mThumb_mc;
		protected MovieClip mCell_btn;
		protected MovieClip mDisabled_mc;
		protected NewIcon mNewIcon_mc;
		protected BattleHistoryLabel mHistory_mc;
		protected FriendCellHelper mHelper_mc;
		UsernameStatusView mUsernameStatus_mc;

		public UserCell() : this(null, null, null)
		{
		}

		public UserCell(Action<ITableCell> leaderCardCallback, Action<ITableCell> selecteCallback, Action<ITableCell, ImmutableCardModel> helperCardCallback = null) : base(selecteCallback)
		{
			mLeaderCardCallback = leaderCardCallback;
			mHelperCardCallback = helperCardCallback;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			// The thumbnail and helper are released before base teardown because they are tracked
			// here rather than only as children.
			Friend = null;
			RemoveThumbnail();
			mUsernameStatus_mc.Destroy();
			mLastPlayTime_txt.Destroy();
			mComment_txt.Destroy();
			RemoveHelper();
			base.Destroy();
		}

		public virtual bool Enabled {
			get {
				return mButton.Enabled;
			}
			// Swaps the button art and the disabled overlay, so exactly one of the two is visible.
			set {
				mButton.Enabled = value;
				mCell_btn.visible = value;
				mDisabled_mc.visible = !value;
			}
		}

		public virtual void Update(IUser user, bool isLastHighestClassId = true)
		{
			Friend = user;

			// With isLastHighestClassId true, the last highest class is shown; otherwise the
			// current class-match class is shown.
			mUsernameStatus_mc.Update(Friend.CupTitleId,
					isLastHighestClassId ? user.LastHighestClassId : Friend.ClassMatchClassId,
					Friend.LastClassRankId,
					Friend.IsFriend,
					Friend.Username,
					Friend.IsOfficial,
					Friend.IsAmbassador
				);
			// Builds relative time from the API clock's current time and the last play time, then
			// appends a fixed login suffix.
			var loginText = DateTimeUtils.ViaTime(APIClock.Instance.Now, Friend.LastPlayTime) + "登入";
			mLastPlayTime_txt.Text = loginText;

			// A subclass can skip AddRank, so the rank display may be absent.
			if(mRank_txt != null) {
				mRank_txt.String = Friend.Rank + string.Empty;
			}

			mComment_txt.Text = Friend.UserComment;

			// The thumbnail is rebuilt on every Update, which lets a reused cell switch users.
			AddThumbnail(Friend.LeaderCard);

			if(Friend.IsNew) { // 新着
				AddNewIcon();
			} else {
				RemoveNewIcon();
			}

			mHistory_mc.Update(Friend.BattleWonCount, Friend.BattleCount);
			// Right-aligns the history at x 917; for example, a total width of 200 gives x 717.
			mHistory_mc.x = 917f - mHistory_mc.TotalWidth;

			if(mHelper_mc != null) {
				mHelper_mc.Update(Friend.Helper);
			}
		}

		protected virtual MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "FriendCell");
		}

		protected virtual void AddButton()
		{
			mCell_btn = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "btn");
			mButton = new UIShiftDownButton(mCell_btn, delegate(UIButton sender) {
				// Pressing the cell reports a positive selection through the base cell.
				SelectPositive();
			});
			mAsset_mc.addChild(mCell_btn);
		}

		protected virtual void AddChildren()
		{
			AddAsset(CreateAsset());
			AddUsernameStatus();
			AddLastPlayTime();
			AddRank();
			// The comment's maximum width is the cell width measured at this point, after the
			// asset and the earlier children were added.
			AddComment(width);
			AddButton();
			AddDisable();
			AddHistory();
			AddHelperIfExists();
		}

		protected void AddUsernameStatus()
		{
			mUsernameStatus_mc = new UsernameStatusView(UsernameStatusView.Style.CELL);
			mUsernameStatus_mc.x = 252;
			mUsernameStatus_mc.y = 24;
			mAsset_mc.addChild(mUsernameStatus_mc);
		}

		protected void AddRank()
		{
			mRank_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
			mRank_txt.Size = 44;
			mRank_txt.x = 466;
			mRank_txt.y = 96.666664f;
			mAsset_mc.addChild(mRank_txt);
		}

		protected void AddComment(float maxWidth)
		{
			mComment_txt = new CellUserCommentText(maxWidth, 100);
			mComment_txt.x = 50f;
			mComment_txt.y = 222f;

			mAsset_mc.addChild(mComment_txt);
		}

		protected void AddLastPlayTime()
		{
			mLastPlayTime_txt = new CellLastPlayTimeText(380);
			mLastPlayTime_txt.x = 547;
			mLastPlayTime_txt.y = 100f;
			mAsset_mc.addChild(mLastPlayTime_txt);
		}

		protected void AddThumbnail(ImmutableCardModel card)
		{
			// Any previous thumbnail is destroyed first, so repeated Updates never stack
			// thumbnails.
			RemoveThumbnail();
			mThumb_mc = CardThumbnail.Create(
				delegate(CardThumbnail sender) {
				if(mLeaderCardCallback != null) {
					mLeaderCardCallback(this);
				}
			});
			// Without a leader-card callback the thumbnail is locked, so it shows without acting
			// on taps.
			if(mLeaderCardCallback == null) {
				mThumb_mc.Lock();
			}
			mThumb_mc.Update(card, CardSort.LEVEL);
			// The thumbnail goes on the cell itself, not inside the asset, unlike the other
			// children.
			addChild(mThumb_mc);
			mThumb_mc.x = 48f;
			mThumb_mc.y = 3f;
		}

		protected void RemoveThumbnail()
		{
			if(mThumb_mc != null) {
				mThumb_mc.Destroy();
				removeChild(mThumb_mc);
				mThumb_mc = null;
			}
		}

		protected void AddNewIcon()
		{
			// The badge is created once and then only shown or hidden, so toggling across Updates
			// reuses the same object.
			if(mNewIcon_mc != null) {
				mNewIcon_mc.visible = true;
				return;
			}

			mNewIcon_mc = new NewIcon(NewIconType.CELL);
			mNewIcon_mc.x = 837;
			mNewIcon_mc.y = -6f;
			mAsset_mc.addChild(mNewIcon_mc);
		}

		protected void RemoveNewIcon()
		{
			if(mNewIcon_mc != null) {
				mNewIcon_mc.visible = false;
			}
		}

		protected void AddDisable()
		{
			mDisabled_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "disabled_mc");
			// The overlay clip may be missing from the asset; when present it starts hidden,
			// meaning the cell begins enabled.
			if(mDisabled_mc != null) {
				mDisabled_mc.visible = false;
			}
		}

		protected void AddHistory()
		{
			mHistory_mc = new BattleHistoryLabel();
			mAsset_mc.addChild(mHistory_mc);
			mHistory_mc.y = 152;
		}

		void AddHelperIfExists()
		{
			// A helper panel is built only if the asset layout has a helper_mc child. It is added
			// inside base_mc, which is why RemoveHelper detaches it through its parent.
			var assetOrNull = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "helper_mc");
			if(assetOrNull == null) {
				return;
			}

			var container = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");
			if(mHelperCardCallback == null) {
				mHelper_mc = new FriendCellHelper(assetOrNull, null);
			} else {
				// Wraps the callback so the handler also receives this cell.
				mHelper_mc = new FriendCellHelper(assetOrNull, delegate(ImmutableCardModel card) {
					mHelperCardCallback(this, card);
				});
			}
			container.addChild(mHelper_mc);
		}

		void RemoveHelper()
		{
			if(mHelper_mc == null) {
				return;
			}
			mHelper_mc.Destroy();
			mHelper_mc.parent.removeChild(mHelper_mc);
			mHelper_mc = null;
		}
	}

	public class UserPreviewCell : UserCell
	{
		public UserPreviewCell() : this(null)
		{
		}

		/// <summary>
		/// Passes no select callback; the footer button is hidden anyway.
		/// </summary>
		public UserPreviewCell(Action<ITableCell> leaderCardCallback) : base(leaderCardCallback, null)
		{
		}

		public void UpdateThumbnailPieceColor(bool toWhite)
		{
			mThumb_mc.UpdatePieceColor(toWhite);
		}

		protected override void AddChildren()
		{
			// Hides the footer after the base has built every child, so the hidden parts exist at
			// that point.
			base.AddChildren();
			HideFooter();
		}

		void HideFooter()
		{
			if(mCell_btn != null) {
				mCell_btn.visible = false;
			}
			if(mHelper_mc != null) {
				mHelper_mc.visible = false;
			}
			if(mDisabled_mc != null) {
				mDisabled_mc.visible = false;
			}
		}
	}

	public class ChannelButton : AppDisplayObjectContainer
	{
		Action mSelectCallback;
		UIShiftDownButton mButton;
		NewIcon mNewIcon_mc;

		public ChannelButton(Action selectCallback)
		{
			mSelectCallback = selectCallback;
			AddChildren();
			// Subscribes to user data updates so the badge follows the channel-update flag;
			// Destroy unsubscribes.
			UserManager.Instance.UpdateUserDataEvent += OnUpdateUserData;
			Layout();
		}

		public override void Destroy()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;

			if(mButton != null) {
				mButton.Destroy();
				mButton = null;
			}
			RemoveNewIcon();
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ChannelButton_S"));
			AddNewIconIfRequired();
			InitButton();
		}

		void InitButton()
		{
			mButton = new UIShiftDownButton(mAsset_mc, delegate (UIButton sender) {
				mSelectCallback();
			});
		}

		void AddNewIconIfRequired()
		{
			// When the flag is off, an existing badge is destroyed. When the flag is on and a
			// badge already exists, nothing changes, so repeated events never add duplicates.
			if(!UserManager.Instance.User.Summary.ReversiChannelUpdate) {
				RemoveNewIcon();
				return;
			}
			if(mNewIcon_mc != null) {
				return;
			}
			mNewIcon_mc = new NewIcon(NewIconType.TAB);
			mAsset_mc.addChild(mNewIcon_mc);
			mNewIcon_mc.y = 3;
			// Pins the badge to the asset's top-right corner, 3 units down.
			mNewIcon_mc.x = mAsset_mc.width - mNewIcon_mc.width;
		}

		void RemoveNewIcon()
		{
			if(mNewIcon_mc != null) {
				mNewIcon_mc.Destroy();
				mAsset_mc.removeChild(mNewIcon_mc);
				mNewIcon_mc = null;
			}
		}

		void OnUpdateUserData(object sender, Events.UserDataUpdateEventArgs args)
		{
			// A null button means Destroy has already run, so the handler unsubscribes itself and
			// stops.
			if(mButton == null) {
				UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;
				return;
			}
			AddNewIconIfRequired();
		}
	}
}

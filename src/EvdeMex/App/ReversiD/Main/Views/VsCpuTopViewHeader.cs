/*
 * Header of the CPU match top screen. It builds the quest button from the asset's "quest_btn" clip
 * and wraps it in a UIShiftDownButton that calls the quest callback on press. A frame is drawn
 * behind the button, with a height that depends on whether the button shows a bonus bar. Optional
 * badges are added to the button depending on a status bit and the notification flag. Update must
 * be called to advance the button's bonus message.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Views;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Caches;
	using EvdeMex.App.ReversiD.Main.Helpers;
	using EvdeMex.App.ReversiD.Models;
	using EvdeMex.App.ReversiD.UIControls;
	using EvdeMex.App.ReversiD.Views;
	using pumpkin.display;
	using pumpkin.swf;
	using pumpkin.text;
	using UnityEngine;
	public class VsCpuTopViewHeader : AbstractVsTopView
	{
		private System.Action mQuestCallback;
		private UIShiftDownButton mQuestButton;
		private VsCpuQuestButtonView mQuest_btn;
		private bool mQuestNotificationEnabled;

		public VsCpuTopViewHeader(ImmutableBonusListModel questBonusList, bool classmatchNotificationEnabled, System.Action questCallback)
		{
			// Stored before AddChildren, which reads this flag to decide on the notification icon.
			mQuestNotificationEnabled = classmatchNotificationEnabled;
			mQuestCallback = questCallback;
			AddChildren(questBonusList);
			Layout();

			// Registered after the children exist, since CheckMenuHighlights reads mQuestButton.
			RegisterMenuHighlightEvent();
		}

		public override void Destroy()
		{
			if (mQuestButton != null)
			{
				mQuestButton.Destroy();
				mQuestButton = null;
				// The button wrapper and the quest view are created together in AddChildren, so
				// one null check covers both.
				mQuest_btn.Destroy();
				mQuest_btn = null;
			}
			base.Destroy();
		}

		public void Update()
		{
			mQuest_btn.Update();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		protected override void CheckMenuHighlights()
		{
			UpdateHighlightButtonAt(mQuestButton, MenuHighlightScheduler.QuestEnabled);
		}

		private void AddChildren(ImmutableBonusListModel questBonusList)
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, "VsCpuTopViewHeader"));

			var questMovieClip = AsMovieClip(mAsset_mc, "quest_btn");
			mQuest_btn = new VsCpuQuestButtonView(questMovieClip, questBonusList);
			mAsset_mc.addChild(mQuest_btn);
			mQuestButton = UIShiftDownButton.Create(mQuest_btn, (sender) =>
			{
				mQuestCallback();
			});

			// The frame is 325 high with a bonus bar and 275 without; index 0 keeps it behind the
			// button.
			var frame = new StitchedFrameView(mQuest_btn.IsBonusDisplay ? 325 : 275, ColorUtils.HexToColor(0x253756), StitchedFrameView.WidthType.FULL, false);
			mAsset_mc.addChildAt(frame, 0);

			if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST))
			{
				AddLiliaIconToButton(mQuest_btn, 23);
			}

			if (mQuestNotificationEnabled)
			{
				AddNotificationIconToButton(mQuest_btn, -25, -12);
			}
		}
	}
}

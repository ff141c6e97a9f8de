/*
 * Builds the battle chat stamp panel: a background gradient, a StampSetView and a close button.
 * They are laid out on a 1024-wide canvas whose visible bottom comes from the device's aspect
 * ratio. The panel starts one canvas height down; Show slides it up and sends
 * FinishOpeningChatPallet, and Hide slides it and then hides it. Both use one tween field and stop
 * the running tween first. Destroy stops the tween and destroys the stamp view and close button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views.Stamp
{
	/// <summary>
	/// バトル画面（チャット画面)のスタンプビュー
	/// </summary>
	public class BattleStampSetView : AppDisplayObjectContainer
	{
		private StampSetView mStampSetView;
		private Action<int[], IStamp> mSelectedCallback;
		private Action<UIButton> mCloseCallBack;
		private UIButton mStampCloseButton;
		private readonly float SCREEN_WIDTH = 1024f;
		private readonly float SCREEN_HEIGHT = 1536f;
		private float BOTTOM;

		public BattleStampSetView(Action<int[], IStamp> selectedCallback, Action<UIButton> closeCallBack)
		{
			mSelectedCallback = selectedCallback;
			mCloseCallBack = closeCallBack;

			this.width = SCREEN_WIDTH;
			this.height = SCREEN_HEIGHT;
			this.y = SCREEN_HEIGHT;
			float ratio = (float)Screen.height / (float)Screen.width;
			// Example: a 1536 × 2048 portrait screen gives a ratio of 1.333, so BOTTOM is about
			// 1365.
			BOTTOM = SCREEN_WIDTH * ratio;

			AddChildren();
		}

		private void AddChildren()
		{
			var bgGradation = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT_UI, "BgGradation");
			bgGradation.width = SCREEN_WIDTH;
			bgGradation.y = BOTTOM;
			this.addChild(bgGradation);

			// スタンプビュー
			mStampSetView = new StampSetView(mSelectedCallback, null);
			mStampSetView.x = (SCREEN_WIDTH - mStampSetView.width) * 0.5f;
			// Puts the stamp view's height above BOTTOM, lowered by 13 units.
			mStampSetView.y = BOTTOM - mStampSetView.height + 13;
			this.addChild(mStampSetView);
			mStampSetView.TabIndex = 0;

			// 閉じるボタン
			var btn = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CHAT_UI, "CloseStampMenuButton");
			// Mirrors the stamp view's left margin on the right, with the button centred on that
			// edge.
			btn.x = SCREEN_WIDTH - mStampSetView.x - btn.width * 0.5f - 13;
			btn.y = mStampSetView.y - mStampSetView.height - btn.height * 0.5f + 6;
			this.addChild(btn);
			// The close callback goes straight to the button.
			mStampCloseButton = new UIButton(btn, mCloseCallBack);
			mStampCloseButton.EnabledFrame = false;
			// The pressed colour equals the default, so pressing shows no colour change.
			mStampCloseButton.PressedColor = mStampCloseButton.DefaultColor;
		}

		/// <summary>
		/// クローズボタンのクリックイベント
		/// </summary>
		private void OnCloseButton(UIButton button)
		{
			if (mCloseCallBack != null)
			{
				mCloseCallBack(button);
			}
		}

		/// <summary>
		/// 描画更新
		/// </summary>
		/// <param name="stampList"></param>
		/// <param name="setCount0"></param>
		/// <param name="setCount1"></param>
		public void Update(List<IStamp> stampList, int setCount0, int setCount1)
		{
			this.mStampSetView.Update(stampList, setCount0, setCount1);
		}

		private Tween twn = null;

		public IEnumerator Show()
		{
			// Made visible before the slide so the whole motion is seen.
			visible = true;
			if (twn != null)
			{
				twn.Stop();
			}

			twn = Tween.Create(height, 0f, 0.4f, 0f, Easing.easeOutExpo)
				.OnUpdate(v => y = v)
				.OnComplete(() =>
					{
						// Tells touch listeners that the panel has finished opening.
						TouchEventMediator.Instance.Listen(new TouchMessage(BattleUIEvent.FinishOpeningChatPallet));
					});
			return twn.ToRoutine();
		}

		public IEnumerator Hide()
		{
			if (twn != null)
			{
				twn.Stop();
			}

			twn = Tween.Create(0, height, 0.4f, 0, Easing.easeOutExpo)
				.OnUpdate(v => y += v)
				.OnComplete(() => visible = false);
			return twn.ToRoutine();
		}

		/// <summary>
		/// 要素消去
		/// </summary>
		override public void Destroy()
		{
			// Stops the tween so its callbacks cannot run on a destroyed panel.
			if (twn != null)
			{
				twn.Stop();
				twn = null;
			}
			if (mStampSetView != null)
			{
				mStampSetView.visible = false;
				mStampSetView.Destroy();
				mStampSetView = null;
			}
			if (mStampCloseButton != null)
			{
				mStampCloseButton.Visible = false;
				mStampCloseButton.Destroy();
				mStampCloseButton = null;
			}
		}
	}
}

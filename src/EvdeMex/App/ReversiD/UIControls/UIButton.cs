/*
 * Turns a display-list asset into a button with normal, pressed, disabled and selected looks,
 * click and long-touch callbacks, and click sounds. A press on the asset starts tracking. Because
 * USE_UNISWF_EVENT_SYSTEM is false, tracking is handed to a UIButtonCallback component on one
 * shared, persistent GameObject, which reports release, drag or long touch back to the button.
 * Every state change goes through UpdateState, which sets the frame and colour and then notifies
 * the state-change callback. Enabled, Selected and DefaultColor are combined by reassigning
 * Enabled, which re-applies the matching state.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.UIControls
{
	//------------------
	// ボタンを作る
	//------------------
	public class UIButton : UIControl
	{
		/// <summary>
		/// Shared holder for the UIButtonCallback components of all buttons; it is created only
		/// when the UniSWF event system is off, and it survives scene loads.
		/// </summary>
		private static readonly GameObject mGameObject;
		public static readonly Color PRESSED_COLOR;
		public static readonly Color DISABLED_COLOR;
		public static readonly Color DEFAULT_COLOR;
		public const float LONG_TOUCH_DURATION = 0.2f; // 長押し時間
		public const float DRAG_DISTANCE = 15f; 		 //ドラッグ判定距離
		public static readonly bool USE_UNISWF_EVENT_SYSTEM;

		static UIButton()
		{
			PRESSED_COLOR = new Color(0.8352941f, 0.74509805f, 0.47058824f);
			DISABLED_COLOR = new Color(0.5882353f, 0.5882353f, 0.5882353f);
			DEFAULT_COLOR = Color.white;
			USE_UNISWF_EVENT_SYSTEM = false;
			if (USE_UNISWF_EVENT_SYSTEM == false)
			{
				mGameObject = new GameObject("_UIButotn_");
				UnityEngine.Object.DontDestroyOnLoad(mGameObject);
			}
		}

		//初期化
		public UIButton(DisplayObjectContainer asset, Action<UIButton> selectedCallback = null, Action<UIButton, ButtonStateFrame> stateChangeCallback = null)
			: base(asset)
		{
			PressedColor = PRESSED_COLOR;
			DisabledColor = DISABLED_COLOR;
			Enabled = true;
			Asset.addEventListener(MouseEvent.MOUSE_DOWN, OnMouseDown);
			SetUp(selectedCallback, stateChangeCallback);
		}

		#region property

		public bool EnabledLongTouch { get; set; }

		bool mEnabledFrame;
		public bool EnabledFrame
		{
			get
			{
				return mEnabledFrame;
			}
			set
			{
				// The child named base_mc is looked up again on every set, and UpdateState also
				// drives its frames.
				mBase_mc = Asset.getChildByName<MovieClip>("base_mc");
				if (!value)
				{
					// The state is reset to NORMAL before the flag changes, so a button leaving
					// frame mode is shown at its normal frame while frame updates are still
					// allowed.
					UpdateState(ButtonStateFrame.NORMAL);
				}
				mEnabledFrame = value;
			}
		}

		public string SeClickEnabled = "sfx_sys002";
		public string SeClickDisabled = "sfx_sys003";
		public string SeLongTouch = "sfx_sys002";

		public Color PressedColor = Color.white;
		public Color DisabledColor = Color.white;
		public Color DefaultColor = Color.white;

		bool mEnabled;
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="EvdeMex.App.ReversiD.UIControls.UIButton" /> is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
		public bool Enabled
		{
			get
			{
				return mEnabled;
			}
			set
			{
				mEnabled = value;
				// Turning off mouse input on the clip and its children stops a disabled button
				// from receiving new presses.
				if (Asset is MovieClip)
				{
					(Asset as MovieClip).mouseEnabled = value;
					(Asset as MovieClip).mouseChildrenEnabled = value;
				}
				if (mEnabled)
				{
					UpdateState(mSelected ? ButtonStateFrame.SELECTED : ButtonStateFrame.NORMAL);
				}
				else
				{
					UpdateState(ButtonStateFrame.DISABLED);
				}
			}
		}

		bool mSelected;
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="EvdeMex.App.ReversiD.UIControls.UIButton"/> is selected.
		/// </summary>
		/// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
		public bool Selected
		{
			get { return mSelected; }
			set
			{
				mSelected = value;
				// Re-applying Enabled picks the SELECTED or NORMAL state for the new value, while
				// a disabled button stays DISABLED.
				Enabled = this.mEnabled;
			}
		}

		public bool IsLongTouch { get; private set; }
		#endregion
		#region field

		private Action<UIButton> mSelectedCallback;
		private Action<UIButton, ButtonStateFrame> mChangedStateCallback;

		// クリックされてからの経過時間
		double mTouchDuration;

		// クリックしたアドレス
		Vector2 mMouseDownPosition;

		UIButtonCallback mButtonCallback;

		MovieClip mBase_mc;

		#endregion

		HighlightParticle mHighlight;

		public override void Destroy()
		{
			if (Asset == null)
			{
				return;
			}

			// The press listener is removed first so no new touch starts during teardown; the
			// highlight particle is destroyed as well.
			Asset.removeEventListener(MouseEvent.MOUSE_DOWN, OnMouseDown);

			mSelectedCallback = null;

			// 諸々EventListenerをけす
			RemoveEvents();

			// ハイライトを消す
			DestroyHighlight();

			base.Destroy();
		}

		public void SetUp(Action<UIButton> selectedCallback, Action<UIButton, ButtonStateFrame> stateChangeCallback = null)
		{
			mSelectedCallback = selectedCallback;
			mChangedStateCallback = stateChangeCallback;
		}

		/// <summary>
		/// コールバックや入力制限解除する
		/// </summary>
		public void Reset()
		{
			mSelectedCallback = null;
			mChangedStateCallback = null;
			UpdateState(ButtonStateFrame.NORMAL);
			this.RemoveEvents();
		}

		public void ResetState()
		{
			// Re-applies the current enabled look and drops touch tracking but keeps the
			// callbacks, unlike Reset.
			this.Enabled = this.mEnabled;
			this.RemoveEvents();
		}

		// ハイライト更新
		public void UpdateHighlight(bool highlighted, DisplayObjectContainer container = null)
		{
			if (highlighted)
			{
				GenerateHighlight(container);
			}
			else
			{
				DestroyHighlight();
			}
		}

		// ハイライト生成
		public void GenerateHighlight(DisplayObjectContainer container = null)
		{
			// すでにあるときは生成しない
			if (mHighlight != null)
			{
				return;
			}

			// The highlight is placed in the given container, or in the button's own asset when no
			// container is passed.
			mHighlight = new HighlightParticle((container == null) ? Asset : container);
		}

		// ハイライトを破棄
		public void DestroyHighlight()
		{
			if (mHighlight != null)
			{
				mHighlight.Destroy();
				mHighlight = null;
			}
		}

		public void UpdateNormalColor(Color color)
		{
			DefaultColor = color;
			// This self-assignment repaints the button so the new colour shows in the NORMAL or
			// SELECTED state.
			Enabled = Enabled;
		}

		#region event listener

		/// <summary>
		/// Raises the mouse down event.
		/// </summary>
		/// <param name="e">E.</param>
		protected virtual void OnMouseDown(CEvent e)
		{
			if (!Enabled)
			{
				return;
			}

			// A press resets the long-touch timer, shows the pressed colour and records where the
			// touch began before tracking starts.
			mTouchDuration = 0;
			UpdateState(ButtonStateFrame.HIGHLIGHTED);
			mMouseDownPosition = new Vector2(Asset.stage.mouseX, Asset.stage.mouseY);

			AddEvents();
		}

		/// <summary>
		/// 押してからの秒数で長押し判定
		/// </summary>
		/// <param name="e">E.</param>
		private void OnTouchUpdate(CEvent e)
		{
			if (Time.deltaTime > LONG_TOUCH_DURATION)
			{// 何らかのフレーム処理落ちによりダメになった場合はタイムスキップを起こし、タッチをエラーとする
				this.ResetState();
				return;
			}

			// Frame times add up: at 0.05 seconds per frame, the fourth update reaches 0.2 and
			// fires the long touch.
			mTouchDuration += Time.deltaTime;
			if (mTouchDuration >= LONG_TOUCH_DURATION)
			{
				this.OnLongTouch();
			}
		}

		/// <summary>
		/// ドラッグ判定を、押し始めとの距離で判定。
		/// </summary>
		/// <param name="e">E.</param>
		private void OnMouseMove(CEvent e)
		{
			if (!USE_UNISWF_EVENT_SYSTEM)
			{//UIButtonCallbackがタッチ操作を持っているので、不要
				e.cancel();
				return;
			}

			Vector2 position = new Vector2(Asset.stage.mouseX, Asset.stage.mouseY);
			// Distance is measured from the press point in stage coordinates, and moving more than
			// 15 units counts as a drag.
			float distance = Vector2.Distance(position, mMouseDownPosition);
			if (distance > DRAG_DISTANCE)
			{
				this.OnCancelOrDrag();
			}
		}

		/// <summary>
		/// Raises the cancel or drag event.
		/// </summary>
		/// <param name="e">E.</param>
		protected virtual void OnCancelOrDrag(CEvent e = null)
		{
			ResetState();
		}

		/// <summary>
		/// Raises the long touch event.
		/// </summary>
		protected virtual void OnLongTouch()
		{
			// IsLongTouch is true only during this click, so PlaySE chooses the long-touch sound.
			IsLongTouch = true;
			OnMouseClick();
			IsLongTouch = false;
		}

		protected virtual void OnMouseUp(CEvent e = null)
		{
			e.cancel();
		}

		protected virtual void OnMouseClick(CEvent e = null)
		{
			// セットアップした値を元に戻す
			RemoveEvents();
			Enabled = mEnabled;

			PlaySE();

			// ボタン選択
			if (mSelectedCallback != null)
			{
				mSelectedCallback(this);
			}
		}

		protected void PlaySE()
		{
			// ボタン選択
			if (this.mSelectedCallback != null)
			{
				if (this.IsLongTouch)
				{
					if (!string.IsNullOrEmpty(this.SeLongTouch))
					{
						AudioManager.PlayAudioEvent(this.SeLongTouch);
					}
				}
				else if (this.Enabled || this.Selected)
				{
					if (!string.IsNullOrEmpty(this.SeClickEnabled))
					{
						AudioManager.PlayAudioEvent(this.SeClickEnabled);
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(this.SeClickDisabled))
					{
						AudioManager.PlayAudioEvent(this.SeClickDisabled);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// ボタンのステートを変更
		/// </summary>
		/// <param name="frame">Frame.</param>
		protected void UpdateState(ButtonStateFrame frame)
		{
			if (Asset == null)
			{
				return;
			}

			// The clip is stopped first so it does not play past the frame chosen below.
			var mc = Asset as MovieClip;
			if (mc != null)
			{
				mc.stop();
			}
			if (EnabledFrame)
			{
				//-- ボタンにフレーム遷移するアセット
				if (USE_UNISWF_EVENT_SYSTEM == false)
				{
					if (mc != null && mc.totalFrames > 1)
					{
						// The enum value is used directly as the frame number, so ButtonStateFrame
						// values must match the asset's frame layout; clips with only one frame
						// are left alone.
						mc.gotoAndStop((int)frame);
					}
				}
				if (mBase_mc != null)
				{
					mBase_mc.gotoAndStop((int)frame);
				}
			}
			else if (mBase_mc != null)
			{
				mBase_mc.stop();
			}

			// HIGHLIGHTED and DISABLED change only the colour and keep the current alpha.
			switch (frame)
			{
				case ButtonStateFrame.NORMAL:
					Asset.alpha = 1f;
					Asset.colorTransform = DefaultColor;
					break;
				case ButtonStateFrame.HIGHLIGHTED:
					Asset.colorTransform = PressedColor;
					break;
				case ButtonStateFrame.DISABLED:
					Asset.colorTransform = DisabledColor;
					break;
				case ButtonStateFrame.SELECTED:
					Asset.alpha = 1.0f;
					Asset.colorTransform = DefaultColor;
					break;
			}

			// The callback runs after the look is applied, on every state change, including
			// repeats of the same state.
			if (mChangedStateCallback != null)
			{
				mChangedStateCallback(this, frame);
			}
		}

		/// <summary>
		/// イベント追加
		/// </summary>
		private void AddEvents()
		{
			// In the UniSWF branch, stage listeners are added only when the asset is on a stage.
			if (USE_UNISWF_EVENT_SYSTEM)
			{
				Asset.addEventListener(MouseEvent.CLICK, OnMouseClick);
				Asset.addEventListener(MouseEvent.MOUSE_UP, OnMouseUp);
				if (EnabledLongTouch)
				{
					Asset.addEventListener(CEvent.ENTER_FRAME, OnTouchUpdate);
				}
				// stage listener
				if (Asset.stage == null)
					return;
				Asset.stage.addEventListener(MouseEvent.MOUSE_UP, OnCancelOrDrag);
				Asset.stage.addEventListener(MouseEvent.MOUSE_MOVE, OnMouseMove);
			}
			else
			{
				AddButtonCallback();
			}
		}

		/// <summary>
		/// イベント削除
		/// </summary>
		private void RemoveEvents()
		{
			if (USE_UNISWF_EVENT_SYSTEM)
			{
				Asset.removeEventListener(MouseEvent.CLICK, OnMouseClick);
				Asset.removeEventListener(MouseEvent.MOUSE_UP, OnMouseUp);
				Asset.removeEventListener(CEvent.ENTER_FRAME, OnTouchUpdate);

				// stage listener
				if (Asset.stage == null)
					return;
				Asset.stage.removeEventListener(MouseEvent.MOUSE_UP, OnCancelOrDrag);
				Asset.stage.removeEventListener(MouseEvent.MOUSE_MOVE, OnMouseMove);
			}
			else
			{
				RemoveButtonCallback();
			}
		}

		/// <summary>
		/// 判定メソッド追加（UniSWFを使わない場合）
		/// </summary>
		private void AddButtonCallback()
		{
			//-- 基本ボタンにコールバックを追加（状態が変わった時、判定をリセットする。）
			RemoveButtonCallback();
			// Each button keeps at most one tracker: the old one is removed first, and the new
			// component records its start position in its own Start.
			mButtonCallback = mGameObject.AddComponent<UIButtonCallback>();
			mButtonCallback.TouchUpCallback = () => this.OnMouseClick() ;
			mButtonCallback.CancellOrDragCallback = () => this.OnCancelOrDrag();
			// Without EnabledLongTouch no long-touch callback is set, so the tracker never fires
			// one.
			if (this.EnabledLongTouch)
			{
				mButtonCallback.LongTouchCallback = this.OnLongTouch;
			}
		}

		/// <summary>
		/// 判定メソッド削除（UniSWFを使わない場合）
		/// </summary>
		private void RemoveButtonCallback()
		{
			if (mButtonCallback != null)
			{
				mButtonCallback.TouchUpCallback = null;
				mButtonCallback.LongTouchCallback = null;
				mButtonCallback.CancellOrDragCallback = null;
				// The callbacks are cleared before the component is destroyed, so a tracker still
				// running this frame finds them null and does not call back into the button.
				UnityEngine.Object.Destroy(mButtonCallback);
				mButtonCallback = null;
			}
		}
	}
}

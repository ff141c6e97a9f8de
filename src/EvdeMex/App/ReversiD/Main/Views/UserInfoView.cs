/*
 * Profile and settings screen built from one menu clip. The owner fills its text fields and number
 * displays through the Set methods. Four buttons forward taps to callbacks that are read when the
 * tap happens. Each UserSetting in SETTINGS gets a switch clip found by name, a stored state and a
 * UIButton. A tap flips the stored state, moves the clip to its on or off frame and reports the
 * new state, while SetSettings sets every state from outside without reporting anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// プロフィールと設定: the player's ID (with its copy button), name and comment (each with its
	/// edit button), battles won and login days, the star piece info button, and one on/off switch
	/// a setting. A switch's tap reports its setting and the state it turns to.
	/// </summary>
	public class UserInfoView : AppDisplayObjectContainer
	{
		private const string FRAME_ON = "on";
		private const string FRAME_OFF = "off";

		/// <summary>
		/// Settings that get a switch. Each needs a clip named after its lower-cased enum name plus
		/// "_switch", and only these may be passed to SetSwitch.
		/// </summary>
		private static readonly UserSetting[] SETTINGS = {
			UserSetting.OPERATING_PUSH_NOTIFICATION,
			UserSetting.BATTLE,
			UserSetting.BATTLE_EFFECT,
			UserSetting.BGM,
			UserSetting.SE,
			UserSetting.VOICE,
			UserSetting.VIBRATION,
			UserSetting.STAMP,
		};

		private Action mUsernameCallback;
		private Action mCommentCallback;
		private Action mStarPieceCallback;
		private Action mCopyUserIdCallback;
		private Action<UserSetting, bool> mSettingCallback;

		private UnityTTFBitmapTextField mUserId_txt;
		private UnityTTFBitmapTextField mUsername_txt;
		private UnityTTFBitmapTextField mComment_txt;
		private BitmapFontDisplay mBattleWon_mc;
		private BitmapFontDisplay mLoginCount_mc;
		private List<UIButton> mButtons = new List<UIButton>();
		private Dictionary<UserSetting, MovieClip> mSwitches = new Dictionary<UserSetting, MovieClip>();
		/// <summary>
		/// The state each switch shows. A tap toggles from this value, so it must stay in step with
		/// the clip's frame, which SetSwitch keeps.
		/// </summary>
		private Dictionary<UserSetting, bool> mSettingStates = new Dictionary<UserSetting, bool>();

		public UserInfoView(Action usernameCallback, Action commentCallback, Action starPieceCallback, Action copyUserIdCallback, Action<UserSetting, bool> settingCallback)
		{
			mUsernameCallback = usernameCallback;
			mCommentCallback = commentCallback;
			mStarPieceCallback = starPieceCallback;
			mCopyUserIdCallback = copyUserIdCallback;
			mSettingCallback = settingCallback;

			AddChildren();
			Layout();
		}

		/// <summary>
		/// Hides the name and comment (while a text input is over them).
		/// </summary>
		public bool HiddenTexts
		{
			// Reads only the name field; the setter always changes both fields together.
			get { return !mUsername_txt.visible; }
			set
			{
				mUsername_txt.visible = !value;
				mComment_txt.visible = !value;
			}
		}

		public override void Destroy()
		{
			foreach (var button in mButtons)
			{
				button.Destroy();
			}
			mButtons.Clear();
			mBattleWon_mc.Destroy();
			mLoginCount_mc.Destroy();
			mUsernameCallback = null;
			mCommentCallback = null;
			mStarPieceCallback = null;
			mCopyUserIdCallback = null;
			mSettingCallback = null;
			base.Destroy();
		}

		public void SetUserId(string userId)
		{
			mUserId_txt.text = userId ?? string.Empty;
		}

		public void SetUsername(string username)
		{
			mUsername_txt.text = username ?? string.Empty;
		}

		public void SetComment(string comment)
		{
			mComment_txt.text = comment ?? string.Empty;
		}

		public void SetBattleWonCount(long count)
		{
			mBattleWon_mc.String = count.ToString();
		}

		public void SetLoginCount(long count)
		{
			mLoginCount_mc.String = count.ToString();
		}

		/// <summary>
		/// Shows each setting's switch on or off.
		/// </summary>
		public void SetSettings(bool operatingPush, bool battle, bool battleEffect, bool bgm, bool se, bool voice, bool vibration, bool stamp)
		{
			// Each call only updates the stored state and the frame; mSettingCallback is not
			// called from here.
			SetSwitch(UserSetting.OPERATING_PUSH_NOTIFICATION, operatingPush);
			SetSwitch(UserSetting.BATTLE, battle);
			SetSwitch(UserSetting.BATTLE_EFFECT, battleEffect);
			SetSwitch(UserSetting.BGM, bgm);
			SetSwitch(UserSetting.SE, se);
			SetSwitch(UserSetting.VOICE, voice);
			SetSwitch(UserSetting.VIBRATION, vibration);
			SetSwitch(UserSetting.STAMP, stamp);
		}

		protected override void Layout()
		{
			base.Layout();
			// Rectangle left between the nav bar and the tab bar.
			Rect contentRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.TAB_BAR_H);
			// Scaled so the clip's 1024-unit width fills the content width: a 768-wide rectangle
			// gives 0.75.
			Scale(mAsset_mc, contentRect.width / 1024);
			mAsset_mc.x = contentRect.x;
			mAsset_mc.y = contentRect.y;
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MENU, "UserInfoView"));

			mUserId_txt = AddText("userId_mc", ReversidText.FONT_NUMBER, 40);
			mUsername_txt = AddText("username_mc", ReversidText.FONT_MINCYO, 44);
			mComment_txt = AddText("comment_mc", ReversidText.FONT_GOTHIC, 32);

			mBattleWon_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1f);
			mBattleWon_mc.Size = 48;
			AsMovieClip(mAsset_mc, "battleWon_mc").addChild(mBattleWon_mc);
			mLoginCount_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT, 1f);
			mLoginCount_mc.Size = 48;
			AsMovieClip(mAsset_mc, "loginCount_mc").addChild(mLoginCount_mc);

			// The lambdas return the field instead of its value at build time, so the callback is
			// looked up when tapped; after Destroy nulls the fields, a tap does nothing.
			AddButton("username_btn", () => mUsernameCallback);
			AddButton("comment_btn", () => mCommentCallback);
			AddButton("starPiece_btn", () => mStarPieceCallback);
			AddButton("copyUserId_btn", () => mCopyUserIdCallback);

			foreach (var setting in SETTINGS)
			{
				// Copy of the loop variable that the tap handler captures.
				var target = setting;
				// For example, BATTLE_EFFECT looks for the clip battle_effect_switch.
				var switch_mc = AsMovieClip(mAsset_mc, setting.ToString().ToLowerInvariant() + "_switch");
				mSwitches[setting] = switch_mc;
				// Every switch starts off until SetSettings supplies the real states.
				mSettingStates[setting] = false;
				switch_mc.gotoAndStop(FRAME_OFF);
				mButtons.Add(new UIButton(switch_mc, sender =>
				{
					// The new state is the opposite of the stored one, so the first tap on a
					// switch never set from outside turns it on.
					bool isOn = !mSettingStates[target];
					SetSwitch(target, isOn);
					if (mSettingCallback != null)
					{
						mSettingCallback(target, isOn);
					}
				}));
			}
		}

		private UnityTTFBitmapTextField AddText(string name, string font, int size)
		{
			var format = ReversidText.CreateFormat(font, ReversidText.COLOR_BROWN_DARK, size, TextFieldAlign.LEFT, false, 1.2f);
			var field = ReversidText.CreateField(format);
			field.width = 700;
			// Height follows the font size: 44 gives 66.
			field.height = size * 1.5f;
			AsMovieClip(mAsset_mc, name).addChild(field);
			return field;
		}

		private void AddButton(string name, Func<Action> callback)
		{
			mButtons.Add(new UIShiftDownButton(AsMovieClip(mAsset_mc, name), sender =>
			{
				var action = callback();
				if (action != null)
				{
					action();
				}
			}));
		}

		private void SetSwitch(UserSetting setting, bool isOn)
		{
			mSettingStates[setting] = isOn;
			// A setting outside SETTINGS has no entry, and this indexer then throws
			// KeyNotFoundException.
			mSwitches[setting].gotoAndStop(isOn ? FRAME_ON : FRAME_OFF);
		}
	}
}

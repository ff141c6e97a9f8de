/*
 * Drives the in-battle settings menu. It builds the menu for PvP or quest, shows it over a shaded
 * stage, and turns taps into setting changes, give-up or close. Mouse events are not handled where
 * they arrive: they are wrapped in UniSWFTouchMessage, sent to TouchEventMediator, and Receive
 * dispatches them back by event type. Show must precede any tap handling, because it stores the
 * callbacks and adds the listeners. HideView undoes Show's interaction, listeners and shading.
 */
using System.Collections;
using System.Text.RegularExpressions;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Controllers
{
	public class BattleMenuController : IColleague
	{
		private BattleMenu _menu;

		private System.Action _onGiveup;

		private System.Action _onClose;

		private IEnumerator task;

		public BattleMenuController(IBattleEnv battleEnv, bool isPvP, PvPType pvpType)
		{
			_menu = BattleMenu.Create(isPvP, pvpType);
			if (isPvP)
			{
				// The stamp setting is passed inverted. Friend and quick matches share one label,
				// while class match and BW each have their own. Colosseum and cup show the stage
				// name, and any other type gets an empty string.
				_menu.BuildAsPvP(PvP.Instance.OpponentName, MainBattleBridge.GetSettingBattleEffect(), DeviceSetting.EnabledBGM, DeviceSetting.EnabledSE, DeviceSetting.EnabledVOICE, !MainBattleBridge.GetSettingStamp(), (pvpType == PvPType.VS_FRIEND) ? "練習戰" : ((pvpType == PvPType.QUICK) ? "練習戰" : ((pvpType == PvPType.CLASS_MATCH) ? "階級戰" : ((pvpType == PvPType.BW) ? "白黑戰" : ((pvpType == PvPType.COLOSSEUM) ? battleEnv.StageName : ((pvpType != PvPType.CUP) ? string.Empty : battleEnv.StageName))))));
			}
			else
			{
				// The regex strips every run of digits followed by a hyphen, including a bare
				// hyphen, so a stage ID of 1-2-5 becomes 5.
				_menu.BuildAsQuest(DeviceSetting.EnabledBGM, DeviceSetting.EnabledSE, DeviceSetting.EnabledVOICE, MainBattleBridge.GetSettingBattleEffect(), battleEnv.AreaName, battleEnv.StageName, battleEnv.AreaEnv, battleEnv.AreaID, Regex.Replace(battleEnv.StageID, "\\d*\\-", string.Empty));
			}
			// Registers with the mediator; DestroyColleague and Destroy both remove this
			// registration.
			TouchEventMediator.Instance.AddColleague(this);
		}

		public static BattleMenuController Create(IBattleEnv battleEnv)
		{
			return new BattleMenuController(battleEnv, ApplicationSettings.IsGameModePvP, PvP.Instance.PvPType);
		}

		public void Initialize(int waveId, int battleTotal)
		{
			_menu.Initialize(waveId, battleTotal);
		}

		public void Initialize()
		{
			_menu.Initialize();
		}

		public void Show(System.Action onGiveup, System.Action onClose)
		{
			_onGiveup = onGiveup;
			_onClose = onClose;
			// Interaction started here is stopped in HideView, which both give-up and close go
			// through.
			UniSWFUtils.StartInteraction();
			ListenEvent();
			StartAnim();
		}

		private void OnMouseDownHandler(CEvent e)
		{
			// The event is routed through the mediator, and Receive sends TapSwitchOnMenuPallet
			// back to OnMouseDown.
			SendMessage(new UniSWFTouchMessage(BattleUIEvent.TapSwitchOnMenuPallet, this, e));
		}

		private void OnMouseDown(ITouchMessage message)
		{
			DisplayObject displayObject = ((UniSWFTouchMessage)message).Event.target as DisplayObject;
			if (displayObject == null)
			{
				return;
			}
			// Each toggle applies its new value at once and saves it. The mute calls take the
			// inverse, so a toggle that is on unmutes. Unknown names return without the click
			// sound.
			switch (displayObject.name)
			{
			case "effect":
			{
				// The effect toggle also switches BattleAnimationScheduler.WithRichEffect for the
				// running battle.
				bool flag2 = (BattleAnimationScheduler.WithRichEffect = ((ToggleBtn)displayObject).Value);
				MainBattleBridge.SaveSettingBattleEffect(flag2);
				break;
			}
			case "bgm":
			{
				bool value3 = ((ToggleBtn)displayObject).Value;
				AudioUtils.MuteBGM(!value3);
				MainBattleBridge.SaveSettingBGM(value3);
				break;
			}
			case "se":
			{
				bool value2 = ((ToggleBtn)displayObject).Value;
				AudioUtils.MuteSE(!value2);
				MainBattleBridge.SaveSettingSE(value2);
				break;
			}
			case "voice":
			{
				bool value = ((ToggleBtn)displayObject).Value;
				AudioUtils.MuteVOICE(!value);
				MainBattleBridge.SaveSettingVOICE(value);
				break;
			}
			case "stamp":
			{
				bool value4 = ((ToggleBtnColleague)displayObject).Value;
				MainBattleBridge.SaveSettingStamp(value4);
				break;
			}
			default:
				return;
			}
			AudioManager.PlayAudioEvent("sfx_sys002");
		}

		private void OnMouseUpHandler(CEvent e)
		{
			// The mediator route brings TapMenuPallet back through Receive to OnMouseUp.
			SendMessage(new UniSWFTouchMessage(BattleUIEvent.TapMenuPallet, this, e));
		}

		private void OnMouseUp(ITouchMessage message)
		{
			DisplayObject displayObject = ((UniSWFTouchMessage)message).Event.target as DisplayObject;
			if (displayObject == null)
			{
				return;
			}
			switch (displayObject.name)
			{
			case "giveup":
				// Outside quest mode, give-up is ignored and no sound plays.
				if (!ApplicationSettings.IsGameModeQuest)
				{
					return;
				}
				GiveUp();
				break;
			case "close":
				Close();
				break;
			default:
				return;
			}
			AudioManager.PlayAudioEvent("sfx_sys002");
		}

		private void GiveUp()
		{
			// The menu is hidden before the give-up callback runs.
			HideView();
			if (_onGiveup != null)
			{
				_onGiveup();
			}
		}

		private void HideView()
		{
			SendMessage(new TouchMessage(BattleUIEvent.CloseMenuPallet));
			// Reverses StartAnim by turning the particles camera back on and returning the stage
			// shade from 0.8 to 0.
			UnityUtils.StartCoroutine(Routine2.Parallel(OverlayParticlesCamera.Enabled(enabled: true), Overlay2DCamera.ShadeStage(0f)));
			if (_menu != null)
			{
				_menu.Close();
			}
			StopAnim();
			UnListenEvent();
			UniSWFUtils.StopInteraction();
		}

		private void ListenEvent()
		{
			if (_menu != null)
			{
				_menu.addEventListener(MouseEvent.MOUSE_UP, OnMouseUpHandler);
				_menu.addEventListener(MouseEvent.MOUSE_DOWN, OnMouseDownHandler);
			}
		}

		private void UnListenEvent()
		{
			if (_menu != null)
			{
				_menu.removeEventListener(MouseEvent.MOUSE_UP, OnMouseUpHandler);
				_menu.removeEventListener(MouseEvent.MOUSE_DOWN, OnMouseDownHandler);
			}
		}

		private void StopAnim()
		{
			// The coroutine is stopped through the same task reference StartAnim started, which is
			// then cleared.
			if (task != null)
			{
				UnityUtils.StopCoroutine(task);
			}
			task = null;
		}

		private void StartAnim()
		{
			// Stopping any earlier show task first means only one runs and the task field always
			// holds it.
			StopAnim();
			if (_menu != null)
			{
				task = Routine2.Parallel(Routine2.Func(_menu.Show), OverlayParticlesCamera.Enabled(enabled: false), Overlay2DCamera.ShadeStage(0.8f), Routine2.Func(delegate
				{
					AudioManager.PlayAudioEvent("sfx_sys002");
				}));
				UnityUtils.StartCoroutine(task);
			}
		}

		public void Destroy()
		{
			// Unlike DestroyColleague, this also clears the callbacks and destroys the menu.
			// Afterward, the null checks make HideView, ListenEvent and StartAnim skip the menu.
			TouchEventMediator.Instance.RemoveColleague(this);
			UnListenEvent();
			StopAnim();
			_onClose = null;
			_onGiveup = null;
			if (_menu != null)
			{
				_menu.Destroy();
			}
			_menu = null;
		}

		/// <summary>
		/// With callMethod false, the menu hides without invoking the close callback.
		/// </summary>
		public void Close(bool callMethod = true)
		{
			HideView();
			if (_onClose != null && callMethod)
			{
				_onClose();
			}
		}

		public bool Receivable
		{
			get
			{
				return true;
			}
		}

		public void SendMessage(ITouchMessage message = null)
		{
			// The message defaults to null and is passed to Listen unchanged.
			TouchEventMediator.Instance.Listen(message);
		}

		public void Receive(ITouchMessage message)
		{
			if (message.TouchEvent == BattleUIEvent.TapSwitchOnMenuPallet)
			{
				OnMouseDown(message);
			}
			else if (message.TouchEvent == BattleUIEvent.TapMenuPallet)
			{
				OnMouseUp(message);
			}
			else if (message.TouchEvent == BattleUIEvent.Destroy)
			{
				// DestroyColleague only unregisters and removes listeners. The menu, callbacks and
				// animation task stay until Destroy.
				DestroyColleague();
			}
		}

		public void DestroyColleague()
		{
			TouchEventMediator.Instance.RemoveColleague(this);
			UnListenEvent();
		}
	}
}

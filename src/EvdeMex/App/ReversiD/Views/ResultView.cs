using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views {
	/// <summary>
	/// Base of the PvP result screens, built on the "cont" clip of the battle clear pack: a header
	/// with the navigation bar, the result panel with the opponent, the report and back buttons,
	/// and the experience bar. Show plays the shared part (result panel and report button); the
	/// subclasses chain their own steps, each waiting for a tap through WaitTap. A tap on the
	/// background goes to the battle-end mediator as StartStageEffect, and StartStageEffects ends
	/// the wait.
	/// </summary>
	public abstract class ResultView : AppDisplayObjectContainer, IDisplay, IColleague {

		protected DisplayObject nav;
		protected MovieClip header;
		/// <summary>
		/// True while a WaitTap step waits for the tap that lets the next step run.
		/// </summary>
		protected bool waiting;

		/// <summary>
		/// Global point under the header where the content panels start, the space kept below it,
		/// and the scale the panels grow to.
		/// </summary>
		protected Vector2 _globalContentTop;
		protected float _globalContentMargin = 20f;
		protected float _contentScale = 1f;

		private MovieClip _container;
		private DisplayObject _opponentView;
		private MovieClip _reportBtn;
		private MovieClip _backBtn;
		private MovieClip _touchArea;
		private ExpView _expView;
		private RewardRegistry _rewardRegistry;
		private bool _isRecovering;
		private bool _bgEventEnabled = true;
		private bool _navigationSet;

		public ResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering) {
			Result = result;
			_rewardRegistry = rewardRegistry;
			_isRecovering = isRecovering;
			_opponentView = opponentView;

			AddAsset(asset);

			// The whole screen takes the taps that move the steps on.
			_touchArea = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "trans");
			_touchArea.name = "resultHit";
			_touchArea.mouseEnabled = true;
			_touchArea.width = Screen.width;
			_touchArea.height = Screen.height;
			Asset.addChildAt(_touchArea, 0);
			_touchArea.addEventListener(MouseEvent.MOUSE_DOWN, OnTapBackground);

			header = AsMovieClip(Asset, "header");
			_container = AsMovieClip(Asset, "container");
			// The result frame: 1 win, 2 loss, 3 draw.
			_container.gotoAndStop(result == BattleResult.WIN ? 1 : result == BattleResult.LOSE ? 2 : 3);
			_container.visible = false;
			if (_opponentView != null) {
				AsMovieClip(_container, "opponent").addChild(_opponentView);
			}

			_reportBtn = AsMovieClip(Asset, "report_btn");
			_reportBtn.visible = false;
			_reportBtn.addEventListener(MouseEvent.CLICK, OnTapReport);

			_backBtn = AsMovieClip(Asset, "btn_top");
			_backBtn.visible = false;

			_contentScale = UnityUtils.IsTablet ? 0.8f : 1f;
			_globalContentTop = new Vector2(Screen.width / 2f, header.localToGlobal(new Vector2(0f, header.height)).y);

			// Nobody else puts the result screen on the display list; it goes on the overlay layer,
			// as the quest's clear view does.
			name = "resultView";
			UniSWFUtils.AddToDisplayList(this, true, Layer.OVERLAY);
		}

		public virtual BattleResult Result { get; protected set; }

		/// <summary>
		/// True when the battle raised experience, so ExpAndRankUp has a bar to show and the panel
		/// before it has to be taken away first.
		/// </summary>
		protected bool HasRankUpStageEffects {
			get {
				var rankUp = _rewardRegistry != null ? _rewardRegistry.RankUpInfo : null;
				return !_isRecovering && rankUp != null && (rankUp.EXP_After != rankUp.EXP_Before || rankUp.Rank_After != rankUp.Rank_Before);
			}
		}

		protected abstract void SetNavigation();

		public virtual IEnumerator Show() {
			return Routine2.Parallel(ShowContainer(), ShowReportBtn());
		}

		public virtual IEnumerator Hide() {
			return Tween.Create(1f, 0f, 0.2f, 0f, Easing.easeInExpo)
			.OnUpdate((v) => { alpha = v; })
			.OnComplete(() => { visible = false; })
			.ToRoutine();
		}

		public override void Destroy() {
			_touchArea.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
			_reportBtn.removeAllEventListeners(MouseEvent.CLICK);
			if (_expView != null) {
				UniSWFUtils.RemoveFromDisplayList(_expView);
				_expView = null;
			}
			UniSWFUtils.RemoveFromDisplayList(this);
			base.Destroy();
		}

		#region IColleague

		public bool Receivable {
			get { return _bgEventEnabled; }
		}

		public void SendMessage(ITouchMessage message = null) {
			BattleEndTouchEventMediator.Instance.Listen(message ?? new TouchMessage(BattleUIEvent.StartStageEffect));
		}

		public void Receive(ITouchMessage message) {
			if (message.TouchEvent == BattleUIEvent.StartStageEffect && Receivable) {
				StartStageEffects();
			}
		}

		public void DestroyColleague() {
			BattleEndTouchEventMediator.Instance.RemoveColleague(this);
		}

		#endregion

		/// <summary>
		/// Ends the current WaitTap. Subclasses hold it while their own effects still run.
		/// </summary>
		protected virtual void StartStageEffects() {
			waiting = false;
		}

		/// <summary>
		/// Turns the background taps on or off; off, a tap does not end a wait.
		/// </summary>
		protected void SetBGEventEnable(bool enabled) {
			_bgEventEnabled = enabled;
		}

		/// <summary>
		/// Places a panel at the centre of the screen, in this view's coordinates, at the content
		/// scale.
		/// </summary>
		protected void LayoutContentCenter(DisplayObject disp) {
			var pos = globalToLocal(new Vector2(Screen.width / 2f, Screen.height / 2f));
			disp.x = pos.x;
			disp.y = pos.y;
			disp.scaleX = disp.scaleY = _contentScale;
		}

		protected IEnumerator WaitTap() {
			waiting = true;
			while (waiting) {
				yield return null;
			}
		}

		/// <summary>
		/// The first step of every result screen: the header gets its navigation bar once, then the
		/// result panel pops in.
		/// </summary>
		protected IEnumerator ShowContainer() {
			return Routine2.Serial(
				Routine2.Func(() => {
					if (!_navigationSet) {
						_navigationSet = true;
						SetNavigation();
					}
					visible = true;
				}),
				ShowContainerPanel()
			);
		}

		private IEnumerator ShowContainerPanel() {
			return Tween.Create(0f, _contentScale, 0.4f, 0f, Easing.easeOutBack)
			.OnStart(() => {
				AudioManager.PlayAudioEvent("sfx_sys061_s");
				_container.visible = true;
			})
			.OnUpdate((v) => { _container.scaleX = _container.scaleY = v; })
			.ToRoutine();
		}

		protected IEnumerator HideOpponent() {
			return Tween.Create(_container.scaleX, 0f, 0.2f, 0f, Easing.easeInExpo)
			.OnUpdate((v) => { _container.scaleX = _container.scaleY = v; })
			.OnComplete(() => { _container.visible = false; })
			.ToRoutine();
		}

		protected IEnumerator ShowReportBtn() {
			return Routine2.Func(() => { _reportBtn.visible = true; });
		}

		protected IEnumerator HideReportBtn() {
			return Routine2.Func(() => { _reportBtn.visible = false; });
		}

		protected IEnumerator ShowBackBtn() {
			return Tween.Create(0f, 1f, 0.2f, 0f, Easing.easeOutExpo)
			.OnStart(() => { _backBtn.visible = true; })
			.OnUpdate((v) => { _backBtn.alpha = v; })
			.ToRoutine();
		}

		/// <summary>
		/// Shows the experience bar filling from the battle's experience before to after, with the
		/// rank ups on the way; nothing when the battle gave none.
		/// </summary>
		protected virtual IEnumerator ExpAndRankUp() {
			return Routine2.Lazy(() => {
				if (!HasRankUpStageEffects) {
					return Routine2.Empty();
				}
				_expView = new ExpView(AsMovieClip(Asset, "exp"));
				_expView.scaleX = _expView.scaleY = _contentScale;
				addChild(_expView);
				return Routine2.Serial(
					_expView.Build(),
					_expView.ExpTask(_rewardRegistry.RankUpInfo, false)
				);
			});
		}

		private void OnTapBackground(CEvent e) {
			if (!_bgEventEnabled || !waiting) {
				return;
			}
			SendMessage(new TouchMessage(BattleUIEvent.StartStageEffect));
			// Nobody listening (the mediator is only set up for PvP): end the wait here.
			if (waiting && _bgEventEnabled) {
				StartStageEffects();
			}
		}

		private void OnTapReport(CEvent e) {
			SendMessage(new TouchMessage(BattleUIEvent.SendCheatReport));
		}
	}
}

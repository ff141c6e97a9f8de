/*
 * Mission result screen built on the event result flow, with a colosseum-styled bar. A win waits
 * for a tap, hides the opponent and report button, then builds and pops up a win-count badge. With
 * a reward, a second tap swaps the badge for the reward popup, and rank-up effects add a third tap
 * that hides it. Without a reward, rank-up effects add a tap that hides the badge. A loss only
 * waits and hides when rank-up effects exist. Both paths end in ExpAndRankUp. The badge field
 * stays null until BuildWinCount runs, so steps that touch it are deferred.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views {
	public class MissionResultView : EventResultView {
		private WinCountView winCountView;

		public MissionResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
		:base(asset, opponentView, result, rewardRegistry, isRecovering) {
			// Replaces the container made by the base constructor with a fresh one.
			rewardsViewContainer = new DisplayObjectContainer();
		}

		protected override void SetNavigation()
		{
			// Same layout as the base bar; only the PvP type differs.
			nav = MainBattleBridge.CreateNavigationBar("對戰結果", PvPType.COLOSSEUM);
			nav.scaleY = nav.scaleX = 1f / UniSWFUtils.fluidScale;
			header.addChildAt(nav, header.numChildren - 1);
			nav.x = nav.width / 2 * -1f;
		}

		public static IDisplay Create(DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering) {
			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont");
			var WinView = new MissionResultView(asset, opponentView, result, rewardRegistry, isRecovering);
			return WinView;
		}

		/// <summary>
		/// Case trace: a reward without rank-up effects leaves the reward popup on screen during
		/// ExpAndRankUp. No reward and no rank-up effects leaves the win-count badge showing.
		/// </summary>
		protected override IEnumerator WinTask() {
			return Routine2.Serial(
				WaitTap(),
				HideOpponent(),  
				HideReportBtn(),
				WinCount(),
				MainBattleBridge.HasReward() ? Routine2.Serial(
					WaitTap(),
					HideWinCount(),
					ShowRewardView(),
					HasRankUpStageEffects ? Routine2.Serial(
						WaitTap(),
						HideRewardView() 
					) : Routine2.Empty() 
				) :
					HasRankUpStageEffects ? Routine2.Serial(
						WaitTap(),
						HideWinCount() 
				) : Routine2.Empty(),
				ExpAndRankUp()
			);
		}

		/// <summary>
		/// Without rank-up effects, no tap is awaited and the opponent and report button stay
		/// visible.
		/// </summary>
		protected override IEnumerator LoseTask() {
			return Routine2.Serial(
				HasRankUpStageEffects ? Routine2.Serial (
					WaitTap(),
					HideOpponent(),
					HideReportBtn()  
				): Routine2.Empty(),
				ExpAndRankUp()
			);
		}

		/// <summary>
		/// Routine2.Func delays BuildWinCount until this step is reached, after the earlier tap and
		/// hides, rather than when WinTask assembles the sequence.
		/// </summary>
		private IEnumerator WinCount() {
			return Routine2.Serial(
				Routine2.Func(BuildWinCount),
				ShowWinCount()
			);
		}

		private void BuildWinCount() {
			var mission = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "mission");
			var wincount = mission.getChildByName<MovieClip>("wincount");
			winCountView = new WinCountView(wincount);
			winCountView.visible = false;
			winCountView.scaleX = winCountView.scaleY = 0f;
			// The centre position is computed once the badge is attached, and the listener removes
			// itself so this happens only once.
			winCountView.addEventListener(CEvent.ADDED_TO_STAGE, (e) => {
				winCountView.removeAllEventListeners(CEvent.ADDED_TO_STAGE);
				var pos = new UnityEngine.Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2 - 20);
				pos = globalToLocal(pos);
				winCountView.x = pos.x;
				winCountView.y = pos.y;
			});
			addChild(winCountView);
		}

		private IEnumerator ShowWinCount() {
			// Lazy is needed because winCountView is still null when WinTask composes its
			// sequence; calling winCountView.Build eagerly would dereference null.
			return Routine2.Lazy(()=>{
				return Routine2.Serial(
					winCountView.Build(MainBattleBridge.EventWinCount()),
					Tween.Create(0f, 1f, 0.4f, 0f, Easing.easeOutBack)
					.OnStart(()=> {
						AudioManager.PlayAudioEvent("sfx_sys061_s");
						winCountView.visible = true;
					})
					.OnUpdate((v)=>{
						winCountView.scaleX = winCountView.scaleY = v;
					})
					.ToRoutine()
				);
			});
		}

		private IEnumerator HideWinCount() {
			// Deferred for the same reason as ShowWinCount: the badge exists only after
			// BuildWinCount has run.
			return Routine2.Lazy(()=>{
				return Tween.Create(1f, 0f, 0.2f, 0f, Easing.easeInExpo)
				.OnUpdate((v) => {
					winCountView.scaleX = winCountView.scaleY = v;
				})
				.OnComplete(()=>{
					winCountView.RemoveFromDisplayList();
				})
				.ToRoutine();
			});
		}

		/// <summary>
		/// This private method hides the inherited one of the same name, so WinTask uses it. It
		/// always starts from scale 1, whatever REWARD_VIEW_MAX_SCALE holds.
		/// </summary>
		private IEnumerator HideRewardView() {
			return Tween.Create(1f, 0f, 0.2f, 0f, Easing.easeInExpo)
			.OnUpdate((v) => {
				rewardsViewContainer.scaleX = rewardsViewContainer.scaleY = v;
			})
			.OnComplete(()=>{
				rewardsViewContainer.RemoveFromDisplayList();
			})
			.ToRoutine();
		}
	}
}

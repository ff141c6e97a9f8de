/*
 * Abstract result screen for event battles: Show plays the inherited result sequence, then the
 * subclass's WinTask or LoseTask chosen by the battle result, then the back button. It also
 * provides a reward popup that subclasses put into those tasks. ShowRewardView places a container
 * near screen centre, fills it with the rewards view and a plate showing the chosen reward, and
 * scales it up from zero. HideRewardView shrinks the container and detaches it.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Battles.BattleMeta.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views {
	public abstract class EventResultView : ResultView {

		protected DisplayObjectContainer rewardsViewContainer;
		protected RewardsView rewardsView;
		/// <summary>
		/// Scale the show tween ends at and the hide tween starts from; a subclass can change it
		/// before either tween runs.
		/// </summary>
		protected float REWARD_VIEW_MAX_SCALE = 1f;

		public EventResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
		:base(asset, opponentView, result, rewardRegistry, isRecovering) {
			rewardsViewContainer = new DisplayObjectContainer();
		}

		protected override void SetNavigation() {
			nav = MainBattleBridge.CreateNavigationBar("對戰結果", PvPType.CUP);
			// Cancels the fluid scale so the bar keeps its authored size.
			nav.scaleY = nav.scaleX = 1f / UniSWFUtils.fluidScale;
			// Inserting below the last child keeps the header's topmost child drawn above the bar.
			header.addChildAt(nav, header.numChildren - 1);
			// Shifting left by half its width centres the bar on the header's origin.
			nav.x = nav.width / 2 * -1f;
		}

		protected IEnumerator ShowRewardView() {
			// Screen centre raised by 20 pixels, converted to this view's coordinates before it is
			// applied.
			var pos = new UnityEngine.Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2 - 20);
			pos = globalToLocal(pos);
			rewardsViewContainer.x = pos.x;
            rewardsViewContainer.y = UnityUtils.IsTablet ? pos.y - 30f : pos.y;
			// Starts hidden at zero scale; the show tween's start callback makes it visible.
			rewardsViewContainer.scaleX = rewardsViewContainer.scaleY = 0f;
			rewardsViewContainer.visible = false;

			// A tap clears the inherited waiting flag, and the listener removes itself so only the
			// first tap counts.
			rewardsViewContainer.addEventListener(MouseEvent.MOUSE_DOWN, (e) => {
				waiting = false;
				rewardsViewContainer.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
			});

			addChild(rewardsViewContainer);

			var mission = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "mission");
			var rewards = mission.getChildByName<MovieClip>("rewards");
			rewardsView = new RewardsView(rewards);
			rewardsView.Build(MainBattleBridge.EventWinCount());
			var plate = MainBattleBridge.CreateRewardPlateView();
			plate.Update(MainBattleBridge.ChoiceReward());
			plate.x = -plate.width / 2f;
			plate.y = 180f;

			// Negates and halves the asset's own offset, so an x of 100 becomes -50.
			rewardsView.x = -rewardsView.x / 2;
			rewardsView.y = -rewardsView.y / 2;
			rewardsViewContainer.addChild(plate);
			rewardsViewContainer.addChild(rewardsView);

			return Routine2.Serial(
				Tween.Create(0f, REWARD_VIEW_MAX_SCALE, 0.4f, 0f, Easing.easeOutBack)
				.OnStart(()=> {
					// The last event battle plays a different sound from the others.
					AudioManager.PlayAudioEvent(MainBattleBridge.IsLastEventBattle() ? "sfx_sys062_s" : "sfx_sys063_s");
					rewardsViewContainer.visible = true;
				})
				.OnUpdate((v)=>{
					rewardsViewContainer.scaleX = rewardsViewContainer.scaleY = v;
				})
				.ToRoutine()
			);
		}

		/// <summary>
		/// Scales from REWARD_VIEW_MAX_SCALE to zero in 0.2 seconds, then detaches the container so
		/// it does not linger into the next step.
		/// </summary>
		protected IEnumerator HideRewardView() {
			return Tween.Create(REWARD_VIEW_MAX_SCALE, 0f, 0.2f, 0f, Easing.easeInExpo)
			.OnUpdate((v) => {
				rewardsViewContainer.scaleX = rewardsViewContainer.scaleY = v;
			})
			.OnComplete(()=>{
				rewardsViewContainer.RemoveFromDisplayList();
			})
			.ToRoutine();
		}

		protected abstract IEnumerator WinTask();

		protected abstract IEnumerator LoseTask();

		/// <summary>
		/// Only the branch that matches the result is built; a result that is neither WIN nor LOSE
		/// gets an empty routine.
		/// </summary>
		public override IEnumerator Show() {
			return Routine2.Serial(
				base.Show(),
				this.Result == BattleResult.WIN ? WinTask() : this.Result == BattleResult.LOSE ? LoseTask() : Routine2.Empty(),
				ShowBackBtn()
			);
		}
	}
}

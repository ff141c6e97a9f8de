/*
 * Result screen for friend battles: the inherited result sequence is followed directly by the back
 * button, with no win or lose branches. The navigation bar uses the friend-battle style. Create
 * loads the "cont" clip from the battle-clear assets and wraps it in this view.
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
	public class PvPResultView : ResultView {

		protected MovieClip touchEvent;
		protected MovieClip _touchEventArea;

		public PvPResultView(MovieClip asset, DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
		:base(asset, opponentView, result, rewardRegistry, isRecovering) {}

		public static IDisplay Create(DisplayObject opponentView, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering) {
			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "cont");
			var WinView = new PvPResultView(asset, opponentView, result, rewardRegistry, isRecovering);
			return WinView;
		}

		public override IEnumerator Show() {
			return Routine2.Serial(
				base.Show(),
				ShowBackBtn()
			);
		}

		/// <summary>
		/// Places a display at the global content top, pushed down by the content margin and
		/// converted to local coordinates, then applies the shared content scale.
		/// </summary>
		private void LayoutContentTop(DisplayObject disp) {
			var pos = globalToLocal(_globalContentTop + new UnityEngine.Vector2(0f, _globalContentMargin));
			disp.x = pos.x;
			disp.y = pos.y;
			disp.scaleX = disp.scaleY = _contentScale;
		}

		protected override void SetNavigation()
		{
			// Same layout as the other result bars; only the PvP type differs.
			nav = MainBattleBridge.CreateNavigationBar("對戰結果", PvPType.VS_FRIEND);
			nav.scaleY = nav.scaleX = 1f / UniSWFUtils.fluidScale;
			header.addChildAt(nav, header.numChildren - 1);
			nav.x = nav.width / 2 * -1f;
		}
	}
}

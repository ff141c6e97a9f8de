/*
 * Shows the event deck list as a modal screen and reports back to the caller when it closes. The
 * constructor only stores the deck type, PvP ready type, battle area and dismiss delegate.
 * CreateTopViewController later hands them to an EventDeckListViewController, together with this
 * controller's Dismiss. When the list closes, Dismiss routes to DismissCallback. DismissCallback
 * records the Content to show next and invokes the caller's delegate at most once. Destroy can
 * also unload every material before the base teardown.
 */
using System;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class EventDeckModalNavigationController : ModalNavigationController
	{
		/// <summary>
		/// When true, Destroy calls MaterialManager.UnloadAllMaterials before the base teardown. It
		/// is fixed at construction.
		/// </summary>
		private bool mUnloadAllMaterialsOnDestroy;

		private DeckType mTargetDeckType;
		private PvPReadyType mPvPReadyType;
		private BattleAreaModel mBattleArea;

		/// <summary>
		/// Invoked at most once, because DismissCallback clears it after the first call.
		/// </summary>
		private Action<EventDeckModalNavigationController> mDismissCallback;

		/// <summary>
		/// デッキ一覧を表示するビューコントローラー。
		/// </summary>
		private EventDeckListViewController mDeckListViewController;

		/// <summary>
		/// 新しく<see cref="EventDeckModalNavigationController"/>のインスタンスを初期化します。
		/// </summary>
		/// <param name="container">親にしたい<see cref="DisplayObjectContainer"/>。</param>
		/// <param name="targetDeckType">選択中（対象）のデッキタイプ。</param>
		/// <param name="pvpReadyType">PvP準備のタイプ。</param>
		/// <param name="battleArea">引継ぎたいバトルエリア (PvPの編集画面とプレビュー間の値の連携に利用)。</param>
		/// <param name="connectLiveServerOnDismiss">解放時に、ライブサーバーに接続する場合はtrueを、接続しない場合はfalse。</param>
		/// <param name="unloadAllMaterialsOnDestroy">遷移アニメーション終了後にマテリアルをすべて解放する場合はtrueを、それ以外はfalse。</param>
		/// <param name="dismissCallback">解放時のデリゲート。</param>
		public EventDeckModalNavigationController(DisplayObjectContainer container, DeckType targetDeckType, PvPReadyType pvpReadyType, BattleAreaModel battleArea, bool connectLiveServerOnDismiss, bool unloadAllMaterialsOnDestroy, Action<EventDeckModalNavigationController> dismissCallback)
			: base(container, connectLiveServerOnDismiss)
		{
			this.mTargetDeckType = targetDeckType;
			this.mPvPReadyType = pvpReadyType;
			this.mBattleArea = battleArea;
			this.mDismissCallback = dismissCallback;
			this.mUnloadAllMaterialsOnDestroy = unloadAllMaterialsOnDestroy;
		}

		/// <summary>
		/// 解放後に表示される予定の<see cref="Content"/>。
		/// </summary>
		public Content ContentAfterDismiss { get; private set; }

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			// Runs before base.Destroy, so materials are released while the base controller still
			// exists.
			if (this.mUnloadAllMaterialsOnDestroy)
			{
				MaterialManager.UnloadAllMaterials();
			}

			this.mDeckListViewController = null;
			//----------------
			base.Destroy();
		}

		/// <summary>
		/// ContentAfterDismiss is set before the delegate runs, so the delegate can read it from
		/// the controller it receives. A second call only overwrites ContentAfterDismiss, because
		/// the delegate has already been cleared.
		/// </summary>
		public void DismissCallback(Content contentAfterDismiss)
		{
			this.ContentAfterDismiss = contentAfterDismiss;
			if (this.mDismissCallback != null)
			{
				this.mDismissCallback(this);
				this.mDismissCallback = null;
			}
		}

		#region Virtual Methods

		protected override AppViewController CreateTopViewController(Content destinationContent)
		{
			// Passes this.Dismiss as the list's close delegate. Closing the list therefore ends in
			// DismissCallback(Content.UNKNOWN). The reference is kept so Destroy can drop it.
			this.mDeckListViewController = new EventDeckListViewController(this.ContentView, this.mTargetDeckType, this.mPvPReadyType, this.mBattleArea, this.Dismiss);

			//----------------
			return this.mDeckListViewController;
		}

		protected override void Dismiss()
		{
			// Every close that goes through this override reports Content.UNKNOWN as the next
			// content.
			this.DismissCallback(Content.UNKNOWN);
		}

		#endregion
	}
}

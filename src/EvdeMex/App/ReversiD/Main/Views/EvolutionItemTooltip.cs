/*
 * Shows a tooltip plate for one evolution item. Update loads the item's material from an asset
 * bundle in a coroutine, draws it into a plate sprite anchored at its bottom centre, fades the
 * whole view in and slides the plate up. The running routine is kept in mTask, so each new Update
 * or Destroy stops the previous load before it can draw. With auto-hiding on, the same routine
 * calls Update(null) after its wait, which hides the view.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class EvolutionItemTooltip : AppDisplayObjectContainer
	{
		public int ItemIndex { get; set; }

		public string ItemId { get; private set; }

		private bool mAutoHidden = true;

		public bool MouseEnabled
		{
			get { return mPlate_mc.mouseEnabled; }
			set
			{
				mPlate_mc.mouseEnabled = mPlate_mc.mouseChildrenEnabled = value;
			}
		}

		private Routine2 mTask;

		private Sprite mPlate_mc;

		// mAutoHidden: 下から飛び出してしばらくして半透明で引っ込むかどうか
		public EvolutionItemTooltip(bool autoHidden = true)
		{
			mAutoHidden = autoHidden;

			AddChildren();
		}

		public override void Destroy()
		{
			mPlate_mc.graphics.clear();
			// Stopping the routine keeps its delayed Update(null) and any pending draw from
			// touching the plate after destroy.
			UnityUtils.StopCoroutine(mTask);
			base.Destroy();
		}

		// itemId: EVOアイテムID EvoItemIdでなくOriginItemId
		// loadedCallback: プレートを読込及び表示しているタイミング
		public void Update(string itemId, float centerX = 0f, float centerY = 0f, System.Action loadedCallback = null)
		{
			// Calling again with the id already shown toggles the tooltip off. For example, while
			// "A" is shown, Update("A") hides it and Update("B") switches to B.
			UnityUtils.StopCoroutine(mTask);

			if (ItemId != null && ItemId == itemId)
			{
				itemId = null;
			}

			ItemId = itemId;

			if (ItemId == null)
			{
				this.alpha = 0;
				RemoveTweens(this);
				return;
			}

			this.x = centerX;
			this.y = centerY;
			this.alpha = 0;

			RemoveTweens(this);
			// プレートロード / 表示 / 完了まで待って / 次に進化アイテムのプレートを表示するようにクリア
			mTask = Routine2.Serial(
				LoadEvoItem(loadedCallback),
				Routine2.Wait(2),
				Routine2.Func(() =>
			{
				if (mAutoHidden)
				{
					Update(null);
				}
			}));
			UnityUtils.StartCoroutine(mTask);
		}

		private void AddChildren()
		{
			AddAsset(null);
			AddPlate();
		}

		private void AddPlate()
		{
			mPlate_mc = new Sprite();
			mAsset_mc.addChild(mPlate_mc);
		}

		private IEnumerator LoadEvoItem(System.Action loadedCallback)
		{
			mPlate_mc.graphics.clear();
			if (ItemId == null)
			{
				yield break;
			}
			var request = AssetBundleUtils.LoadEvItemMaterial(ItemId, true);
			yield return request;
			UnityEngine.Material mat = request.GetMaterial();
			ShowPlates(mat, loadedCallback);
		}

		private void ShowPlates(UnityEngine.Material evoItemMaterial, System.Action loadedCallback)
		{
			mPlate_mc.graphics.clear();

			if (ItemId == null)
			{
				return;
			}
			if (evoItemMaterial != null)
			{
				UniSWFUtils.DrawMaterial(evoItemMaterial, mPlate_mc);
				// These offsets put the plate's bottom centre at this view's origin, which Update
				// placed at centerX, centerY.
				mPlate_mc.x = mPlate_mc.width * -0.5f;
				mPlate_mc.y = mPlate_mc.height * -1;
				if (loadedCallback != null)
				{
					loadedCallback();
				}
			}
			FadeIn(this, 0.2f);

			float toY = mPlate_mc.height * -1;
			// The plate starts 40 below its resting y and eases up to it over 0.3.
			mPlate_mc.y = toY + 40;
			MoveTo(mPlate_mc, mPlate_mc.x, toY, 0.3f, 0, true, "easeOutExpo");
		}
	}
}

/*
 * Shows a team's deck master restriction: the deck master's icon at 0.8 scale and its name with a
 * fixed suffix. When the deck master is DeckMaster.NULL, no asset, icon or name is built. In that
 * case RemoveIcon's null check lets Destroy still run.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Main.Helpers;
using LinkageSWF = EvdeMex.App.ReversiD.Assets.LinkageSWF;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class BWMatchDeckMasterLabel : BWMatchLabel
	{
		public BWMatchDeckMasterLabel(DeckMaster deckMaster, BWMatchTeam team) : base(team)
		{
			mDeckMaster = deckMaster;

			// 装備における「デッキマスター」（null）を選択している場合にアイコンと名前を表示しない
			if (mDeckMaster == DeckMaster.NULL)
				return;
			
			AddChildren();
		}

		private DeckMaster mDeckMaster;
		private DisplayObject mIcon_mc;

		public override void Destroy()
		{
			RemoveIcon();
			base.Destroy();
		}

		private void AddChildren()
		{
			AddAsset(null);
			AddIcon();
			AddName();
		}

		private void AddIcon()
		{
			mIcon_mc = SelectMenuIconFactory.DeckMasterAt(mDeckMaster);
			mIcon_mc.scaleX = mIcon_mc.scaleY = 0.8f;
			mAsset_mc.addChild(mIcon_mc);
		}

		private void AddName()
		{
			// The text comes from the base class helper and is filled with DeckMasterHelper's name
			// for the stored deck master.
			mName_txt = CreateNameLabel(67f, 7f, 330f);
			mName_txt.text = string.Format("{0}限定", DeckMasterHelper.GetName(mDeckMaster));
			mAsset_mc.addChild(mName_txt);
		}

		private void RemoveIcon()
		{
			if (mIcon_mc != null) {
				mAsset_mc.removeChild(mIcon_mc);
				mIcon_mc = null;
			}
		}
	}
}

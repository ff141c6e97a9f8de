/*
 * Shows one battle helper as a selectable cell: a body with card parameters, a select button and a
 * user-status footer, built on the CardTribeCellWithUserstatus clip. Update fills these parts from
 * an IBattleHelper.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Views;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class HelperCell : AbstractCardTribeCell
    {
        private CardTribeCellFooter mFooter_mc;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HelperCell(Action<ITableCell, bool> helperCardCallback, Action<ITableCell> selectCallback) : base(helperCardCallback, selectCallback)
        {
            AddChildren();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HelperCell() : this(null, null) { }

        /// <summary>
        /// 破壊メソッド
        /// </summary>
        public override void Destroy()
        {
            mFooter_mc.Destroy();
            base.Destroy();
        }

        // ==============
        // メソッド
        // ==============

        /// <summary>
        /// 見た目を更新する
        /// </summary>
        /// <param name="helper"></param>
        public void Update(IBattleHelper helper)
        {
            var helperCard = helper == null ? null : helper.HelperCard;
            // When there is no helper or no helper card, Update returns without touching anything,
            // so the cell keeps whatever it last showed.
            if (helperCard == null) return;

            // The body color depends on the card's tribe and on whether the helper is a
            // non-friend.
            SetBodyColor(helperCard.Tribe, helper.IsFriend == false);
            SetBodyParamaters(helperCard);
            mFooter_mc.Update(helper);
        }

        private void AddChildren()
        {
            // モーションのみあればいいので新規作成
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_TRIBE_CELL, "CardTribeCellWithUserstatus");
            asset_mc.stopAll();
            AddAsset(asset_mc);
            AddBody();
            AddButton(ButtonType.SELECT);
            AddFooter();
        }

        /// <summary>
        /// フッターの追加
        /// </summary>
        private void AddFooter()
        {
            // The footer wraps the asset's userstatus_mc part and is appended last, so it is drawn
            // above the body and the button.
            mFooter_mc = new CardTribeCellFooter(mAsset_mc.AsMovieClip("userstatus_mc"));
            mAsset_mc.addChild(mFooter_mc);
        }
    }
}

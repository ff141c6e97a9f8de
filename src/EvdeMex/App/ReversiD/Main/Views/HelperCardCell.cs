/*
 * Shows a tribe's helper card slot: a name header, a body tinted by tribe and a change button,
 * built on the CardTribeCellWithName clip. Update always refreshes the header and the body color,
 * and shows the card's parameters only when a card is given.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class HelperCardCell : AbstractCardTribeCell
    {
        /// <summary>
        /// Wraps the asset's name_mc part; it is created in AddChildren and destroyed in Destroy
        /// before the base is destroyed.
        /// </summary>
        private CardTribeCellHeader mHeader_mc;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="leaderCardCallback"></param>
        /// <param name="selectCallback"></param>
        public HelperCardCell(Action<ITableCell, bool> leaderCardCallback, Action<ITableCell> selectCallback) : base(leaderCardCallback, selectCallback)
        {
            AddChildren();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HelperCardCell() : this(null, null) { }

        /// <summary>
        /// 破壊メソッド
        /// </summary>
        public override void Destroy()
        {
            mHeader_mc.Destroy();
            mHeader_mc = null;
            base.Destroy();
        }

        // ==============
        // メソッド
        // ==============

        /// <summary>
        /// 見た目を更新する
        /// </summary>
        /// <param name="card"></param>
        /// <param name="tribe"></param>
        public void Update(Tribe tribe, ImmutableCardModel card)
        {
            mHeader_mc.Update(tribe, card);
            SetBodyColor(tribe);

            // ヘルパーがいないときは、ステータス表示を消す
            if (card == null)
            {
                // A null card means no helper is set, so the parameter area is hidden rather than
                // filled.
                SetBodyParametersVisibility(false);
            }
            else
            {
                SetBodyParametersVisibility(true);
                SetBodyParamaters(card);
            }
        }


        // =================================
        // プライベートメソッド
        // =================================

        private void AddChildren()
        {
            // モーションのみあればいいので新規作成
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_TRIBE_CELL, "CardTribeCellWithName");
            asset_mc.stopAll();
            AddAsset(asset_mc);
            AddBody();
            AddButton(ButtonType.CHANGE);

            // ネームツリーの追加
            mHeader_mc = new CardTribeCellHeader(mAsset_mc.AsMovieClip("name_mc"));
            // Inserted at index 0, so the header sits beneath every other child of the asset.
            mAsset_mc.addChildAt(mHeader_mc, 0);
        }
    }
}

/*
 * Cup view for the battle period, with the term fixed to BATTLE. It shows the progress plate and a
 * battle-start footer holding deck and start buttons, and hides the detail button. The footer's
 * stamina, start-button state and deck-button state come from BattleAreaHelper queries on the
 * cup's battle area. An APIClock tick handler refreshes the footer's stamina once the half-stamina
 * bonus has ended, then unregisters itself. Destroy unregisters the handler too.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Models;
    using pumpkin.display;
    using UnityEngine;

    /// <summary>
    /// カップのバトル期間の表示クラス
    /// </summary>
    public class CupBattleTermView : AbstractCupTermView
    {
        /// <summary>
        /// フッター
        /// </summary>
        private BattleStartFooterView mFooter_mc;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="progressCupTitleId">現在進行中のカップタイトルID</param>
        public CupBattleTermView(Rect rect, CupTitleId progressCupTitleId, CupInfoModel info) : base(rect, BattleScheduleTerm.BATTLE, info)
        {
            // Must be set before Build because AddPlate passes it to the plate.
            mDisplayCupTitlId = progressCupTitleId;

            // Build adds the asset, plate and footer, so the footer exists when
            // GetScrollAreaHeight reads its height.
            Build();
            InitButtons();

            // Registered after the footer exists, because OnTick updates it.
            APIClock.Instance.RegisterTickEvent(OnTick);
        }

        /// <summary>
        /// 削除
        /// </summary>
        public override void Destroy()
        {
            APIClock.Instance.UnregisterTickEvent(OnTick);
            RemoveFooter();

            base.Destroy();
        }

        /// <summary>
        /// バトル回数の吹き出しを表示する
        /// </summary>
        /// <param name="date"></param>
        /// <param name="battlecount"></param>
        /// <param name="term"></param>
        public override void ShowBattleCountBaloon(int date, int battlecount, BattleScheduleTerm term)
        {
            // Forwarded to the footer, which exists once the constructor has run.
            mFooter_mc.ShowBattleCountBaloon(date, battlecount, term);
        }

        /// <summary>
        /// レイアウトを整える
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
        }

        /// <summary>
        /// アセットを生成する
        /// </summary>
        /// <returns></returns>
        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupBattleTermView");
        }

        /// <summary>
        /// 子を追加
        /// </summary>
        protected override void AddChildren()
        {
            // The base creates the asset first; AddPlate then finds plate_mc inside it.
            base.AddChildren();

            AddPlate();
            // The footer is added before the scroll view, which AddScrollView inserts at index 0
            // so it stays behind the footer.
            AddFooter();
        }

        /// <summary>
        /// スクロールさせる領域の高さ
        /// </summary>
        /// <returns>高さ</returns>
        protected override float GetScrollAreaHeight()
        {
            // Only the area above the footer scrolls; for example, 1200 of content height with a
            // 200 footer leaves 1000.
            return mContentRect.height - mFooter_mc.height;
        }

        /// <summary>
        /// 詳細ボタンを設定する
        /// </summary>
        protected override void InitDetailButton()
        {
            var detail_btn = AsMovieClip(mAsset_mc, "detail_btn");
            // The clip is only hidden, so mDetailButton stays null and DestroyButtons skips it.
            detail_btn.visible = false;
        }

        /// <summary>
        /// ボタンの初期化
        /// </summary>
        private void InitButtons()
        {
            InitDetailButton();
        }

        /// <summary>
        /// フッターを追加
        /// </summary>
        private void AddFooter()
        {
            var battle_stamina = BattleAreaHelper.GetBattleStaminaNow(mCupInfo.BattleArea);
            // The footer's deck and start buttons go through SelectDeck and SelectStartBattle,
            // which call the stored callbacks.
            mFooter_mc = new BattleStartFooterView(DeckType.CUP, () => { SelectDeck(); }, () => { SelectStartBattle(); }, true);
            mFooter_mc.Update(battle_stamina);

            var cup_schedule = BattleAreaHelper.GetScheduleNow(mCupInfo.BattleArea);
            // The start button is darkened when there is no current schedule, or when the current
            // schedule is outside the battle term.
            if (cup_schedule == null || cup_schedule.Term != BattleScheduleTerm.BATTLE)
            {
                mFooter_mc.ChangeDarkStartButton(true);
            }

            var edit_deck = BattleAreaHelper.EditableDeckTerm(mCupInfo.BattleArea);
            // The deck button is darkened when the deck cannot be edited in the current term.
            if (!edit_deck)
            {
                mFooter_mc.ChangeDarkDeckButton();
            }

            addChild(mFooter_mc);
        }

        /// <summary>
        /// フッターの削除
        /// </summary>
        private void RemoveFooter()
        {
            if (mFooter_mc != null)
            {
                mFooter_mc.Destroy();
                removeChild(mFooter_mc);
                mFooter_mc = null;
            }
        }

        /// <summary>
        /// 時刻更新ごとにスタミナ半減ボーナスの終了を確認するコールバック
        /// </summary>
        /// <param name="sender">APIClock</param>
        /// <param name="args">APIClockのイベント引数</param>
        private void OnTick(object sender, APIClockEventArgs args)
        {
            var halfStaminaList = mCupInfo.BattleArea.BonusList;
            var comps = BattleAreaHelper.ExistHalfStaminaBonusNow(halfStaminaList);
            // Once no half-stamina bonus is active, the handler unregisters so this runs once, and
            // the footer shows the restored stamina cost.
            if (!comps)
            {
                APIClock.Instance.UnregisterTickEvent(OnTick);

                var battle_stamina = BattleAreaHelper.GetBattleStaminaNow(mCupInfo.BattleArea);
                mFooter_mc.Update(battle_stamina);
            }
        }
    }
}

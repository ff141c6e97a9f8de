/*
 * Shows a class-match battle record as a grid of right-aligned bitmap numbers, with six rows, one
 * per record type. Each row holds the battle count, the win count and the win rate as a percentage
 * with one decimal. The constructor stores the record and builds every number at once. AddChildren
 * calls AddLine once per row, and AddLine uses Create for each cell. Create adds each bitmap to
 * the asset clip and keeps it in mList so Destroy can release them before the base class is torn
 * down.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class ClassMatchBattleRecordView : AppDisplayObjectContainer
    {
        // 戦績情報
        private ImmutableBattleRecordModel mBattleRecord;

        // ビットマップ
        private List<BitmapFontDisplay> mList = new List<BitmapFontDisplay>();

        // コンストラクタ
        public ClassMatchBattleRecordView(MovieClip asset, ImmutableBattleRecordModel battleRecord) : base(asset)
        {
            // 戦績情報
            mBattleRecord = battleRecord;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // ビットマップの破棄
            mList.ForEach(mc => { mc.Destroy(); });

            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            // The row index fixes the vertical position, so TOTAL is always the top row and NORMAL
            // the bottom one.
            AddLine(0, mBattleRecord.GetBattleCount(RecordType.TOTAL));
            AddLine(1, mBattleRecord.GetBattleCount(RecordType.VARIETY));
            AddLine(2, mBattleRecord.GetBattleCount(RecordType.COMBO));
            AddLine(3, mBattleRecord.GetBattleCount(RecordType.CONTROL));
            AddLine(4, mBattleRecord.GetBattleCount(RecordType.BEAT_DOWN));
            AddLine(5, mBattleRecord.GetBattleCount(RecordType.NORMAL));
        }

        /// <summary>
        /// ビットマップの追加
        /// </summary>
        private void AddLine(int row, RecordCount record)
        {
            BitmapFontDisplay health = Create(record.BattleCount.ToString());
            BitmapFontDisplay attack = Create(record.BattleWonCount.ToString());
            // WonRate is scaled by 100 and formatted to one decimal, so a rate of 0.4567 is shown
            // as 45.7.
            BitmapFontDisplay cost = Create(string.Format("{0:f1}", record.WonRate * 100));
            health.x = 530;
            attack.x = 743;
            cost.x = 957;
            // Row 0 sits at y 160 and later rows start a further 68 below and step 53 each, so row
            // 1 is at 228, row 2 at 281 and row 5 at 440.
            var y = row == 0 ? 160 : 160 + 68 + 53 * (row - 1);
            health.y = attack.y = cost.y = y;
        }

        /// <summary>
        /// 表示オブジェクトの初期化を行う
        /// </summary>
        private BitmapFontDisplay Create(string value)
        {
            BitmapFontDisplay bitmap = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CLASS_BATTLE_RECORD100i,
                Align.RIGHT);
            // Only this list keeps the bitmaps; the locals in AddLine are dropped, so Destroy
            // relies on every cell passing through here.
            mList.Add(bitmap);
            bitmap.String = value;
            bitmap.Size = 44;
            mAsset_mc.addChild(bitmap);

            return bitmap;
        }
    }
}

/*
 * Shows one deck rule as a row of labels. Update clears the old display through Reset, then picks
 * frames and adds child clips to match the rule: an official-rule frame, a cost number, a target
 * deck-master icon, or a strip of required deck-master icons. Layout then places the two
 * deck-master clips and the main label from left to right. The main label clip and the cost text
 * are created once in the constructor and reused. The deck-master clips are rebuilt on each update
 * and are dropped by the Remove methods.
 */
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 指定ルールを表現するラベルを描画するクラス
    /// </summary>
    public class DeckRuleLabel : AbstractRuleLabel
    {
        // ======================================================================================
        // フィールド

        private IDeckRule mRule;
        private MovieClip mLabel_mc;            // ラベル
        private BitmapFontDisplay mCost_txt;    // コスト
        private MovieClip mDeckMaster_mc;       // 対象のデッキマスターの表示
        private MovieClip mNeedDeckMaster_mc;   // 必要なデッキマスターの表示

        // ======================================================================================
        // 各パートが持つデッキ情報更新用メソッド


        public DeckRuleLabel()
        {
            AddChildren();
        }

        /// <summary>
        /// Releases the rule and the cost text, then detaches every child clip this class created.
        /// </summary>
        public override void Destroy()
        {
            mRule = null;
            mCost_txt.Destroy();

            // The label was attached through AddAsset, so it is removed from mAsset_mc rather than
            // from this container.
            mAsset_mc.removeChild(mLabel_mc);
            mLabel_mc = null;

            RemoveDeckMaster();
            RemoveNeedDeckMaster();
        }

        /// <summary>
        /// デッキ情報を更新する
        /// </summary>
        public void Update(IDeckRule rule)
        {
            // The rule is stored before anything is drawn because AddCost reads mRule.DeckCost.
            mRule = rule;
            // Reset runs before the null check, so passing null clears the label and leaves it
            // empty.
            Reset();

            if (rule == null)
            {
                return;
            }
            // An official rule shows only frame 3 and returns before Layout; the label stays at x
            // 0, where Reset put it.
            if (rule.IsOfficialRule)
            {
                AddOfficialRule();
                return;
            }

            // A cost of 0 or less shows no cost. A cost and deck-master labels can appear
            // together.
            if (rule.DeckCost > 0)
            {
                // コスト上限
                AddCost();
            }

            // With no target deck master but some deck-master state, AddDeckMaster still runs and
            // shows frame 1 without an icon.
            if (rule.IsExistAnyDeckMasterState
                || rule.TargetDeckMaster != DeckMaster.NONE)
            {
                // 任意のボス特化レアリティ条件のデッキ
                AddDeckMaster(rule.TargetDeckMaster);
            }
            // Checks the same four kinds that AddNeedDeckMaster collects, so that method is only
            // entered when it will find at least one.
            if (rule.IsNeedDeckMaster(DeckMaster.CONTROL)
                || rule.IsNeedDeckMaster(DeckMaster.COMBINATION)
                || rule.IsNeedDeckMaster(DeckMaster.BEATDOWN)
                || rule.IsNeedDeckMaster(DeckMaster.DECK))
            {
                AddNeedDeckMaster(rule);
            }

            // Positions are set only after every child for this rule has been added, because
            // Layout reads their widths.
            Layout();
        }

        // ======================================================================================
        // オーバーライドメソッド

        protected override void Layout()
        {
            base.Layout();

            var x = 0f;
            // Clips that are missing or have zero width take no space. Example: deck-master width
            // 100, need width 60, spacing 8 gives positions 0 and 108, and the main label at 176.
            if (mDeckMaster_mc != null && mDeckMaster_mc.width > 0)
            {
                mDeckMaster_mc.x = x;
                x = mDeckMaster_mc.width + LABEL_SPACING;
            }
            if (mNeedDeckMaster_mc != null && mNeedDeckMaster_mc.width > 0)
            {
                mNeedDeckMaster_mc.x = x;
                x += mNeedDeckMaster_mc.width + LABEL_SPACING;
            }

            // The main label always comes last, after whatever deck-master clips were placed.
            mLabel_mc.x = x;
        }

        // ======================================================================================
        // プライベートメソッド

        /// <summary>
        /// 各子要素を作成する
        /// </summary>
        private void AddChildren()
        {
            // Created once and kept; Update only changes its frame and its cost child.
            mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "DeckRuleLabel");
            // Stopping all playback keeps the clip on the frame that gotoAndStop selects.
            mLabel_mc.stopAll();
            AddAsset(mLabel_mc);

            // The cost text is built here but only attached by AddCost.
            CreateCost();
        }

        /// <summary>
        /// 表示を初期化する
        /// </summary>
        private void Reset()
        {
            // Returns the label to x 0 on frame 1 and detaches the cost, so nothing from the
            // previous rule remains.
            mLabel_mc.x = 0;
            mLabel_mc.gotoAndStop(1);
            mLabel_mc.removeChild(mCost_txt);

            RemoveDeckMaster();
            RemoveNeedDeckMaster();
        }

        /// <summary>
        /// コストの表示を作成する
        /// </summary>
        private void CreateCost()
        {
            mCost_txt = BitmapFontDisplay.Create(
                LinkageSWF.MAIN_NUMBERS,
                NumberStyle.VERY_SOFT_PINK100,
                Align.CENTER,
                1f);
            // Fixed text size for the cost digits.
            mCost_txt.Size = 33;
        }

        /// <summary>
        /// デッキコストを追加する
        /// </summary>
        private void AddCost()
        {
            // Frame 2 is the cost layout; the number is placed at the fixed offset (113, 9) inside
            // the label.
            mLabel_mc.gotoAndStop(2);
            mCost_txt.x = 113;
            mCost_txt.y = 9;
            // Appending string.Empty turns the integer into text; for example, a cost of 30
            // becomes "30".
            mCost_txt.String = mRule.DeckCost + string.Empty;
            mLabel_mc.addChild(mCost_txt);
        }

        private void AddOfficialRule()
        {
            mLabel_mc.gotoAndStop(3);
        }

        /// <summary>
        /// ボスを追加する
        /// </summary>
        private void AddDeckMaster(ReversiD.Common.Essentials.DeckMaster deckMaster)
        {
            // Any earlier clip is removed first, so repeated calls never stack two clips.
            RemoveDeckMaster();

            mDeckMaster_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "DeckMasterRuleLabel");
            addChild(mDeckMaster_mc);
            // NONE shows frame 1 with no icon. Any other deck master shows frame 2 with its icon
            // at (14, 9).
            if (deckMaster == ReversiD.Common.Essentials.DeckMaster.NONE)
            {
                mDeckMaster_mc.gotoAndStop(1);
            }
            else
            {
                mDeckMaster_mc.gotoAndStop(2);
                var icon = CreateIcon(deckMaster);
                mDeckMaster_mc.addChild(icon);
                icon.x = 14;
                icon.y = 9f;
            }
        }

        /// <summary>
        /// 特化レアを追加する
        /// </summary>
        private void AddNeedDeckMaster(IDeckRule deckRule)
        {
            // Drops any previous strip before building a new one.
            RemoveNeedDeckMaster();

            // 特化レアを追加する
            var deckMasters = new System.Collections.Generic.List<ReversiD.Common.Essentials.DeckMaster>();
            // Icons appear in this order: COMBINATION, CONTROL, BEATDOWN, DECK. This differs from
            // the order of the checks in Update.
            if (deckRule.IsNeedDeckMaster(ReversiD.Common.Essentials.DeckMaster.COMBINATION))
            {
                deckMasters.Add(ReversiD.Common.Essentials.DeckMaster.COMBINATION);
            }
            if (deckRule.IsNeedDeckMaster(ReversiD.Common.Essentials.DeckMaster.CONTROL))
            {
                deckMasters.Add(ReversiD.Common.Essentials.DeckMaster.CONTROL);
            }
            if (deckRule.IsNeedDeckMaster(ReversiD.Common.Essentials.DeckMaster.BEATDOWN))
            {
                deckMasters.Add(ReversiD.Common.Essentials.DeckMaster.BEATDOWN);
            }
            if (deckRule.IsNeedDeckMaster(ReversiD.Common.Essentials.DeckMaster.DECK))
            {
                deckMasters.Add(ReversiD.Common.Essentials.DeckMaster.DECK);
            }
            if (deckMasters.Count == 0)
            {
                // If nothing is required, mNeedDeckMaster_mc stays null, so Layout skips it.
                return;
            }

            mNeedDeckMaster_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "DeckMasterRuleLabel");
            addChild(mNeedDeckMaster_mc);
            mNeedDeckMaster_mc.gotoAndStop(2);

            // The strip is a left cap, a stretchable body and a right cap; the icon container
            // starts right after the left cap.
            var label_mc = mNeedDeckMaster_mc.AsMovieClip("label_mc");
            var left_mc = label_mc.AsMovieClip("left_mc");
            var body_mc = label_mc.AsMovieClip("body_mc");
            var right_mc = label_mc.AsMovieClip("right_mc");

            var container = new DisplayObjectContainer();
            label_mc.addChild(container);
            container.x = left_mc.width;

            for (var i = 0; i < deckMasters.Count; i++)
            {
                var icon = CreateIcon(deckMasters[i]);
                container.addChild(icon);
                // Each icon is shifted by its own width plus 3. With icons 26 wide, the third icon
                // (i = 2) sits at x 58.
                icon.x = (icon.width + 3f) * i;
                icon.y = 10;

                // The body is stretched to the container's width after each icon, so after the
                // loop it covers all of them.
                body_mc.width = container.width;
            }
            // The right cap is moved to the end of the stretched body to close the strip.
            right_mc.x = body_mc.x + body_mc.width;
        }

        private MovieClip CreateIcon(ReversiD.Common.Essentials.DeckMaster deckMaster)
        {
            // Every deck-master icon here is requested with the size argument 26.
            return IconFactory.CreateDeckMaster(deckMaster, 26);
        }

        /// <summary>
        /// ボスの表示を削除する
        /// </summary>
        private void RemoveDeckMaster()
        {
            // Nulling the field lets Layout and later Remove calls skip it.
            if (mDeckMaster_mc != null)
            {
                removeChild(mDeckMaster_mc);
                mDeckMaster_mc = null;
            }
        }

        /// <summary>
        /// 特化レアの表示を削除する
        /// </summary>
        private void RemoveNeedDeckMaster()
        {
            if (mNeedDeckMaster_mc != null)
            {
                // Same pattern as RemoveDeckMaster, for the required-deck-master strip.
                removeChild(mNeedDeckMaster_mc);
                mNeedDeckMaster_mc = null;
            }
        }
    }
}

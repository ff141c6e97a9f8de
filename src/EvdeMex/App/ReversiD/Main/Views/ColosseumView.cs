/*
 * Shows the colosseum reward list in a vertical scroll view, with a start footer below it. The
 * constructor stores the content rect, scale, area and callbacks, adds the asset, title and
 * footer, scales the asset, and then builds the scroll view with one ColosseumRewardCell per
 * reward. The owner calls StartAnimation. It marks earlier rewards complete, can scroll to and
 * animate a just-received reward, and then scrolls to the progress cell. SlideCellsForFocusFrame
 * then pushes cells down to make room for the focus frame. Scrolling is turned off during these
 * scroll tweens and turned back on in FocusFrame. A tick handler registered in the constructor
 * refreshes the footer's stamina cost once the half-stamina bonus ends, then unregisters itself.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// コロシアム画面ビュー
    /// </summary>
    public class ColosseumView : AppDisplayObjectContainer
    {
        // 対象エリアのデータ
        private IBattleArea mArea;

        // mAsset_mc拡大率
        private float mResizedScale;

        // 表示コンテンツ領域のrect(タブバーヘッダー考慮済み)
        private Rect mContentRect;

        // カードボタン選択コールバック
        private Action<ImmutableRewardModel> mCardSelectCallback;

        // スタート画面へのコールバック
        private Action mStartCallback;

        // 出撃ボタンのコールバック
        private Action mSelectDeckCallback;

        // タイトル
        private MovieClip mTitle_mc;

        // スクロールビュー
        private ScrollView mScrollView_mc;

        // セル一覧
        private List<ColosseumRewardCell> mCells;

        // b001のスタート画面フッター
        private BattleStartFooterView mFooter_mc;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="rect">表示領域</param>
        /// <param name="area">対象エリアのデータ</param>
        /// <param name="cardSelectCallback">カードボタンタップ時のコールバック</param>
        /// <param name="selectDeckCallback">出撃ボタンタップ時</param>
        /// <param name="startCallback">スタートボタンタップ時</param>
        /// <remarks>b001専用のコールバック各々ある</remarks>
        public ColosseumView(Rect rect, IBattleArea area, Action<ImmutableRewardModel> cardSelectCallback, Action selectDeckCallback, Action startCallback)
        {
            // コンテンツ領域を格納
            this.mContentRect = rect;

            // 拡大率
            this.mResizedScale = this.mContentRect.width / 1024;

            // エリア情報をプロパティに保存
            this.mArea = area;

            // b001のコールバック
            this.mCardSelectCallback = cardSelectCallback;
            this.mSelectDeckCallback = selectDeckCallback;

            this.mStartCallback = startCallback;

            // 子を配置
            this.AddChildren();

            // basic、cardNavのレイアウトに伴って、
            // スクロール領域も移動するので、レイアウトの後にスクロールビューを配置する
            this.Layout();
            // AddScrollView centres the asset from its scaled width and sizes the viewport from
            // the footer height, so it needs both Layout and AddFooter done first.
            this.AddScrollView();

            // ティックイベントを登録
            APIClock.Instance.RegisterTickEvent(OnTick);
        }

        /// <summary>
        /// スクロール位置Y
        /// </summary>
        public float ScrollY { get; set; }

        /// <summary>
        /// デストラクタ
        /// </summary>
        public override void Destroy()
        {
            // ティックイベントを解除
            APIClock.Instance.UnregisterTickEvent(OnTick);

            // スクロールビュー削除
            this.RemoveScrollView();

            // セル削除
            this.RemoveCells();

            // スタート画面フッターを削除
            this.RemoveFooter();

            // Children are torn down before the base so their own Destroy calls run while they are
            // still attached.
            base.Destroy();
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        /// <param name="didGetReward">報酬ボタンを押したか</param>
        /// <param name="useAnimation">アニメーションを使うか</param>
        /// <param name="scrollYIfUnuseAnimation">アニメーションを使わない時のY点</param>
        public void StartAnimation(bool didGetReward, bool useAnimation, float scrollYIfUnuseAnimation)
        {
            // cell配列が存在しない場合は処理しない
            if (this.mCells == null)
            {
                // mCells is null before AddRewardCells has run and again after RemoveCells.
                return;
            }

            // 報酬のボタンを押して、アニメーションを使うかどうか
            bool isRewardAnimation = didGetReward && useAnimation;

            // 進捗を表示しているセルのID
            int fromIndex = BattleAreaHelper.GetProgressRewardIndex(this.mArea);

            // 報酬を受け取った直後は、直近の取得済みセル(1つ前)のIDまでスクロールする
            int toIndex = fromIndex;
            if (didGetReward)
            {
                // Right after a reward, the target is the cell just before progress; fromIndex 3
                // gives toIndex 2, while fromIndex 0 clamps to 0 and so turns the animation off
                // below.
                toIndex = Math.Max(0, fromIndex - 1);
            }

            // 取得済みのセルと進捗を表示しているセルが同じならアニメーションさせないようにする
            if (fromIndex == toIndex)
            {
                isRewardAnimation = false;
            }

            // 指定セルのIDより前のセルは、アニメーションせずにトロフィー表示
            this.mCells.ForEach(cell =>
            {
                // Cells before the target show their completed state at once, with no animation.
                if (cell.Index < toIndex)
                {
                    cell.CompleteReward();
                }
            });

            // The chain is: scroll 0.5s to the received cell with no focus, play its completion
            // animation, then scroll 0.4s to the progress cell with focus.
            if (isRewardAnimation)
            {
                // スクロールして、取得済み報酬のアニメーション後に進捗のセルへスクロール
                this.ScrollToCell(toIndex, 0.5f, false).OnComplete(() =>
                {
                    this.mCells[toIndex].StartCompleteRewardAnimation(0.1f).OnComplete(() =>
                    {
                        // The progress index is read again here, when the animation has finished,
                        // rather than reusing fromIndex.
                        this.ScrollToCell(BattleAreaHelper.GetProgressRewardIndex(this.mArea), 0.4f, true);
                    });
                });
            }
            else
            {
                if (!useAnimation)
                {
                    // 画面保存時に戻ってきたかの場合
                    // アニメーションを入れずに、スクロール位置をYで指定する
                    this.mScrollView_mc.ScrollY = scrollYIfUnuseAnimation;
                    this.SlideCellsForFocusFrame(toIndex, 0f);
                }
                else
                {
                    // アニメーションを使うが、直近受けた報酬がない場合は
                    // 進捗の領域にフォーカスをあてる
                    this.ScrollToCell(toIndex, 0.5f, true);
                }
            }
        }

        /// <summary>
        /// ビューのレイアウトを計算します。
        /// </summary>
        protected override void Layout()
        {
            // キャンバスサイズに合わせてコンテンツビューを拡大
            base.Layout();
            // The asset is drawn for a 1024-wide layout; a 768-wide content rect gives a scale of
            // 0.75.
            this.Scale(mAsset_mc, mResizedScale);
        }

        /// <summary>
        /// 子を配置
        /// </summary>
        private void AddChildren()
        {
            AddAsset(null);
            this.AddTitle();
            this.AddFooter();
        }

        /// <summary>
        /// タイトルを足す
        /// </summary>
        private void AddTitle()
        {
            this.mTitle_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COLOSSEUM, "RewardTitle");
            this.mAsset_mc.addChild(this.mTitle_mc);
        }

        /// <summary>
        /// スタート画面フッターを足す
        /// </summary>
        private void AddFooter()
        {
            // This is the stamina cost at this moment; OnTick recomputes it when the half-stamina
            // bonus ends.
            int need = BattleAreaHelper.GetBattleStaminaNow(mArea);

            // カップコロシアムの場合
            if (mArea.IsCupColosseum)
            {
                // デッキ選択画面が出るようにフッターを生成
                mFooter_mc = new BattleStartFooterView(
                    DeckType.CUP,
                    () => this.mSelectDeckCallback(),
                    () => this.mStartCallback(),
                    true);
            }
            else
            {
                // The cup colosseum footer also takes the deck selection callback; this one only
                // starts the battle.
                mFooter_mc = new BattleStartFooterView(() => this.mStartCallback(), true);
            }

            mFooter_mc.Update(need, 0);
            // 全ての報酬を受け取っている場合は出撃ボタンを暗くする
            if (BattleAreaHelper.IsAllRewardsReceived(mArea))
            {
                // The start button is darkened here only for its look; its start callback is still
                // wired.
                mFooter_mc.ChangeDarkStartButton(true);
            }

            // デイリーコロシアムの場合はリリアアイコンを表示するか
            if (mArea.IsDairyColosseum && LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM))
            {
                mFooter_mc.ShowLiliaIcon();
            }

            // （イベントコロシアム）戦闘画面へ行くときのSE
            if (!string.IsNullOrEmpty(this.mArea.StageSelectClick))
            {
                // The click sound is overridden only when the area supplies a non-empty value.
                mFooter_mc.SeClickEnabled = this.mArea.StageSelectClick;
            }

            // The footer is a child of this view, not of the asset, so mResizedScale does not
            // scale it.
            addChild(mFooter_mc);
        }

        /// <summary>
        /// スクロールビューを配置
        /// </summary>
        private void AddScrollView()
        {
            // The scaled asset is centred on the stage before it is moved into the scroll view.
            this.mAsset_mc.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
            // The viewport height leaves room for the footer. The two 20-unit values are scaled
            // with the asset, so at scale 0.75 they become 15.
            this.mScrollView_mc = new ScrollView(
                LayoutUtils.STAGE_W,
                this.mContentRect.height - this.mFooter_mc.BaseHeight,
                20 * this.mResizedScale,
                20 * this.mResizedScale,
                0f);

            // フッターの背面に配置
            this.addChildAt(this.mScrollView_mc, 0);
            // The scroll view starts at the top of the content rect, below any header the rect
            // excludes.
            this.mScrollView_mc.y = this.mContentRect.y;

            // スクロールした時の位置格納
            this.mScrollView_mc.ScrollCallback = now =>
            {
                // The latest scroll offset is kept in ScrollY so it can be read later, for example
                // to pass back as scrollYIfUnuseAnimation.
                this.ScrollY = now;
            };

            this.AddRewardCells();
        }

        /// <summary>
        /// 報酬セルを足す
        /// </summary>
        private void AddRewardCells()
        {
            // セル個数
            var i = 0;

            // 報酬ステージのタイトル消す分のスクロール位置を調整
            float rewardTitleHeight = 111 + this.mTitle_mc.y;

            // 各セルの高さ
            float heightPerCell = ColosseumRewardCell.CELL_RECT.height;

            // セル作成
            this.mCells = new List<ColosseumRewardCell>();
            mArea.Rewards.ForEach(reward =>
            {
                var cell = new ColosseumRewardCell(sender =>
                {
                    // カード押下を通知
                    if (this.mCardSelectCallback != null)
                    {
                        this.mCardSelectCallback(sender.Reward);
                    }
                });
                cell.Index = i;

                // 表示すべき必要な勝利数を取得
                int displayNeedWinCount = BattleAreaHelper.GetDisplayNeedWinCount(mArea, i);
                cell.Update(displayNeedWinCount, reward);
                // i is used and then incremented, so with a cell height of 200 and a title y of
                // 10, cell 0 sits at 121 and cell 1 at 321.
                cell.y = heightPerCell * i++ + rewardTitleHeight;

                this.mAsset_mc.addChild(cell);
                this.mCells.Add(cell);
            });

            // スクロールビューにアセットを配置
            this.mScrollView_mc.AddItem(this.mAsset_mc);

            // スクロールできる領域の高さを調整
            float contentH = this.mAsset_mc.height;

            // 下部に空き領域を空けるためにプラスで付与
            const float bottomViewBlank = 200;
            // The 200-unit blank is scaled like the content; at scale 0.75 it adds 150 below the
            // last cell.
            var bottomPos = bottomViewBlank * mAsset_mc.scaleX;
            this.mScrollView_mc.ContentSize = new Vector2(LayoutUtils.STAGE_W, contentH + bottomPos);

            // スクロールバー隠す
            this.mScrollView_mc.ScrollBarHidden = true;
        }
        
        /// <summary>
        /// フッターを削除
        /// </summary>
        private void RemoveFooter()
        {
            if (this.mFooter_mc != null)
            {
                this.mFooter_mc.Destroy();
                this.removeChild(this.mFooter_mc);
                this.mFooter_mc = null;
            }
        }
        
        /// <summary>
        /// スクロールビューを削除
        /// </summary>
        private void RemoveScrollView()
        {
            if (this.mScrollView_mc != null)
            {
                this.mScrollView_mc.Destroy();
                this.removeChild(this.mScrollView_mc);
            }
        }
        
        /// <summary>
        /// セル一覧を削除
        /// </summary>
        private void RemoveCells()
        {
            if (this.mCells != null)
            {
                this.mCells.ForEach(cell =>
                {
                    cell.Destroy();
                });
                // With mCells null, StartAnimation and SlideCellsForFocusFrame return early.
                this.mCells = null;
            }
        }

        /// <summary>
        /// スクロールエリアのセルにスクロールさせる
        /// </summary>
        /// <param name="toIndex">指定するセル id</param>
        /// <param name="time">開くのにかかる時間</param>
        /// <param name="withFocus">フォーカスするか</param>
        /// <returns>トゥイナー</returns>
        private TweenerObj ScrollToCell(int toIndex, float time, bool withFocus)
        {
            // スクロールする位置計算を行う
            float scrollY = this.mScrollView_mc.PaddingTop;

            // 表示するセルのIndex確定
            int index = Math.Min(toIndex, this.mArea.Rewards.Count - 1);
            // Index 0 scrolls to the top padding. Other cells scroll so the cell's scaled y sits
            // 20 below the padding; padding 15, y 521 and scale 0.75 give 15 - 390.75 + 20 =
            // -355.75.
            if (index > 0)
            {
                ColosseumRewardCell cell = this.mCells[index];
                scrollY -= cell.y * mAsset_mc.scaleX;
                scrollY += 20f;
            }

            // User scrolling stays off after this tween; FocusFrame turns it back on. A call with
            // withFocus false leaves it off until a later focused scroll.
            this.mScrollView_mc.ScrollEnabled = false;
            return this.mScrollView_mc.ScrollTo(scrollY, time, "easeOutExpo").OnComplete(() =>
            {
                if (withFocus)
                {
                    // フォーカスさせる
                    this.SlideCellsForFocusFrame(index, time == 0 ? 0f : 0.4f);
                }
            });
        }

        /// <summary>
        /// フォーカス分スライドさせる
        /// </summary>
        /// <param name="toIndex">指定するセル id</param>
        /// <param name="time">開くのにかかる時間</param>
        private void SlideCellsForFocusFrame(int toIndex, float time)
        {
            if (this.mCells == null)
            {
                return;
            }

            // 進捗が表示しているセルのID
            toIndex = Math.Min(toIndex, this.mArea.Rewards.Count - 1);

            if (time <= 0)
            {
                // The time-0 path writes y directly; the else branch tweens to the same targets
                // with MoveTo.
                this.mCells.ForEach(cell =>
                {
                    if (cell.Index < toIndex)
                    {
                        // 上にスライドさせない
                        return;
                    }
                    else if (cell.Index > toIndex)
                    {
                        // 下にスライドさせる
                        float posY = cell.y + cell.FocusTotalHeight;
                        // 進捗を表示しているセルIDより下に表示しているセルの位置を下げる
                        cell.y = posY;
                    }
                    else if (cell.Index == toIndex)
                    {
                        // 対象セルにフォーカスする
                        if (BattleAreaHelper.IsAllRewardsReceived(this.mArea))
                        {
                            // フォーカスが表示中
                            this.FocusFrame(cell, time);
                        }
                        else
                        {
                            float posY = cell.y + cell.FocusTopHeight;
                            cell.y = posY;
                            this.FocusFrame(cell, time);
                        }
                    }
                });
            }
            else
            {
                this.mCells.ForEach(cell =>
                {
                    if (cell.Index < toIndex)
                    {
                        // 上にスライドさせない
                        return;
                    }
                    else if (cell.Index > toIndex)
                    {
                        // 下にスライドさせる
                        float posY = cell.y + cell.FocusTotalHeight;

                        this.MoveTo(cell, cell.x, posY, time, 0, false, "easeOutExpo");
                    }
                    else if (cell.Index == toIndex)
                    {
                        // 対象セルにフォーカスする
                        if (BattleAreaHelper.IsAllRewardsReceived(this.mArea))
                        {
                            // フォーカスが表示中
                            this.FocusFrame(cell, time);
                        }
                        else
                        {
                            // フォーカス枠の上部分の高さだけ下にスライドさせる
                            float posY = cell.y + cell.FocusTopHeight;

                            // スライド完了後に枠を表示する
                            var tween = this.MoveTo(cell, cell.x, posY, time, 0, false, "easeOutExpo");
                            // The frame is shown only after the slide has finished.
                            tween.OnComplete(() =>
                            {
                                // フォーカスが表示中
                                this.FocusFrame(cell, time);
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// フォーカスフレーム
        /// </summary>
        /// <param name="cell">進捗が表示しているセル</param>
        /// <param name="time">時間</param>
        private void FocusFrame(ColosseumRewardCell cell, float time)
        {
            // Returns when there is no scroll view, so no focus animation starts.
            if (this.mScrollView_mc == null)
            {
                return;
            }

            // スクロール再開
            this.mScrollView_mc.ScrollEnabled = true;
            // This turns scrolling back on after ScrollToCell turned it off.
            this.mScrollView_mc.ScrollBarHidden = true;

            // 報酬リストの進捗部分に枠を表示する
            cell.StartFocusInAnimation(
                time,
                this.mArea.WinCount,
                BattleAreaHelper.RestNeedWonForProgressReward(mArea),
                BattleAreaHelper.IsAllRewardsReceived(this.mArea)).OnComplete(() =>
            {
                // 完了時は何もしない
            });
        }

        /// <summary>
        /// ティック時
        /// </summary>
        /// <param name="sender">sender オブジェクト</param>
        /// <param name="args">APIClockEventArgs オブジェクト</param>
        private void OnTick(object sender, APIClockEventArgs args)
        {
            // 半額になる時間か判定
            bool existHalfStaminaBonus = BattleAreaHelper.ExistHalfStaminaBonusNow(this.mArea.BonusList);
            // While a half-stamina bonus is active nothing happens. The first tick without one
            // unregisters the handler and refreshes the footer cost, so the refresh happens once.
            if (!existHalfStaminaBonus)
            {
                // 出撃スタミナ消費の半額が終了したのでティックイベント無効化
                APIClock.Instance.UnregisterTickEvent(OnTick);

                // スタート画面フッターのバナーテキストを更新
                int need = BattleAreaHelper.GetBattleStaminaNow(this.mArea);
                this.mFooter_mc.Update(need, 0);
            }
        }
    }
}

/*
 * Draws the reward row of a black/white match result in one of two modes. SetToday builds reward
 * thumbnails with "got" badges, the need-count numbers and the win count. SetTotal builds the need
 * counts and win count, then marks up to three reward slots already placed inside mContainer_mc's
 * "total_rewards" clip. Before adding, each Add* helper removes the displays it made on an earlier
 * call, so calling a Set* method again replaces them. Destroy frees the need counts, thumbnails
 * and win count it tracks.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Views;
    using EvdeMex.App.ReversiD.Models;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.swf;
    using pumpkin.text;
    using pumpkin.tweener;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Utils;
    using ReversiD.Utils;

    /// <summary>
    /// 白黒マッチの自分の結果の報酬表示
    /// </summary>
    public class BWMatchYourResultViewRewards : AppDisplayObjectContainer
    {
        /// <summary>
        /// 報酬を暗くするカラー
        /// </summary>
        private static readonly Color REWARD_DARKNESS_COLOR = ColorUtils.HexToColor(0x333333);

        /// <summary>
        /// コンテナ
        /// </summary>
        private DisplayObjectContainer mContainer_mc;

        /// <summary>
        /// 勝利回数
        /// </summary>
        private BitmapFontDisplay mWinCount_mc;

        /// <summary>
        /// 必要回数表示一覧
        /// </summary>
        private List<BitmapFontDisplay> mNeedWinCounts = new List<BitmapFontDisplay>();

        /// <summary>
        /// サムネイル一覧
        /// </summary>
        private List<RewardThumbnail> mRewardThumbnails = new List<RewardThumbnail>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="container_mc">コンテナ</param>
        public BWMatchYourResultViewRewards(DisplayObjectContainer container_mc)
        {
            mContainer_mc = container_mc;
        }

        /// <summary>
        /// 削除
        /// </summary>
        public override void Destroy()
        {
            RemoveRewardNeedWinCounts();
            RemoveRewardThumbnails();
            RemoveWinCount();
            base.Destroy();
        }

        /// <summary>
        /// 今日の戦績をセットします
        /// </summary>
        /// <param name="todayWinCount">今日の戦績数</param>
        /// <param name="todayRewards">今日の報酬</param>
        /// <param name="callback">コールバック</param>
        public void SetToday(int todayWinCount, List<ImmutableRewardModel> todayRewards, System.Action<RewardThumbnail> callback = null)
        {
            // Thumbnails come first, then need counts, then the win count, so the number displays
            // are added after the thumbnails.
            AddTodayRewards(todayWinCount, todayRewards, callback);
            // Takes each reward's win threshold, in list order, to show beneath the thumbnails.
            AddRewardNeedCounts(todayRewards.Select(reward => reward.NeedWinCount).ToList());
            AddWinCount(todayWinCount);
        }

        /// <summary>
        /// トータルの戦績をセットします
        /// </summary>
        /// <param name="totalWinCount">トータルの戦績数</param>
        /// <param name="rewardNeedWinCounts">必要数回数</param>
        /// <param name="isResultTerm">報酬取得が可能か</param>
        public void SetTotal(int totalWinCount, List<int> rewardNeedWinCounts, bool isResultTerm)
        {
            AddRewardNeedCounts(rewardNeedWinCounts);
            AddWinCount(totalWinCount);
            AddTotalRewardBadges(totalWinCount, rewardNeedWinCounts, isResultTerm);
        }

        /// <summary>
        /// 勝利数の追加
        /// </summary>
        /// <param name="value">必要な勝利回数</param>
        private void AddWinCount(int value)
        {
            RemoveWinCount();
            // Fixed rect in the container's coordinates; 80 is the font size passed to the
            // factory.
            var rect = new Rect(50, 107, 320, 70);
            mWinCount_mc = BitmapFontDisplayFactory.CreateSilverWinCount(this, value, 80.0f, rect);
        }

        /// <summary>
        /// 必要勝利回数の追加
        /// </summary>
        /// <param name="needWinCounts">戦績報酬</param>
        private void AddRewardNeedCounts(List<int> needWinCounts)
        {
            RemoveRewardNeedWinCounts();
            // The first number sits at x 405 and each next one is 186 further right, giving 405,
            // 591 and 777.
            var rect = new Rect(405, 167, 140, 50);
            needWinCounts.ForEach(
                (count) =>
                {
                    // Rect is a struct passed by value, so each display keeps the x it had at its
                    // own call.
                    var needWinCount = BitmapFontDisplayFactory.CreateSilverWinCount(this, count, 55.0f, rect);
                    rect.x += 186;
                    mNeedWinCounts.Add(needWinCount);
                });
        }

        /// <summary>
        /// サムネイルの追加
        /// </summary>
        /// <param name="winCount">戦績数</param>
        /// <param name="rewards">報酬</param>
        /// <param name="callback">コールバック</param>
        private void AddTodayRewards(int winCount, List<ImmutableRewardModel> rewards, System.Action<RewardThumbnail> callback)
        {
            RemoveRewardThumbnails();
            // Thumbnails start at x 423 and step by 190, giving 423, 613 and 803, all at y 30.
            int toX = 423;
            rewards.ForEach(reward => 
            {
                // The reward counts as earned once the threshold is reached; a win count of 5
                // against a NeedWinCount of 5 shows it as got.
                var showGot = winCount >= reward.NeedWinCount;

                // The variable is declared before the constructor call so the tap lambda can pass
                // this same thumbnail to callback.
                RewardThumbnail reward_mc = null;
                reward_mc = new RewardThumbnail(true, true, false, () =>
                {
                    if (callback != null)
                    {
                        callback(reward_mc);
                    }
                });
                reward_mc.Update(reward);
                Scale(reward_mc, 0.85f);

                addChild(reward_mc);

                // Earned rewards are tinted 0x333333 and a BadgeGot clip is laid over them; others
                // keep white, which means no tint.
                reward_mc.Asset.colorTransform = showGot ? REWARD_DARKNESS_COLOR : UnityEngine.Color.white;

                if (showGot)
                {
                    var got_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BadgeGot");
                    reward_mc.addChild(got_mc);
                    got_mc.x = 85;
                    got_mc.y = 85;
                    Scale(got_mc, 1.1f);
                }

                reward_mc.x = toX;
                reward_mc.y = 30;
                toX += 190;

                mRewardThumbnails.Add(reward_mc);
            });
        }

        /// <summary>
        /// トータルの場合の報酬へのバッチの追加
        /// </summary>
        /// <param name="totalWinCount">トータルの勝利回数</param>
        /// <param name="rewardNeedWinCounts">報酬取得条件のリスト</param>
        /// <param name="isResultTerm">報酬の取得が可能か</param>
        private void AddTotalRewardBadges(int totalWinCount, List<int> rewardNeedWinCounts, bool isResultTerm)
        {
            var total = AsMovieClip(mContainer_mc, "total_rewards");

            // During the result term the slot gets the "got" badge; otherwise it gets the "fix"
            // badge.
            var id = isResultTerm ? "BadgeGot": "BadgeFix";

            // The asset has three slots, reward_1 to reward_3. Counts beyond three are ignored,
            // and slots without a count are hidden.
            var max = 3;
            var count = rewardNeedWinCounts.Count;
            for (var index = 0; index < max; ++index)
            {
                var reward = AsMovieClip(total, "reward_" + (index + 1));
                var back = AsMovieClip(reward, "base");

                var exist = index < count;
                var shown = false;

                if (exist)
                {
                    // For example, with thresholds [3, 10, 20] and 12 total wins, slots 1 and 2
                    // get badges and darkened bases, and slot 3 stays plain.
                    shown = rewardNeedWinCounts[index] <= totalWinCount;
                }

                if (shown)
                {
                    var got = LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, id);
                    reward.addChild(got);
                    got.x = 98;
                    got.y = 111;
                }

                back.colorTransform = shown ? REWARD_DARKNESS_COLOR : UnityEngine.Color.white;
                reward.visible = exist;
            }
        }

        /// <summary>
        /// 勝利数の削除
        /// </summary>
        private void RemoveWinCount()
        {
            if (mWinCount_mc != null)
            {
                mWinCount_mc.Destroy();
                mWinCount_mc = null;
            }
        }

        /// <summary>
        /// 必要勝利数の削除
        /// </summary>
        private void RemoveRewardNeedWinCounts()
        {
            // The displays are destroyed and the list emptied, so the next AddRewardNeedCounts
            // starts fresh.
            mNeedWinCounts.ForEach((mc) => { mc.Destroy(); });
            mNeedWinCounts.Clear();
        }

        /// <summary>
        /// サムネイルの削除
        /// </summary>
        private void RemoveRewardThumbnails()
        {
            mRewardThumbnails.ForEach(mc =>
            {
                mc.Destroy();
                // Each thumbnail is detached from whatever parent it has, which is this view after
                // AddTodayRewards.
                mc.parent.removeChild(mc);
            });
            mRewardThumbnails.Clear();
        }
    }
}

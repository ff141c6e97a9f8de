namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Battles.Event;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Meta;
    using EvdeMex.App.ReversiD.Utils;
    using pumpkin.display;
    using pumpkin.text;
    using UnityEngine;

    /// <summary>
    /// バトル結果画面
    /// The end of a quest battle: the result (win, clear, lose, give up), the stage, the rewards
    /// (and those of a first clear), the rank up; a tap on it goes on.
    /// </summary>
    public class BattleClearView : DisplayObjectContainer, IDisplay, IColleague
    {
        private readonly MovieClip _asset;
        private readonly TextField _result;
        private readonly TextField _title;
        private readonly TextField _rewards;

        public static BattleClearView Create(BattleResult result, bool isRetryEnable, bool isEvent, List<Reward> rewards,
                                             List<Reward> fstTmRewards, bool haveChanceFirstPlayReward, RankUpInfo rankUpInfo, string title)
        {
            var view = new BattleClearView(result, isRetryEnable, rewards, fstTmRewards, title);
            UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);
            return view;
        }

        private BattleClearView(BattleResult result, bool isRetryEnable, List<Reward> rewards, List<Reward> fstTmRewards, string title)
        {
            name = "battleClearView";
            Result = result;
            IsRetryEnable = isRetryEnable;
            Rewards = rewards ?? new List<Reward>();
            FstTmRewards = fstTmRewards ?? new List<Reward>();

            _asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "battleClear");
            _asset.name = "asset";
            addChild(_asset);

            _result = new TextField();
            _result.name = "result";
            _result.text = ResultText(result);
            addChild(_result);

            _title = new TextField();
            _title.name = "title";
            _title.text = title ?? string.Empty;
            addChild(_title);

            _rewards = new TextField();
            _rewards.name = "rewards";
            _rewards.text = string.Join("\n", Rewards.Concat(FstTmRewards).Select(RewardText).ToArray());
            _rewards.y = 200;
            addChild(_rewards);

            // The screen's buttons (BattleEndState goes on by their names): back to the top, or,
            // after a loss that may be tried again and on the give-up screen (GiveupState: retry
            // goes back to play), retry and give up.
            var canRetry = isRetryEnable && (result == BattleResult.LOSE || result == BattleResult.GIVEUP);
            ShowButton("btn_top", !canRetry);
            ShowButton("btn_retry", canRetry);
            ShowButton("btn_giveup", canRetry);

            visible = false;
            Receivable = true;
        }

        private void ShowButton(string buttonName, bool show)
        {
            var button = _asset.getChildByName(buttonName);
            if (button != null)
            {
                button.visible = show;
            }
        }

        /// <summary>
        /// A reward as the game's reward views show it (ImmutableRewardModel.DetailName): gold as
        /// "1,000金幣" (its Name is the amount the server's result gave), a card as "name×1".
        /// </summary>
        private static string RewardText(Reward reward)
        {
            long gold;
            if (reward.Type == RewardType.GOLD && long.TryParse(reward.Name, out gold))
            {
                return string.Format("{0:#,0}金幣", gold);
            }
            return reward.IsCard ? reward.Name + "×1" : reward.Name;
        }

        private static string ResultText(BattleResult result)
        {
            switch (result)
            {
                case BattleResult.WIN: return "WIN";
                case BattleResult.CLEAR: return "STAGE CLEAR";
                case BattleResult.LOSE: return "LOSE";
                case BattleResult.GIVEUP: return "GIVE UP";
            }
            return result.ToString();
        }

        public BattleResult Result { get; private set; }
        public bool IsRetryEnable { get; private set; }
        public List<Reward> Rewards { get; private set; }
        public List<Reward> FstTmRewards { get; private set; }

        /// <summary>
        /// Where the label of the first clear's rewards is on the screen.
        /// </summary>
        public Vector2 FstTimeRewardLabelGlobalLoc
        {
            get { return localToGlobal(new Vector2(_rewards.x, _rewards.y)); }
        }

        public IEnumerator Show()
        {
            return Routine2.Func(() => visible = true);
        }

        public IEnumerator Hide()
        {
            return Routine2.Func(() => visible = false);
        }

        public void Destroy()
        {
            DestroyColleague();
            UniSWFUtils.RemoveFromDisplayList(this);
        }

        #region IColleague
        public void SendMessage(ITouchMessage message = null)
        {
            BattleEndTouchEventMediator.Instance.Listen(message);
        }

        /// <summary>
        /// The battle end's mediator turns the view's taps off (Disabled, as it goes) and on.
        /// </summary>
        public void Receive(ITouchMessage message)
        {
            if (message.TouchEvent == BattleUIEvent.Disabled || message.TouchEvent == BattleUIEvent.Enabled)
            {
                Receivable = message.TouchEvent == BattleUIEvent.Enabled;
            }
        }

        public bool Receivable { get; private set; }

        public void DestroyColleague()
        {
            Receivable = false;
        }
        #endregion
    }
}

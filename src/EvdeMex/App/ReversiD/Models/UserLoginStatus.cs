/*
 * Defines JSON-backed models for login bonuses, the logged-in user, and missions. The login bonus
 * base class parses the shared fields and rewards, and each subclass's private Parse runs after
 * the base constructor to add progress and time fields. LoginUserModel adds account, stamina, box
 * and currency state to UserModel. Its summary, helper and favorite objects are created as mutable
 * subclasses, so the Change and card methods can cast to those subclasses and update them in
 * place. The mission types hold single missions, and a list keeps one model per mission type and
 * sums their badges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using Zenject;
using AppCommon = EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
#pragma warning disable 0168

namespace EvdeMex.App.ReversiD.Models {
    /// <summary>
    /// Remain counts what is left before the continuous-login goal is reached. Both fields default
    /// to -1, so a missing remain never counts as achieved.
    /// </summary>
    public class ImmutableContinuouslyLoginBonusModel : ImmutableLoginBonusBaseModel {
        /// <summary>
        /// The base constructor parses the shared fields first, then this class's Parse adds the
        /// continuous-login fields.
        /// </summary>
        public ImmutableContinuouslyLoginBonusModel(SimpleJSON.JSONNode node) : base(node) {
            Parse(node);
        }

        public int ContinuousLoginCount { get; private set; }


        public int Remain { get; private set; }

        public bool IsAchievement {
            get { return this.Remain == 0; }
        }


        private void Parse(SimpleJSON.JSONNode node) {
            this.ContinuousLoginCount = ParseJSONValue(node, "continuous_login_count", -1);
            this.Remain = ParseJSONValue(node, "remain", -1);
        }
    }

    public class ImmutableDailyLoginBonusModel : ImmutableLoginBonusBaseModel {
        public const int MAX_REWARDS = 5;
        public ImmutableDailyLoginBonusModel(SimpleJSON.JSONNode node) : base(node) {
            Parse(node);
        }

        // ログイン総数
        public int IncreaseLoginCount { get; private set; }

        // ログイン進捗, id1から始まる
        public int Progress { get; protected set; }

        public override string Title {
            get {
                // This override ignores the server title that the base Parse stores and builds one
                // from the login total. For example, a count of 3 gives "總計3天的獎勵".
                return string.Format("總計{0}天的獎勵", IncreaseLoginCount);
            }
        }

        private void Parse(SimpleJSON.JSONNode node) {
            this.IncreaseLoginCount = ParseJSONValue(node, "increase_login_count", -1);
            this.Progress = ParseJSONValue(node, "progress", -1);
        }
    }

    /// <summary>
    /// All the bonus kinds share id, title, banner URL, the reward list, and an optional reward
    /// picked by index.
    /// </summary>
    public class ImmutableLoginBonusBaseModel : AppModel {
        public ImmutableLoginBonusBaseModel(SimpleJSON.JSONNode node) {
            Parse(node);
        }

        // ログインボーナスルールID
        public int ID { get; protected set; }

        // ログインボーナスタイトル
        public virtual string Title { get; protected set; }

        // 会得報酬
        // 0から開始されている
        public List<ImmutableRewardModel> Rewards { get; protected set; }

        // 選択式のときの報酬
        public ImmutableRewardModel DistReward { get; protected set; }

        public string BannerURL { get; private set; }

        private void Parse(SimpleJSON.JSONNode node) {
            this.ID = ParseJSONValue(node, "id", -1);
            this.Title = ParseJSONValue(node, "title", default(string));
            this.BannerURL = ParseJSONValue(node, "banner_url", default(string));
            // The lambda captures rewardIndex and increments it once per element. ToList runs the
            // query right away, so the rewards get indices 0, 1, 2 in array order.
            int rewardIndex = 0;
            Rewards = node["reward"].AsArray.Childs.Select(
                (SimpleJSON.JSONNode reward) => new ImmutableRewardModel(rewardIndex++, reward)
            ).ToList();

            // dist_reward is a zero-based index into Rewards. The default of -1 leaves DistReward
            // null, and 2 picks the third reward. An index past the end of the list throws
            // ArgumentOutOfRangeException.
            int dist = ParseJSONValue(node, "dist_reward", -1);
            if (dist >= 0) {
                DistReward = Rewards[dist];
            }
        }
    }

    /// <summary>
    /// Adds progress plus the period bounds and the receive deadline to the base fields. The times
    /// default to 0 and progress defaults to -1.
    /// </summary>
    public class ImmutableSevenDaysLoginBonusModel : ImmutableLoginBonusBaseModel {
        public const int MAX_REWARDS = 7;
        public ImmutableSevenDaysLoginBonusModel(SimpleJSON.JSONNode node) : base(node) {
            Parse(node);
        }


        // ログイン進捗, id1から始まる
        public int Progress { get; protected set; }

        // 継続期间の終了
        public double ToTime { get; private set; }

        // 継続期间の開始
        public double FromTime { get; private set; }

        // 報酬獲得期限
        public double ReceiveTime { get; private set; }

        private void Parse(SimpleJSON.JSONNode node) {
            this.Progress = ParseJSONValue(node, "progress", -1);
            this.FromTime = ParseJSONValue(node, "from_time", (double)0);
            this.ToTime = ParseJSONValue(node, "to_time", (double)0);
            this.ReceiveTime = ParseJSONValue(node, "receive_time", (double)0);
        }
    }

    public class ImmutableSpecialLoginBonusModel : ImmutableLoginBonusBaseModel {
        public ImmutableSpecialLoginBonusModel(SimpleJSON.JSONNode node) : base(node) {
            Parse(node);
        }


        // ログイン進捗, id1から始まる
        public int Progress { get; protected set; }

        // 継続期間の終了
        public double ToTime { get; private set; }

        // 継続期间の開始
        public double FromTime { get; private set; }

        /// <summary>
        /// Formats both bounds with the pattern "yyyy/MM/dd" and joins them with " - ". Missing
        /// times are 0, and they are still formatted.
        /// </summary>
        public string SpecialDuration {
            get {
                var from = Utils.DateTimeUtils.FormatFromUnixTime(this.FromTime, true, "yyyy/MM/dd");
                var to = Utils.DateTimeUtils.FormatFromUnixTime(this.ToTime, true, "yyyy/MM/dd");
                return from + " - " + to;
            }
        }

        private void Parse(SimpleJSON.JSONNode node) {
            this.Progress = ParseJSONValue(node, "progress", -1);
            this.FromTime = ParseJSONValue(node, "from_time", (double)0);
            this.ToTime = ParseJSONValue(node, "to_time", (double)0);
        }
    }

    public class ImmutableTimelyLoginBonusModel : ImmutableLoginBonusBaseModel {
        /// <summary>
        /// The bonus kind comes from the caller, not the JSON, and is assigned after Parse has run.
        /// </summary>
        public ImmutableTimelyLoginBonusModel(SimpleJSON.JSONNode node, LoginBonusModelType type) : base(node) {
            Parse(node);
            LoginBonusType = type;
        }


        // ログイン進捗, id1から始まる
        public int Progress { get; protected set; }

        public LoginBonusModelType LoginBonusType { get; protected set; }

        private void Parse(SimpleJSON.JSONNode node) {
            this.Progress = ParseJSONValue(node, "progress", -1);
        }
    }
}

namespace EvdeMex.App.ReversiD.Main.Models {
    public class LoginUserModel : UserModel, ILoginUser, IUser {
        /// <summary>
        /// Creates the summary, helper and favorite objects from null nodes. ReadNews,
        /// ReadReversiChannel and the card methods dereference them, so they must exist before
        /// those are called.
        /// </summary>
        public LoginUserModel() {
            this.Summary = CreateSummary(null);
            this.Helper = CreateHelper(null); // リンク後に変わりう
            this.Favorite = CreateFavorite(null); // リンク後に変わりうる
        }
        
        /// <summary>
        /// The body is empty; the fields come from the Parse override below.
        /// </summary>
        public LoginUserModel(SimpleJSON.JSONNode node) : base(node) {
        }
        
        // ユーザID
        public string UserUqId {
            get; private set;
        }


        // ユーザIDの表示用(4桁スペース2桁スペース4桁に区切る)
        public string DisplayUserUqId {
            // Inserts two spaces at index 4, then at index 10 of the lengthened string, which is
            // after the eighth original character. "123456789012" becomes "1234  5678  9012".
            // Insert throws when UserUqId has fewer than 8 characters, and the parameterless
            // constructor leaves UserUqId null.
            get {
                var displayString = UserUqId;
                displayString = displayString.Insert(4, "  ");
                displayString = displayString.Insert(10, "  ");
                return displayString;
            }
        }


        // 保有ゴールド
        public long Gold {
            get; protected set;
        }


        // 最大が確認されたランク
        public int MaxRank {
            get; protected set;
        }


        // 現在経験値
        public long Exp {
            get; protected set;
        }


        // 現在ランクに入った以後の累計経験値
        public long ExpProgress {
            get; protected set;
        }


        // 次のランクまでに必要な経験値
        public long NextRankExp {
            get; protected set;
        }


        // 現在スタミナ
        public int CurrentStamina {
            get; protected set;
        }


        // スタミナ最大値
        public int MaxStamina {
            get; protected set;
        }


        // 最大値かどうか
        public bool IsMaxStamina {
            // The check uses <=, so stamina above the maximum also counts as full.
            get { return (this.MaxStamina <= this.CurrentStamina); }
        }


        // 回復スピード(秒)
        public int RecoverySpeed {
            get; protected set;
        }


        // 最初の回復時間
        public double FirstRecoveryTime {
            get; protected set;
        }

        public double RecoveryCompleteTime {
            // The first recovery time plus one RecoverySpeed interval, in milliseconds, for each
            // point still missing after the first. With max 10, current 7, speed 300 and first
            // 1,000,000, the result is 1,000,000 + 2*300*1000 = 1,600,000. When stamina is full it
            // returns 0. The product is computed in int before it is added to the double.
            get { return !this.IsMaxStamina ? this.FirstRecoveryTime + ((this.MaxStamina - this.CurrentStamina - 1) * this.RecoverySpeed * 1000) : 0; }
        }


        // 魔法箱最大スロット
        public int MaxBoxSlot {
            get; protected set;
        }


        // カード所有限度
        public int MaxCost {
            get; protected set;
        }


        // 最大フレンド数に達したか
        public bool CanApplyFriend {
            // Stays true while CurrentFriend is strictly below MaxFriend, so reaching the limit
            // blocks new applications.
            get { return this.CurrentFriend < this.MaxFriend; }
        }


        // 浮くコイン
        public int VC {
            get; protected set;
        }


        public ImmutableSummaryModel Summary {
            get; protected set;
        }


        public int Strength {
            get; private set;
        }


        // 現在腕試し(期間・獲得状態)
        public ImmutableClassMatchStatusModel ClassMatch {
            get; protected set;
        }


        // 現在のバトルNo
        public string BattleNo {
            get; private set;
        }


        // 現在の対人用バトルNo
        public string PvPBattleNo {
            get; private set;
        }

        public bool IsOverMaxNormalBoxSlot {
            // Over means strictly above the slot limit, while the IsMax checks below also count
            // reaching it. With MaxBoxSlot 100 and 100 cards, IsMaxNormalBoxSlot is true and
            // IsOverMaxNormalBoxSlot is false.
            get { return (this.CurrentNormalCard > this.MaxBoxSlot); }
        }

        public bool IsOverMaxReinforceBoxSlot {
            get { return (this.CurrentReinforceCard > this.MaxBoxSlot); }
        }

        public bool IsMaxNormalBoxSlot {
            get { return (this.CurrentNormalCard >= this.MaxBoxSlot); }
        }

        public bool IsMaxReinforceBoxSlot {
            get { return (this.CurrentReinforceCard >= this.MaxBoxSlot); }
        }


        // チュートリアル状態
        public string TutorialStatus {
            get; protected set;
        }


        // リーリア状態
        public string LiliaStatus {
            get; protected set;
        }


        // 初回プレイ状態
        public FirstPlayStatus FirstPlayStatus {
            get; protected set;
        }


        // 逆のコイン 未設定の場合は0
        public long ReverseCoin {
            get; protected set;
        }


        // SNS連携促し
        public bool RemindSNSLink {
            get; protected set;
        }


        // 対戦のコイン
        public long BattleCoin {
            get; protected set;
        }


        // お気に入り一覧
        public ImmutableFavoriteSelectionModel Favorite {
            get; protected set;
        }


        // セッションの開始時刻
        public double JoinTime {
            get; protected set;
        }


        // 現在通常箱に入っているカード数
        public int CurrentNormalCard {
            get; protected set;
        }


        // 現在強化箱に入っているカード数
        public int CurrentReinforceCard {
            get; protected set;
        }


        // ログイン回数
        public int LoginCount {
            get; protected set;
        }


        // 腕試しに属する章ID
        public override ClassMatchId ClassMatchClassId {
            // ClassMatch is null on a model built with the parameterless constructor, so these
            // getters fall back to UNKNOWN or null instead of throwing.
            get {
                if (this.ClassMatch == null) {
                    return ClassMatchId.UNKNOWN;
                }
                return this.ClassMatch.ClassId;
            }
        }


        // 最後に集計を閲覧した腕試しの章のID
        public override ClassMatchId LastHighestClassId {
            get {
                if (this.ClassMatch == null) {
                    return ClassMatchId.UNKNOWN;
                }
                return this.ClassMatch.LastHighestClassId;
            }
        }


        // 最後に集計を閲覧した腕試しの階級のID
        public override string LastClassRankId {
            get {
                if (this.ClassMatch == null) {
                    return null;
                }
                return this.ClassMatch.LastClassRankId;
            }
        }


        // 初回ステータスの更新
        public void ChangeFirstPlayStatus(FirstPlayStatus newStatus) {
            this.FirstPlayStatus = newStatus;
        }


        // チュートリアル状態の変更
        public void ChangeTutorialStatus(string newStatus) {
            this.TutorialStatus = newStatus;
        }


        // リーリア状態の変更
        public void ChangeLiliaStatus(string newStatus) {
            this.LiliaStatus = newStatus;
        }


        // 現在通常箱に入っているカード数の変更
        public void ChangeCurrentNormalCard(int newValue) {
            this.CurrentNormalCard = newValue;
        }


        // 現在強化箱に入っているカード数の変更
        public void ChangeCurrentReinforceCard(int newValue) {
            this.CurrentReinforceCard = newValue;
        }


        // 現在の所持可能枚数の変更
        public void ChangeMaxBoxSlot(int slot) {
            this.MaxBoxSlot = slot;
        }


        // スタミナの変更
        public void ChangeStamina(int stamina) {
            this.CurrentStamina = stamina;
        }

        /// <summary>
        /// Replaces all four stamina inputs together, so RecoveryCompleteTime is computed from one
        /// consistent set of values.
        /// </summary>
        public void ChangeStamina(int currentStamina, int maxStamina, int recoverySpeed, double firstRecoveryTime) {
            this.ChangeStamina(currentStamina);
            this.MaxStamina = maxStamina;
            this.RecoverySpeed = recoverySpeed;
            this.FirstRecoveryTime = firstRecoveryTime;
        }

        // ユーザ名の変更
        public void ChangeUsername(string newName) {
            this.Username = newName;
        }


        // ユーザコメントの変更
        public void ChangeUserComment(string newComment) {
            this.UserComment = newComment;
        }


        // 現在の対人用バトルNoの変更
        public void ChangePvPBattleNo(string newNo) {
            this.PvPBattleNo = newNo;
        }


        // ゴールドの変更
        public void ChangeGold(long newGold) {
            this.Gold = newGold;
        }


        // 現在フレンド数の変更
        public void ChangeCurrentFrined(int newValue) {
            this.CurrentFriend = newValue;
        }


        // 浮くコインを変更
        public void ChangeVC(int newVC) {
            this.VC = newVC;
        }


        // 腕試しステータスの変更
        public void ChangeClassMatchStatus(ImmutableClassMatchStatusModel newStatus) {
            this.ClassMatch = newStatus;
        }


        // 二つ名の変更
        public void ChangeCupTitleId(CupTitleId newId) {
            if (this.CupTitleId == newId) {
                // nop. 変化ないのはさすがに無視していい
                return;
            }
            this.CupTitleId = newId;
        }


        // ニュースの更新
        public void ReadNews() {
            (this.Summary as MutableSummaryModel).ChangeNewsUpdate(false);
        }


        // リバちゃんの更新
        public void ReadReversiChannel() {
            (this.Summary as MutableSummaryModel).ChangeReversiChannelUpdate(false);
        }


        // 逆のコインの変更
        public void ChangeReverseCoin(long newValue) {
            this.ReverseCoin = newValue;
        }


        // SNS連携促しの変更
        public void ChangeRemindSNSLink(bool newValue) {
            this.RemindSNSLink = newValue;
        }


        // 対戦コイン数の変更
        public void ChangeBattleCoin(long newValue) {
            this.BattleCoin = newValue;
        }


        #region Card Logic
        // 指定カードの情報が存在すれば更新する 両方とも存在しない場合は何もしない
        public bool UpdateCardIfRequired(ImmutableCardModel card) {
            // Both updates are evaluated before the result is combined, so a card held both as
            // helper and as a favorite is updated in both places. The method returns true if
            // either one matched.
            if (card == null) {
                return false;
            }

            var result1 =
                this.HelperAsMutable.UpdateHelperCardIfExist(
                    card
                );

            var result2 =
                this.FavoriteAsMutable.UpdateFavoriteIfExists(
                    card
                );

            return result1 || result2;
        }


        // お気に入りリストの一括上書き
        public bool SetFavorites(List<ImmutableCardModel> cardList) {
            // A null list returns false and leaves the favorites unchanged; otherwise the whole
            // favorite list is replaced.
            if (cardList == null) {
                return false;
            }

            this.FavoriteAsMutable.SetFavorites(cardList);

            return true;
        }
        

        // ヘルパーを指定カードに変更
        public bool SetHelperCard(ImmutableCardModel card) {
            // A null card returns false without touching the current helper.
            if (card == null) {
                return false;
            }

            this.HelperAsMutable.SetHelperCard(card);

            return true;
        }
        

        /// <summary>
        /// A null id returns false; otherwise the result comes from the helper model.
        /// </summary>
        public bool RemoveHelperCardIfExist(string uqId) {
            if (uqId == null) {
                return false;
            }

            return this.HelperAsMutable.RemoveHelperCardIfExist(uqId);
        }


        /// <summary>
        /// These are hard casts and throw InvalidCastException if Helper or Favorite is not the
        /// mutable subclass. CreateHelper and CreateFavorite below always build the mutable
        /// subclass.
        /// </summary>
        private MutableHelperModel HelperAsMutable { get { return (MutableHelperModel)this.Helper; } }

        private MutableFavoriteSelectionModel FavoriteAsMutable { get { return (MutableFavoriteSelectionModel)this.Favorite; } }

        #endregion Card Logic

        /// <summary>
        /// Runs the base Parse first so that the inherited fields are set, then reads the login
        /// user's own fields, using zero, empty or null defaults when fields are missing.
        /// </summary>
        protected override void Parse(SimpleJSON.JSONNode node) {
            base.Parse(node);
            this.UserUqId = ParseJSONValue(node, "user_uqid", string.Empty);
            this.Gold = ParseJSONValue(node, "gold", (long)0);
            this.MaxRank = ParseJSONValue(node, "max_rank", 0);
            this.Exp = ParseJSONValue(node, "exp", (long)0);
            this.ExpProgress = ParseJSONValue(node, "exp_progress", (long)0);
            if (this.ExpProgress < 0) {
                // -1が返る場合はランクアップしていない前提で0にする
                this.ExpProgress = 0;
            }
            this.NextRankExp = ParseJSONValue(node, "next_rank_exp", (long)0);
            this.CurrentStamina = ParseJSONValue(node, "curr_stamina", 0);
            this.MaxStamina = ParseJSONValue(node, "max_stamina", 0);
            this.RecoverySpeed = ParseJSONValue(node, "recovery_speed", 0);
            this.FirstRecoveryTime = ParseJSONValue(node, "first_recovery_time", (double)0);
            this.MaxBoxSlot = ParseJSONValue(node, "max_box_slot", 0);
            this.MaxCost = ParseJSONValue(node, "max_cost", 0);
            this.VC = ParseJSONValue(node, "vc", 0);

            // A new mutable summary replaces any earlier one, so flags cleared by ReadNews are
            // reset from the JSON.
            this.Summary = CreateSummary(node["summary"]);

            this.Strength = ParseJSONValue(node, "strength", 0);

            // A ClassMatch object is always created here, even when the JSON has no class_match
            // field.
            this.ClassMatch = new ImmutableClassMatchStatusModel(node["class_match"]);

            this.BattleNo = ParseJSONValue<string>(node, "battle_no", null);
            this.PvPBattleNo = ParseJSONValue<string>(node, "pvp_battle_no", null);
            this.TutorialStatus = ParseJSONValue<string>(node, "tutorial_status", null);
            this.LiliaStatus = ParseJSONValue<string>(node, "lilia_status", null);

            // The raw integer is cast straight to the enum, with no range check.
            this.FirstPlayStatus = (FirstPlayStatus)node["firstplay_status"].AsInt;

            this.Strength = ParseJSONValue<int>(node, "strength", 0);

            this.ReverseCoin = ParseJSONValue<long>(node, "reverse_coin", 0L);
            this.RemindSNSLink = ParseJSONValue<bool>(node, "remind_sns_link", false);
            this.BattleCoin = ParseJSONValue<long>(node, "battle_coin", 0L);

            // Favorites are rebuilt from the favorite node each time Parse runs.
            this.Favorite = CreateFavorite(node["favorite"]);

            this.JoinTime = ParseJSONValue<double>(node, "join_time", 0d);

            this.CurrentNormalCard = ParseJSONValue<int>(node, "curr_normal_card", 0);
            this.CurrentReinforceCard = ParseJSONValue<int>(node, "curr_reinforce_card", 0);

            this.LoginCount = ParseJSONValue<int>(node, "login_count", 0);

            // An existing helper is kept as it is; the helper node is read only when no helper has
            // been set yet.
            if (this.Helper == null) {
                this.Helper = CreateHelper(node["helper"]);
            }
        }

        /// <summary>
        /// Each factory returns a mutable subclass behind an immutable type, and the casts in
        /// ReadNews and the AsMutable properties depend on that.
        /// </summary>
        protected ImmutableSummaryModel CreateSummary(SimpleJSON.JSONNode node) {
            return new MutableSummaryModel(node);
        }

        protected override Interfaces.IHelper CreateHelper(SimpleJSON.JSONNode node) {
            return new MutableHelperModel(node);
        }

        protected ImmutableFavoriteSelectionModel CreateFavorite(SimpleJSON.JSONNode node) {
            return new MutableFavoriteSelectionModel(node);
        }
    }

    // 情報更新オブジェクトが使い回しされるので10/14現在公開させている
    public class MutableSummaryModel : ImmutableSummaryModel {
        /// <summary>
        /// Adds only setters for the two flags; parsing stays in the base class.
        /// </summary>
        public MutableSummaryModel(SimpleJSON.JSONNode jsonNode) : base(jsonNode) {
        }

        // ニュースの更新
        public void ChangeNewsUpdate(bool isNew) {
            this.NewsUpdate = isNew;
        }

        // リバちゃんの更新
        public void ChangeReversiChannelUpdate(bool isNew) {
            this.ReversiChannelUpdate = isNew;
        }
    }
}

namespace EvdeMex.App.ReversiD.Main.Models {
    // ミッションモデル
    public class ImmutableMissionModel : AppModel, IMission {
        /// <summary>
        /// Type and group come from the caller and are set before Parse reads the rest from JSON.
        /// </summary>
        public ImmutableMissionModel(MissionType type, MissionGroup group, SimpleJSON.JSONNode node) {
            this.Type = type;
            this.Group = group;
            Parse(node);
        }

        // ミッション種類
        public MissionType Type { get; private set; }

        // ミッショングループ
        public MissionGroup Group { get; private set; }

        // ミッションID
        public int Id { get; private set; }

        // ミッションリンク先
        public string Link { get; private set; }

        // ミッション対象期間の開始時刻
        public double FromTime { get; private set; }

        // ミッション対象期間の終了時刻
        public double ToTime { get; private set; }

        // 報酬
        public ImmutableRewardModel Reward { get; private set; }

        // 連続達成回数
        public int ClearCount { get; private set; }

        // カウント
        public int Count { get; protected set; }

        // ミッションステータス
        public MissionStatus Status { get; protected set; }

        // ミッション詳細
        public string Description { get; protected set; }

        // コンプリートミッションのフラグ
        public bool IsCompleteMission { get; protected set; }

        // お知らせかどうか
        public bool IsNew { get; protected set; }

        // 通知が有効かどうか
        public bool NotificationEnabled { get; protected set; }

        // ミッション対象期間内かどうか
        public bool IsInSession(double now) {
            // The check is delegated to DateTimeUtils.IsDuration with the parsed bounds. ToTime is
            // -1 when to_time is missing.
            return DateTimeUtils.IsDuration(now, FromTime, ToTime);
        }

        // アクティブかどうか
        public bool IsActive(MissionGroup group) {
            // A mission from another group is never active. Within its group, any status other
            // than COMPLETE or UNKNOWN counts as active.
            if (group != Group) {
                return false;
            }
            return (Status != MissionStatus.COMPLETE && Status != MissionStatus.UNKNOWN);
        }

        private void Parse(SimpleJSON.JSONNode node) {
            Id = ParseJSONValue(node, "id", 0);
            Link = ParseJSONValue<string>(node, "link", null);
            FromTime = ParseJSONValue(node, "from_time", 0.0);
            ToTime = ParseJSONValue(node, "to_time", -1.0);
            // Each mission has one reward, always built with index 0.
            Reward = new ImmutableRewardModel(0, node["reward"]);
            ClearCount = ParseJSONValue(node, "clear_cnt", 0);
            Count = ParseJSONValue(node, "cnt", 0);
            // A missing status becomes PROGRESS, so such a mission counts as active in IsActive.
            Status = ParseEnum(node, "status", MissionStatus.PROGRESS);
            Description = ParseJSONValue(node, "desc", string.Empty);
            // These flags arrive as integers and only the value 1 means true. A 2 or a missing
            // field gives false.
            IsCompleteMission = ParseJSONValue(node, "is_complete_mission", 0) == 1;
            IsNew = ParseJSONValue(node, "is_new", 0) == 1;

            // Unlike the two flags above, this field is read directly as a bool.
            NotificationEnabled = ParseJSONValue<bool>(node, "notification", false);
        }
    }

    // ミッション種類リスト
    public class ImmutableMissionTypeListModel : AppModel {
        public ImmutableMissionTypeListModel(SimpleJSON.JSONNode node) {
            Parse(node);
        }

        /// <summary>
        /// Always builds all four mission types, each from its own child node, so the BEGINNER and
        /// TOTAL entries always exist.
        /// </summary>
        private void Parse(SimpleJSON.JSONNode node) {
            mMissionTypes = new Dictionary<MissionType, ImmutableMissionTypeModel>();
            mMissionTypes[MissionType.BEGINNER] = CreateMissionType(MissionType.BEGINNER, node["beginner"]);
            mMissionTypes[MissionType.DAILY] = CreateMissionType(MissionType.DAILY, node["daily"]);
            mMissionTypes[MissionType.EVENT] = CreateMissionType(MissionType.EVENT, node["event"]);
            mMissionTypes[MissionType.TOTAL] = CreateMissionType(MissionType.TOTAL, node["total"]);
        }

        // サーバーの現在日時
        public double CurrentTime { get; protected set; }

        protected Dictionary<MissionType, ImmutableMissionTypeModel> mMissionTypes;

        // ミッション種類モデルを返す
        public ImmutableMissionTypeModel GetMissionType(MissionType type) {
            // Returns null for any type outside the four that Parse creates.
            if (!mMissionTypes.ContainsKey(type)) {
                return null;
            }
            var ret = mMissionTypes[type];
            return ret;
        }

        // ベギナーミッションが完了しているかどうか
        public bool IsAllBeginnerMissionsCompleted() {
            // Indexes BEGINNER directly, which works because Parse always adds it.
            return mMissionTypes[MissionType.BEGINNER].IsBeginnerAllMissionsCompleted();
        }

        /// <summary>
        /// Sums the badges of every mission type. With badges 2, 1, 0 and TOTAL 3, the result is 6.
        /// </summary>
        public int GetTotalBadge() {
            int result = 0;
            foreach(var missionType in mMissionTypes.Keys) {
                var current = mMissionTypes[missionType];
                result += current.Badge;
            }
            return result;
        }

        /// <summary>
        /// Skips TOTAL, so with badges 2, 1, 0 and TOTAL 3, the result is 3.
        /// </summary>
        public int GetBadgeExceptTotal() {
            int result = 0;
            foreach (var missionType in mMissionTypes.Keys) {
                if (missionType != MissionType.TOTAL) {
                    result += mMissionTypes[missionType].Badge;
                }
            }
            return result;
        }

        /// <summary>
        /// Virtual so that a subclass can supply its own mission type model; Parse calls it once
        /// per type.
        /// </summary>
        protected virtual ImmutableMissionTypeModel CreateMissionType(MissionType type, SimpleJSON.JSONNode node) {
            return new ImmutableMissionTypeModel(type, node);
        }
    }
}

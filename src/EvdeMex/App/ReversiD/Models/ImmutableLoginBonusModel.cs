/*
 * Parses a login-bonus response into optional sub-models. Each is created only when its key
 * validates and otherwise stays null, Specials included. The Exist properties count a bonus only
 * when its model is non-null and has a DistReward, except the othelloto reward, which only needs
 * to be non-null. ExistNewLoginBonus combines all of them for the banner. Beginner and comeback
 * bonuses share one type. SevenDaysLoginBonusModel prefers the beginner bonus. DistRewards is
 * always built from the whole node. All values are set once in the constructor.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Models
{
    /// <summary>
    /// ログインボーナス取得結果モデル
    /// </summary>
    public class ImmutableLoginBonusModel : AppModel
    {
        public const float MAX_REWARDS = 16;

        // 発生予定のスペシャルログインボーナス
        public double ToSpecialTime { get; private set; }
        // スペシャルログインボーナス
        public List<ImmutableSpecialLoginBonusModel> Specials { get; private set; }
        // デイリーログインボーナス
        public ImmutableDailyLoginBonusModel DayilyLoginBonusModel { get; private set; }
        // 連続ログインボーナス
        public ImmutableContinuouslyLoginBonusModel ContinuousLoginBonusModel { get; private set; }
        // タイムリーログインボーナス-朝
        public ImmutableTimelyLoginBonusModel MorningLoginBonusModel { get; private set; }
        // タイムリーログインボーナス-昼
        public ImmutableTimelyLoginBonusModel NoonLoginBonusModel { get; private set; }
        // タイムリーログインボーナス-夜
        public ImmutableTimelyLoginBonusModel NightLoginBonusModel { get; private set; }
        //　タイムリログインボーナス
        public TimelyLoginBonusDTO TimelyLoginBonus {
            get {
                // Builds a new DTO on every access from the three current timely models, so
                // references are not kept between calls.
                return new TimelyLoginBonusDTO(MorningLoginBonusModel, NoonLoginBonusModel, NightLoginBonusModel);
            }
        }

        /// <summary>
        /// ビギナーログインボーナスが配布されていればそれを、
        /// なければカムバックログインボーナスを返す。
        /// どちらも配布されていなければnullを返す。
        /// </summary>
        public ImmutableSevenDaysLoginBonusModel SevenDaysLoginBonusModel {
            get {
                // Beginner wins only when it has a DistReward; for example, a beginner model with
                // a null DistReward plus a comeback model with a reward returns the comeback
                // model.
                return (mBeginnerLoginBonusModel != null && mBeginnerLoginBonusModel.DistReward != null) ?
                    mBeginnerLoginBonusModel : (
                            (mComebackLoginBonusModel != null && mComebackLoginBonusModel.DistReward != null) ? mComebackLoginBonusModel : null
                        );
            }
        }
        // 配布が止まっていてもキャスト経由で出してあげた方が良い場合用.
        public ImmutableSevenDaysLoginBonusModel BeginnerLoginBonusModel {
            get {
                // Unlike SevenDaysLoginBonusModel, returns the beginner model even when it has no
                // DistReward, or null when the key was absent.
                return mBeginnerLoginBonusModel;
            }
        }
        // おせろタブの特別ログインボーナス報酬
        public ImmutableRewardModel OthellotoRewardModel { get; private set; }
        // 配布物
        public ImmutableDistRewardsModel DistRewards { get; private set; }

        /** Bonusの存在チェック **/
        public bool ExistDayilyLoginBonusModel { get { return DayilyLoginBonusModel != null && DayilyLoginBonusModel.DistReward != null; } }
        public bool ExistTimelyLoginBonusModel
        {
            get {
                // && binds tighter than ||, so each line is one "present with a reward" test and
                // any single one makes the result true.
                return MorningLoginBonusModel != null && MorningLoginBonusModel.DistReward != null ||
                    NoonLoginBonusModel != null && NoonLoginBonusModel.DistReward != null ||
                    NightLoginBonusModel != null && NightLoginBonusModel.DistReward != null;
            }
        }
        public bool ExistSevenDaysLoginBonusModel {
            get {
                return mBeginnerLoginBonusModel != null && mBeginnerLoginBonusModel.DistReward != null ||
                    mComebackLoginBonusModel != null && mComebackLoginBonusModel.DistReward != null;
            }
        }

        public bool ExistOthellotoRewardModel
        {
            get { return OthellotoRewardModel != null; }
        }

        /// <summary>
        /// 全体的に新しいログインボーナスが配られているかのチェック.
        /// 実際のバナー表示用.
        /// </summary>
        /// <returns></returns>
        public bool ExistNewLoginBonus()
        {
            // Short-circuits in this order; the result is the same in any order.
            return ExistDayilyLoginBonusModel
                || ExistTimelyLoginBonusModel
                || ExistSevenDaysLoginBonusModel
                || ExistNewSpecialLoginBonus
                || ExistOthellotoRewardModel;
        }

        /// <summary>
        /// 実際に未受け取りの特別ログインボーナスが存在するかチェック
        /// </summary>
        public bool ExistNewSpecialLoginBonus
        {
            get
            {
                // Specials is null when sp_login_bonus was absent; the result is true only if at
                // least one special carries a DistReward.
                return Specials != null && Specials.Count > 0 &&
                    Specials.Any(x => x.DistReward != null);
            }
        }

        private ImmutableSevenDaysLoginBonusModel mBeginnerLoginBonusModel;
        private ImmutableSevenDaysLoginBonusModel mComebackLoginBonusModel;

        public ImmutableLoginBonusModel(JSONNode node, bool isSpecial = false)
        {
            Parse(node);
        }

        private void Parse(JSONNode node)
        {
            // 特別ログインボーナス
            if (ValidateJSONValue(node, "sp_login_bonus"))
            {
                // Each child of the array becomes one special model, in array order.
                var items = node["sp_login_bonus"].AsArray.Childs;
                Specials = items.Select(sp => new ImmutableSpecialLoginBonusModel(sp)).ToList();
            }
            // デイリーボーナス
            if (ValidateJSONValue(node, "daily_login_bonus"))
            {
                DayilyLoginBonusModel = new ImmutableDailyLoginBonusModel(node["daily_login_bonus"]);
            }
            // 連続ログインボーナス
            if (ValidateJSONValue(node, "continuous_login_bonus"))
            {
                ContinuousLoginBonusModel = new ImmutableContinuouslyLoginBonusModel(node["continuous_login_bonus"]);
            }
            // 朝のボーナス
            if (ValidateJSONValue(node, "morning_login_bonus"))
            {
                MorningLoginBonusModel = new ImmutableTimelyLoginBonusModel(node["morning_login_bonus"], LoginBonusModelType.MORNING);
            }
            // 昼のボーナス
            if (ValidateJSONValue(node, "afternoon_login_bonus"))
            {
                NoonLoginBonusModel = new ImmutableTimelyLoginBonusModel(node["afternoon_login_bonus"], LoginBonusModelType.NOON);
            }
            // 夜のボーナス
            if (ValidateJSONValue(node, "night_login_bonus"))
            {
                NightLoginBonusModel = new ImmutableTimelyLoginBonusModel(node["night_login_bonus"], LoginBonusModelType.NIGHHT);
            }
            // ビギナーログインボーナス
            if (ValidateJSONValue(node, "beginner_login_bonus"))
            {
                mBeginnerLoginBonusModel = new ImmutableSevenDaysLoginBonusModel(node["beginner_login_bonus"]);
            }
            // カムバックログインボーナス
            if (ValidateJSONValue(node, "comeback_login_bonus"))
            {
                mComebackLoginBonusModel = new ImmutableSevenDaysLoginBonusModel(node["comeback_login_bonus"]);
            }
            // おせろ特別ログインボーナス
            if (ValidateJSONValue(node, "othelloto_reward"))
            {
                OthellotoRewardModel = new ImmutableRewardModel(
                    node["othelloto_reward"]
                );
            }
            // 配布物
            DistRewards = new ImmutableDistRewardsModel(node);
        }

    }

    /// <summary>
    /// timelyログインボーナスモデル情報
    /// </summary>
    public class TimelyLoginBonusDTO {
        /// <summary>
        /// Stores the given references; any of them may be null.
        /// </summary>
        public TimelyLoginBonusDTO(ImmutableTimelyLoginBonusModel morningLoginbonusModel,
                      ImmutableTimelyLoginBonusModel noonLoginbonusModel,
                      ImmutableTimelyLoginBonusModel nightLoginbonusModel) {
            MorningLoginBonusModel = morningLoginbonusModel;
            NoonLoginBonusModel    = noonLoginbonusModel;
            NightLoginBonusModel   = nightLoginbonusModel;
        }

        /// <summary>
        /// タイムリーログインボーナス-朝
        /// </summary>
        public ImmutableTimelyLoginBonusModel MorningLoginBonusModel { get; private set; }

        /// <summary>
        /// タイムリーログインボーナス-昼
        /// </summary>
        public ImmutableTimelyLoginBonusModel NoonLoginBonusModel { get; private set; }

        /// <summary>
        /// タイムリーログインボーナス-夜
        /// </summary>
        public ImmutableTimelyLoginBonusModel NightLoginBonusModel { get; private set; }

        /// <summary>
        /// 表示対象時間のログインボーナスを返す.
        /// </summary>
        public ImmutableTimelyLoginBonusModel TargetLoginBonusModel {
            get {
                // Fixed priority of morning, then noon, then night. For example, a null morning, a
                // noon with no reward and a night with a reward return night; if none has a
                // reward, the result is null.
                if (MorningLoginBonusModel != null && MorningLoginBonusModel.DistReward != null) {
                    return MorningLoginBonusModel;
                } else if (NoonLoginBonusModel != null && NoonLoginBonusModel.DistReward != null) {
                    return NoonLoginBonusModel;
                } else if (NightLoginBonusModel != null && NightLoginBonusModel.DistReward != null) {
                    return NightLoginBonusModel;
                } else {
                    return null;
                }
            }
        }

    }
}

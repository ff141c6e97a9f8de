using System.Text;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// バトルカード
    /// A card as it fights: the card (with its own copies of its skills, since a battle sets their
    /// place and side) and what the battle adds: whether it leads the deck or came as a helper,
    /// its index in the piece atlas, whether a skill summoned it, and the order it was put in.
    /// </summary>
    public class BattleCard : MutableCardModel, IBattleCard
    {
        public BattleCard()
        {
        }

        public BattleCard(JSONNode json) : base(json)
        {
        }

        public BattleCard(ImmutableCardModel other) : base(other)
        {
            var battleCard = other as BattleCard;
            if (battleCard != null)
            {
                IsLeader = battleCard.IsLeader;
                IsHelper = battleCard.IsHelper;
                AtlasIndex = battleCard.AtlasIndex;
                IsSummoned = battleCard.IsSummoned;
                PutIndex = battleCard.PutIndex;
            }
        }

        public static BattleCard InitializeWithJSON(JSONNode json)
        {
            return new BattleCard(json);
        }

        /// <summary>
        /// A card of the card box (a helper's, for instance) made ready to fight.
        /// </summary>
        public static BattleCard ConvertFromICard(ICard card)
        {
            if (card == null)
            {
                return null;
            }
            var model = card as ImmutableCardModel;
            return model != null ? new BattleCard(model) : null;
        }

        [JsonProperty] public bool IsLeader { get; set; }

        [JsonProperty] public bool IsHelper { get; set; }

        [JsonProperty] public int AtlasIndex { get; set; }

        [JsonProperty] public bool IsSummoned { get; set; }

        [JsonProperty] public int PutIndex { get; set; }

        public IBattleCard Clone()
        {
            return new BattleCard(this);
        }

        /// <summary>
        /// A copy with its own uqid (a summoned card), its skills following it.
        /// </summary>
        public IBattleCard CloneWithNewUqid(string newUqID)
        {
            var card = new BattleCard(this);
            card.UqId = newUqID;
            card.IsSummoned = true;
            if (card.Skill_Primary != null)
            {
                card.Skill_Primary.Override_UqId(newUqID);
            }
            if (card.Skill_Secondary != null)
            {
                card.Skill_Secondary.Override_UqId(newUqID);
            }
            return card;
        }

        public JSONClass ToJSON_simple()
        {
            var json = new JSONClass();
            json["uid"] = UqId;
            json["id"] = Id;
            return json;
        }

        public bool Equals_ForTest(object obj)
        {
            var other = obj as IBattleCard;
            return other != null && other.UqId == UqId && other.Id == Id && other.HP == HP && other.ATK == ATK
                   && other.IsLeader == IsLeader && other.IsHelper == IsHelper;
        }

        public string ToDebugString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("[BattleCard {0} uid={1} HP={2} ATK={3} tribe={4}", Id, UqId, HP, ATK, Tribe);
            if (IsLeader) sb.Append(" leader");
            if (IsHelper) sb.Append(" helper");
            if (IsSummoned) sb.Append(" summoned");
            sb.Append("]");
            return sb.ToString();
        }
    }
}

/*
 * Holds one granted reward as a value that cannot be changed after it is built. It carries its
 * kind, asset id, rarity data, a first-acquired flag and an optional name. It is built either by
 * Create, which fills in defaults, or by JSON deserialization through the annotated constructor.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Meta
{
    public class Reward
    {
        public Reward()
        {
        }

        /// <summary>
        /// Newtonsoft uses this constructor when deserializing, matching JSON property names to
        /// parameter names; a missing name leaves Name null.
        /// </summary>
        [JsonConstructor]
        public Reward (RewardType type, string assetId, Rarity rarity, RarityType rarityType, bool isFirstAquiredChara, string name = null)
        {
            Type = type;
            AssetId = assetId;
            Rarity = rarity;
            RarityType = rarityType;
            IsFirstAquiredChara = isFirstAquiredChara;
            Name = name;
        }

        public string AssetId { get; private set; }
        public RewardType Type { get; private set; }
        public Rarity Rarity { get; private set; }
        public RarityType RarityType { get; private set; }
        public bool IsFirstAquiredChara { get; private set; }
        public bool IsCard { get { return Type == RewardType.CARD; } }
        public bool IsItem { get { return Type == RewardType.EVOITEM; } }
        public string Name { get; private set; }

        public static Reward Create(RewardType type, string assetId,
            Rarity rarity = Rarity.UNKNOWN,
            RarityType rarityType = RarityType.UNKNOWN,
            bool isFirstAquiredChara = false,
            string name = null)
        {
            // The object initializer can set the private setters because it runs inside the class;
            // omitted arguments give UNKNOWN rarity values, false and null.
            return new Reward()
            {
                AssetId = assetId,
                Type = type,
                Rarity = rarity,
                RarityType = rarityType,
                IsFirstAquiredChara = isFirstAquiredChara,
                Name = name
            };
        }

        public override string ToString()
        {
            // Rarity is printed only when its numeric value is not 0; otherwise an empty string
            // fills that slot, leaving two spaces before the flag.
            return string.Format("Reward [{0}] {1} {2} firstAquiredChara:{3}", 
                Type, AssetId, (int)Rarity == 0 ? string.Empty : Rarity.ToString(), IsFirstAquiredChara);
        }
    }
}

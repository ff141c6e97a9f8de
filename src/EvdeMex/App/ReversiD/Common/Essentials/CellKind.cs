/*
 * Parses a cell-kind word from skill data into yes/no tests by substring, so one word can pass
 * several tests: "public_dmg_a" is public, a damage cell and the smaller damage kind. Tribe and
 * SpecialCellType each pick one value from those tests by a fixed priority. GetFinalCellKind turns
 * a random kind into a concrete one, and ToString builds a Japanese label from an owner prefix and
 * a kind name.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    /// <summary>
    /// マスの種類
    /// A kind of cell as the skill parameters write it (cell_from / cell_to), for instance
    /// "any", "corner", "empty", "self_heal", "public_dmg_a", "enemy_god", "charabuff",
    /// "random": the effect it carries (a tribe bonus, a character buff, a special effect) and
    /// whose it is (self, enemy, private, public).
    /// </summary>
    public class CellKind
    {
        private readonly string _kind;

        public CellKind(string kind)
        {
            // Null becomes empty, and case and outer spaces are ignored, so " Self_Heal " reads
            // like "self_heal". An empty kind fails every test and prints as "マス".
            _kind = (kind ?? string.Empty).Trim().ToLowerInvariant();
        }

        private bool Has(params string[] words)
        {
            return words.Any(w => _kind.Contains(w));
        }

        public bool IsAny { get { return Has("any"); } }
        public bool IsRandom { get { return Has("random"); } }
        public bool IsCorner { get { return Has("corner"); } }
        public bool IsEmpty { get { return Has("empty", "none", "normal"); } }
        public bool IsSpecial { get { return Has("special"); } }

        /// <summary>
        /// "all" also counts as a character buff. IsBuff and IsTribe take in the narrower tests, so
        /// "god" counts as both a tribe and a buff.
        /// </summary>
        public bool IsCharaBuff { get { return Has("charabuff", "chara_buff", "all"); } }
        public bool IsGod { get { return Has("god"); } }
        public bool IsDemon { get { return Has("demon"); } }
        public bool IsDragon { get { return Has("dragon"); } }
        public bool IsTribe { get { return Has("tribe") || IsGod || IsDemon || IsDragon; } }
        public bool IsBuff { get { return Has("buff") || IsCharaBuff || IsTribe; } }

        public bool IsDmgA { get { return Has("dmga", "dmg_a"); } }
        public bool IsDmgB { get { return Has("dmgb", "dmg_b"); } }
        public bool IsDmg { get { return Has("dmg"); } }
        public bool IsHeal { get { return Has("heal"); } }
        public bool IsSAvoid { get { return Has("savoid"); } }
        public bool IsQuestion { get { return Has("question"); } }

        public bool IsSelfOnly { get { return Has("self"); } }
        public bool IsEnemyOnly { get { return Has("enemy"); } }
        public bool IsPrivate { get { return Has("private"); } }
        public bool IsPublic { get { return Has("public"); } }

        public Tribe Tribe
        {
            get
            {
                // Checked in order, so a word with both "god" and "charabuff" gives GOD.
                return IsGod ? Tribe.GOD : IsDemon ? Tribe.DEMON : IsDragon ? Tribe.DRAGON : IsCharaBuff ? Tribe.ALL : Tribe.UNKNOWN;
            }
        }

        public SpecialCellType SpecialCellType
        {
            get
            {
                // dmg_a wins over dmg_b, then heal, savoid and question in that order;
                // "enemy_heal" gives HEAL.
                return IsDmgA ? SpecialCellType.DMG_A : IsDmgB ? SpecialCellType.DMG_B : IsHeal ? SpecialCellType.HEAL :
                       IsSAvoid ? SpecialCellType.SAVOID : IsQuestion ? SpecialCellType.QUESTION : SpecialCellType.UNKNOWN;
            }
        }

        /// <summary>
        /// Eight kinds, picked by index in GetFinalCellKind.
        /// </summary>
        private static readonly string[] RandomKinds = { "charabuff", "god", "demon", "dragon", "dmg_a", "dmg_b", "heal", "savoid" };

        /// <summary>
        /// The kind a cell becomes: a random kind is drawn (the same for the same seed and cell),
        /// keeping the owner; any other kind is itself.
        /// </summary>
        public CellKind GetFinalCellKind(ICell cell, Region skillRegion, RandomSeed seed)
        {
            if (!IsRandom)
            {
                return this;
            }
            // The random kind's owner prefix carries over, checked as self, enemy, private, then
            // public.
            var owner = IsSelfOnly ? "self_" : IsEnemyOnly ? "enemy_" : IsPrivate ? "private_" : IsPublic ? "public_" : string.Empty;
            // Example: seed 5 and the cell at Col 2, Row 3 give 5 + 19 = 24, and 24 % 8 = 0, so
            // "self_random" becomes "self_charabuff". A null seed or null cell counts as 0.
            var n = (seed == null ? 0 : seed.Seed) + (cell == null ? 0 : cell.Col * 8 + cell.Row);
            var kinds = RandomKinds.ToList();
            // The mask clears the sign bit, so a sum that overflowed to a negative still yields an
            // index from 0 to 7: -1 becomes 2147483647, index 7, "savoid". The new kind is not
            // random, so calling this on it again returns it unchanged.
            return new CellKind(owner + kinds[(n & 0x7fffffff) % kinds.Count]);
        }

        private string OwnerText
        {
            get
            {
                return IsSelfOnly ? "自分の" : IsEnemyOnly ? "相手の" : IsPrivate ? "どちらかの" : IsPublic ? "共通の" : string.Empty;
            }
        }

        private string KindText
        {
            get
            {
                // Order matters: any and random are named before the special kinds, and each tribe
                // word is named before the generic buff.
                if (IsAny) return "すべてのマス";
                if (IsRandom) return "ランダムなマス";
                if (IsCorner) return "角マス";
                if (IsQuestion) return "？マス";
                if (IsDmgA) return "ダメージマス(小)";
                if (IsDmgB) return "ダメージマス(大)";
                if (IsHeal) return "回復マス";
                if (IsSAvoid) return "スキル無効マス";
                if (IsGod) return "神族マス";
                if (IsDemon) return "魔族マス";
                if (IsDragon) return "竜族マス";
                if (IsCharaBuff) return "全種族マス";
                if (IsSpecial) return "特殊マス";
                if (IsTribe || IsBuff) return "種族マス";
                if (IsEmpty) return "通常マス";
                return "マス";
            }
        }

        public override string ToString()
        {
            return OwnerText + KindText;
        }

        /// <summary>
        /// The kind as what a cell is changed to.
        /// </summary>
        public string ToStringForCellTo()
        {
            // An empty kind drops the owner: "self_normal" gives "通常マス" here but "自分の通常マス" from
            // ToString.
            return IsEmpty ? "通常マス" : OwnerText + KindText;
        }
    }
}

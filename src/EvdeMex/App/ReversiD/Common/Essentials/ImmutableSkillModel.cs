/*
 * Holds one skill definition and derives its classification from the skill id. The text before the
 * first underscore picks an Effect name, regular expressions over the id set Comboable, IsTrap and
 * IsAura, and CommonDefinition gives the SkillType. Instances come from the JSON factory
 * InitializeWithJSON, the explicit-value constructor, the Json.NET constructor used when restoring
 * a serialized model, or the copy constructor behind Clone. Parameters live in the SimpleJSON tree
 * Param and are mirrored as the string ParamStr, the only form that is serialized, so every change
 * to Param also refreshes ParamStr. Each instance gets a fresh, unserialized Guid, while equality
 * and hashing go by UqId and the skill's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils.Essentials;
using Newtonsoft.Json;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public class ImmutableSkillModel : Interfaces.ISkillDef
    {
        /// <summary>
        /// Builds a model from explicit values in the same order as the JSON constructor. Unlike
        /// that constructor, it leaves SortNo and MaxParam unset, takes IsAura from the argument
        /// rather than the id, and never swaps 5C for 5D.
        /// </summary>
        public ImmutableSkillModel(string uqid, string id, string name, string description, int level, int maxLevel, bool keep, bool icon, string lifeTime_Begin, string lifeTime_End, string exec, string method, string condition_start, string condition, bool isPrimary, bool isAura, JSONNode parameter, JSONNode variable, JSONNode constant, JSONNode summon, string silverBulletType)
        {
            Guid = System.Guid.NewGuid();

            UqId = uqid;
            Id = id;
            Name = name;
            Description = description;
            Level = level;
            MaxLevel = maxLevel;
            Keep = keep;
            Icon = icon;
            LifeTime_Begin = lifeTime_Begin;
            LifeTime_End = lifeTime_End;
            // The split result is copied into a mutable list so later steps can replace or edit
            // it.
            InvokeTiming = ArrayToList(exec.Split(','));
            Method = method;
            Condition_Start = condition_start;
            Condition = condition;
            IsPrimary = isPrimary;
            // Id must be assigned before this and the two following lines, which all read it.
            Type = CommonDefinition.SkillIdToSkillType(Id);
            // The match is unanchored, so any id with at least one character before "_C" or "_SC"
            // counts, e.g. "BF_SC1" or "DMG_C2".
            Comboable = Regex.Match(Id, ".+_S?C").Success;
            // Only the part before the first underscore matters: "CRSBF_T1" gives "CRSBF", which
            // maps to "Curse&Buff".
            Effect = ResolveEffect(Id.Split('_')[0]);
            SilverBulletType = silverBulletType;
            // Param wraps the raw parameter under "param" and adds "var" and "const" only when
            // they are given, so readers must expect those keys to be absent.
            var param = new JSONClass();
            param["param"] = parameter;
            if (variable != null)
            {
                param["var"] = variable;
            }
            if (constant != null)
            {
                param["const"] = constant;
            }
            Param = param;
            if (Type == SkillType.SUMMON)
            {
                // Runs after Param is assigned because SetupSummon writes the summoned card's name
                // into Param["param"]. This path always uses a new BattleSummonedCardFactory.
                SetupSummon(summon, new Battles.Core.Models.BattleSummonedCardFactory());
            }
            SetupSacrifice(Param);
            // True for the combined effect names such as "Curse&Burn" or "Buff&Heal".
            IsComposite = System.Linq.Enumerable.Contains(Effect, '&');
            // Computed only after the summon name has been written, so the string carries it too.
            ParamStr = Param.ToString();
            // Needs Id and IsPrimary to be set above.
            InvokeTiming = ResolveInvokeTiming(this);
            // Matches ids such as "DMG_T2" or "DMG_T2_1"; the pattern is unanchored, so it may
            // appear anywhere after the first character.
            IsTrap = Regex.IsMatch(Id, ".+_T\\d+_?\\d?");
            IsAura = isAura;
        }

        /// <summary>
        /// Reads one skill entry keyed by short names such as "exec", "cond_st", "value" and
        /// "effect_id". The steps run in the same order as in the public constructor, plus SortNo,
        /// an id-based IsAura, the counter timing swap and the optional max-level parameters.
        /// </summary>
        private ImmutableSkillModel(JSONNode json, bool isPrimary, string uqid, Interfaces.ISummonedCardFactory sFactory)
        {
            Guid = System.Guid.NewGuid();

            UqId = uqid;
            Id = json["id"].Value ?? "NOID";
            Name = json["name"].Value ?? "スキルはありません。";
            Description = json["desc"].Value ?? string.Empty;
            Level = json["level"].AsInt;
            MaxLevel = json["max_level"].AsInt;
            Keep = json["keep"].AsBool;
            Icon = json["icon"].AsBool;
            LifeTime_Begin = json["birth"].Value;
            LifeTime_End = json["die"].Value;
            // "exec" is a comma-separated list of timing codes; a value with no comma yields a
            // single entry.
            InvokeTiming = ArrayToList(json["exec"].Value.Split(','));
            Method = json["method"].Value;
            Condition_Start = json["cond_st"].Value;
            Condition = json["cond"].Value;
            SortNo = json["no"].AsInt;
            IsPrimary = isPrimary;
            Type = CommonDefinition.SkillIdToSkillType(Id);
            Comboable = Regex.Match(Id, ".+_S?C").Success;
            Effect = ResolveEffect(Id.Split('_')[0]);
            SilverBulletType = json["effect_id"].Value;

            JSONClass param = new JSONClass();
            param["param"] = json["value"];
            if (json["var"] != null)
            {
                param["var"] = json["var"];
            }
            if (json["const"] != null)
            {
                param["const"] = json["const"];
            }
            Param = param;

            if (Type == SkillType.SUMMON)
            {
                SetupSummon(json["summon"], sFactory);
            }
            SetupSacrifice(Param);

            IsComposite = System.Linq.Enumerable.Contains(Effect, '&');
            ParamStr = Param.ToString();
            InvokeTiming = ResolveInvokeTiming(this);
            IsTrap = Regex.IsMatch(Id, ".+_T\\d+_?\\d?");
            // An id such as "BF_A2" or "BF_A2_1" marks an aura.
            IsAura = Regex.IsMatch(Id, ".+_A\\d+_?\\d?");

            // For COUNTER skills the code "5C" is replaced by "5D". Remove drops the first
            // occurrence and Add appends, so "5D" ends up last in the list.
            if (InvokeTiming.Contains("5C") && Type == SkillType.COUNTER)
            {
                InvokeTiming.Remove("5C");
                InvokeTiming.Add("5D");
            }

            // Max-level values get their own tree under "max_value". The card is read from the
            // separate "max_value_summon" key only when that tree has a "summon" entry.
            if (json["max_value"] != null)
            {
                JSONClass maxParam = new JSONClass();
                maxParam["max_value"] = json["max_value"];
                MaxParam = maxParam;
                if (MaxParam["max_value"]["summon"] != null)
                {
                    SetupMaxSummon(json["max_value_summon"], sFactory);
                }
            }
        }

        /// <summary>
        /// Leaves every property at its default apart from Guid.
        /// </summary>
        public ImmutableSkillModel()
        {
            Guid = System.Guid.NewGuid();
        }

        /// <summary>
        /// Used by Json.NET to restore a serialized model. Param is rebuilt by parsing paramstr
        /// because Param itself is not serialized; MaxParam and MaxSummon are not restored.
        /// </summary>
        [JsonConstructor]
        public ImmutableSkillModel(string id, string uqid, string name, string description, int level, int maxLevel, bool keep, bool icon, string lifeTime_Begin, string lifeTime_End, List<string> invokeTiming, string effect, string method, string condition_start, string condition, bool isPrimary, bool comboable, bool isAura, bool isTrap, SkillType type, ILocation location, Region region, string paramstr, int sortNo, IBattleCard summon, bool hasSacrifice, bool isComposite, string silverBulletType)
        {
            Id = id;
            UqId = uqid;
            Name = name;
            Description = description;
            Level = level;
            MaxLevel = maxLevel;
            Keep = keep;
            Icon = icon;
            LifeTime_Begin = lifeTime_Begin;
            LifeTime_End = lifeTime_End;
            InvokeTiming = invokeTiming;
            Effect = effect;
            Method = method;
            Condition_Start = condition_start;
            Condition = condition;
            Comboable = comboable;
            IsPrimary = isPrimary;
            ParamStr = paramstr;
            if (paramstr != null)
            {
                Param = JSON.Parse(paramstr);
            }
            IsAura = isAura;
            IsTrap = isTrap;
            Type = type;
            Location = location;
            Region = region;
            SortNo = sortNo;
            Summon = summon;
            HasSacrifice = hasSacrifice;
            IsComposite = isComposite;
            SilverBulletType = silverBulletType;

            // Every restore gets a new Guid, since Guid is not written to JSON.
            Guid = System.Guid.NewGuid();
        }

        /// <summary>
        /// Backs Clone. InvokeTiming gets a new list, and Param is deep-copied by printing and
        /// reparsing it, so ChangeLevel on the copy leaves the source's tree untouched. MaxParam,
        /// Summon, MaxSummon and Location are shared references.
        /// </summary>
        public ImmutableSkillModel(ISkillDef other)
        {
            Id = other.Id;
            UqId = other.UqId;
            Name = other.Name;
            Description = other.Description;
            Level = other.Level;
            MaxLevel = other.MaxLevel;
            Keep = other.Keep;
            Icon = other.Icon;
            LifeTime_Begin = other.LifeTime_Begin;
            LifeTime_End = other.LifeTime_End;
            InvokeTiming = other.InvokeTiming != null ? new List<string>(other.InvokeTiming) : null;
            Effect = other.Effect;
            Method = other.Method;
            Condition_Start = other.Condition_Start;
            Condition = other.Condition;
            Comboable = other.Comboable;
            IsTrap = other.IsTrap;
            IsAura = other.IsAura;
            Param = other.Param != null ? JSON.Parse(other.Param.ToString()) : null;
            ParamStr = other.ParamStr;
            MaxParam = other.MaxParam;
            IsPrimary = other.IsPrimary;
            Type = other.Type;
            Location = other.Location;
            Region = other.Region;
            SortNo = other.SortNo;
            Summon = other.Summon;
            MaxSummon = other.MaxSummon;
            HasSacrifice = other.HasSacrifice;
            IsComposite = other.IsComposite;
            SilverBulletType = other.SilverBulletType;

            Guid = System.Guid.NewGuid();
        }

        public static ImmutableSkillModel InitializeWithJSON(SimpleJSON.JSONNode json, bool isPrimary, string uqid, Interfaces.ISummonedCardFactory sFactory)
        {
            // The only route into the JSON constructor; the factory creates the summoned cards for
            // SUMMON skills and for the max-level summon.
            return new ImmutableSkillModel(json, isPrimary, uqid, sFactory);
        }

        /// <summary>
        /// Copies the split result into a List so InvokeTiming can later have entries removed or
        /// added.
        /// </summary>
        private List<T> ArrayToList<T>(T[] array)
        {
            List<T> list = new List<T>();
            list.AddRange(array);
            return list;
        }

        /// <summary>
        /// Maps the id prefix to an effect name. Several prefixes share one name (HUP, AUP and HAUP
        /// all give "StatusUp"), names joined by '&amp;' mark composite effects, and an unknown
        /// prefix gives "NONE".
        /// </summary>
        private string ResolveEffect(string eid)
        {
            switch (eid)
            {
                case "BF":
                    return "Buff";
                case "DBF":
                    return "DeBuff";
                case "DMG":
                    return "Burn";
                case "MZ":
                    return "Masochistic";
                case "CTR":
                    return "Counter";
                case "PS":
                    return "Poison";
                case "PR":
                    return "Protection";
                case "HL":
                    return "Heal";
                case "EH":
                    return "SkillParamChanger";
                case "AV":
                    return "Avoid";
                case "BSL":
                    return "LockEntry";
                case "DR":
                    return "Drain";
                case "IHP":
                    return "ExpandHP";
                case "CC":
                    return "CellModifier";
                case "SLU":
                    return "SkillExtention";
                case "HUP":
                case "AUP":
                case "HAUP":
                    return "StatusUp";
                case "UND":
                    return "Undead";
                case "PEN":
                    return "Penetrate";
                case "SMN":
                    return "Summon";
                case "CNF":
                    return "Confusion";
                case "CRS":
                    return "Curse";
                case "CRSBF":
                    return "Curse&Buff";
                case "CRSDMG":
                    return "Curse&Burn";
                case "SFT":
                    return "ShiftCurse";
                case "HST":
                case "DLY":
                    return "ChangeClockCount";
                case "DSCL":
                    return "DragonScale";
                case "PRE":
                    return "Buff&Heal";
                default:
                    return "NONE";
            }
        }

        /// <summary>
        /// Changes the timing only for ids that start with BF_SC followed by a digit: "BF_SC1"
        /// yields ["4D"] when primary and ["4F"] otherwise. Any other id keeps its own list object.
        /// </summary>
        public static List<string> ResolveInvokeTiming(Interfaces.ISkillDef def)
        {
            if (Regex.IsMatch(def.Id, "^BF_SC\\d+_?\\d?"))
            {
                return new List<string> { (def.IsPrimary ? "4D" : "4F") };
            }

            return def.InvokeTiming;
        }
        /// <summary>
        /// Returns a fresh instance through the copy constructor, with its own Guid.
        /// </summary>
        public virtual ISkillDef Clone()
        {
            return new ImmutableSkillModel(this);
        }

        /// <summary>
        /// New on every construction and clone and left out of JSON, so it tells apart copies that
        /// Equals treats as equal.
        /// </summary>
        [JsonIgnore]
        public Guid Guid { get; protected set; }

        public string Id { get; protected set; }
        public string UqId { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }
        public int Level { get; protected set; }
        public int MaxLevel { get; protected set; }
        public bool Keep { get; protected set; }

        public bool Icon { get; protected set; }

        public string LifeTime_Begin { get; protected set; }

        public string LifeTime_End { get; protected set; }
        public List<string> InvokeTiming { get; protected set; }
        public string Effect { get; protected set; }
        public string Method { get; protected set; }

        public string Condition_Start { get; protected set; }

        public string Condition { get; protected set; }

        public bool IsPrimary { get; protected set; }
        public bool Comboable { get; protected set; }
        public bool IsTrap { get; protected set; }
        public bool IsAura { get; protected set; }

        public SkillType Type { get; protected set; }

        public virtual ILocation Location { get; protected set; }
        /// <summary>
        /// Unlike most properties, Region is publicly settable; Reset puts it back to UNKNOWN.
        /// </summary>
        public Region Region { get; set; }
        public ICard Summon { get; private set; }
        public ICard MaxSummon { get; private set; }
        public bool HasSacrifice { get; private set; }
        public bool IsComposite { get; private set; }

        /// <summary>
        /// Not serialized; ParamStr carries the same tree as text, and the Json.NET constructor
        /// parses it back.
        /// </summary>
        [JsonIgnore]
        public JSONNode Param { get; protected set; }

        [JsonIgnore]
        public JSONNode MaxParam { get; protected set; }

        public string ParamStr { get; protected set; }

        [JsonIgnore]
        public int SortNo { get; protected set; }

        [JsonIgnore]
        public bool HasLocation => Location != null;

        /// <summary>
        /// Level 3 with MaxLevel 3 counts as maximum, as does any level above it.
        /// </summary>
        [JsonIgnore]
        public bool IsMaxLevel => Level >= MaxLevel;

        public string SilverBulletType { get; protected set; }

        /// <summary>
        /// Creates the summoned card through the factory and records its Name_JP under
        /// Param["param"]["summon"]. Without summon JSON, a fixed Japanese text is stored instead
        /// and Summon keeps its previous value.
        /// </summary>
        private void SetupSummon(JSONNode summonJson, Interfaces.ISummonedCardFactory sFactory)
        {
            if (summonJson != null)
            {
                Summon = sFactory.Create(summonJson);
                Param["param"]["summon"] = Summon.Name_JP;
            }
            else
            {
                Param["param"]["summon"] = "自分の分身";
            }
        }

        private void SetupMaxSummon(JSONNode summonJson, Interfaces.ISummonedCardFactory sFactory)
        {
            if (summonJson != null)
            {
                MaxSummon = sFactory.Create(summonJson);
                MaxParam["max_value"]["summon"] = MaxSummon.Name_JP;
            }
            else
            {
                MaxParam["max_value"]["summon"] = "自分の分身";
            }
        }

        /// <summary>
        /// Decided from the full parameter tree, including any summon name written before this
        /// call.
        /// </summary>
        private void SetupSacrifice(JSONNode param)
        {
            HasSacrifice = Battles.Core.Skills.Sacrifice.HasSacrifice(param);
        }

        public override string ToString()
        {
            // InvokeTiming is printed on the LifeTime line between begin and end, and the Guid
            // appears after the UqId.
            return string.Format("ImmutableSkillModel[{0}]<<{12}>>\n  Region: {1}\n  Id: {2}\n  Name: {3}\n  CompleteDescription: {4}\n  Effect: {5}\n  LifeTime: {6} / {7} / {8}\n  Level: {9}/{10}\n  IsAura: {11}\n",
                UqId, Region, Id, Name, Description, Effect,
                LifeTime_Begin, string.Join(",", InvokeTiming.ToArray()), LifeTime_End, Level, MaxLevel, IsAura, Guid);
        }

        /// <summary>
        /// Replaces the whole "param" node, so a summon name written during construction is kept
        /// only if value carries it. It then re-syncs ParamStr so serialization sees the new
        /// level's values.
        /// </summary>
        internal void ChangeLevel(int newLevel, JSONNode value)
        {
            Level = newLevel;
            Param["param"] = value;
            ParamStr = Param.ToString();
        }

        public void SetLocation(ILocation loc)
        {
            Location = loc;
        }

        public virtual void Override_UqId(string newUqId)
        {
            UqId = newUqId;
        }

        public virtual void Override_Primary(bool primary)
        {
            IsPrimary = primary;
        }

        public virtual void Override_Keep(bool keep)
        {
            Keep = keep;
        }

        /// <summary>
        /// Detaches the skill from the position and region it was placed in.
        /// </summary>
        public void Reset()
        {
            Location = null;
            Region = Region.UNKNOWN;
        }

        /// <summary>
        /// Hashes only UqId, which Equals also compares, so equal models always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return UqId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as ImmutableSkillModel;
            if (other == null)
            {
                return false;
            }

            // Compares identity and rule fields but not Method, Param, ParamStr, Summon, SortNo or
            // Guid. Location counts as equal when both are null or when the other's Location
            // equals this one.
            return other.Id == Id
                && other.UqId == UqId
                && other.Name == Name
                && other.Description == Description
                && other.Level == Level
                && other.MaxLevel == MaxLevel
                && other.Keep == Keep
                && other.Icon == Icon
                && other.LifeTime_Begin == LifeTime_Begin
                && other.LifeTime_End == LifeTime_End
                && other.InvokeTiming.SequenceEqual(InvokeTiming)
                && other.Effect == Effect
                && other.Condition_Start == Condition_Start
                && other.Condition == Condition
                && other.Comboable == Comboable
                && other.IsPrimary == IsPrimary
                && other.IsTrap == IsTrap
                && other.IsAura == IsAura
                && other.Type == Type
                && other.Region == Region
                && (other.Location == null ? other.Location == Location : other.Location.Equals(Location));
        }

        public void Override_Condition(string cond)
        {
            Condition = cond;
        }

        public void Override_Condition_Start(string cond)
        {
            Condition_Start = cond;
        }

        /// <summary>
        /// Replaces the whole tree, dropping "var" and "const" unless they are included, and keeps
        /// ParamStr in step; null clears both.
        /// </summary>
        public virtual void Override_Param(JSONNode newVariable)
        {
            Param = newVariable;
            ParamStr = newVariable != null ? newVariable.ToString() : null;
        }

        public void Override_Method(string method)
        {
            Method = method;
        }

        public void Override_Summon(ICard iCard)
        {
            Summon = iCard;
        }
    }
}

using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    /// <summary>
    /// The definition of a skill as the master data gives it: when it lives (LifeTime_Begin/End,
    /// the names of turn states), what starts it, what it does (Effect), how its value is
    /// computed (Method) and its parameters. ImmutableSkillModel and the clock definitions
    /// implement it.
    /// </summary>
    public interface ISkillDef
    {
        string Id { get; }
        string UqId { get; }
        string Name { get; }
        string Description { get; }
        int Level { get; }
        int MaxLevel { get; }
        bool IsMaxLevel { get; }
        bool Keep { get; }
        bool Icon { get; }
        string LifeTime_Begin { get; }
        string LifeTime_End { get; }
        List<string> InvokeTiming { get; }
        string Effect { get; }
        string Method { get; }
        string Condition_Start { get; }
        string Condition { get; }
        bool IsPrimary { get; }
        bool Comboable { get; }
        bool IsTrap { get; }
        bool IsAura { get; }
        SkillType Type { get; }
        ILocation Location { get; }
        bool HasLocation { get; }
        Region Region { get; set; }
        ICard Summon { get; }
        ICard MaxSummon { get; }
        bool HasSacrifice { get; }
        bool IsComposite { get; }
        JSONNode Param { get; }
        JSONNode MaxParam { get; }
        string ParamStr { get; }
        int SortNo { get; }
        string SilverBulletType { get; }

        ISkillDef Clone();
        void Reset();
        void SetLocation(ILocation loc);
        void Override_UqId(string newUqId);
        void Override_Primary(bool primary);
        void Override_Keep(bool keep);
        void Override_Condition(string cond);
        void Override_Condition_Start(string cond);
        void Override_Param(JSONNode newVariable);
        void Override_Method(string method);
        void Override_Summon(ICard iCard);
    }
}

using EvdeMex.App.ReversiD.Battles.Core.Skills;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// Protection / Counter Data Object: a protection, counter or dragon scale skill in force and
    /// its value (a share between 0 and 1).
    /// </summary>
    public class PCDO
    {
        public PCDO(ISkill skill, float value)
        {
            Skill = skill;
            Value = value;
        }

        public ISkill Skill { get; private set; }
        public float Value { get; set; }
        public bool IsLazyRemoving { get; set; }
    }
}

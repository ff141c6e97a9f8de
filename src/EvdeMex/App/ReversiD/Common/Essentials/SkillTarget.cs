/*
 * Which side a skill affects: self, enemy, or both.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum SkillTarget
    {
        UNKNOWN,
        SELF,
        ENEMY,
        BOTH
    }
}

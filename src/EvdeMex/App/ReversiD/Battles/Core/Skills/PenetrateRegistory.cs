/*
 * Keeps the list of active penetrate skills and answers whether a card placed in a region is
 * penetrated. Register accepts only PENETRATE-type skills, once per unique id. Update drops skills
 * that are not kept, and kept skills once they die. IsPenetrating checks the live skills in the
 * region against the placed card's tribe. Clone gives a copy with its own list that still refers
 * to the same skill objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class PenetrateRegistory
    {
        private List<ISkill> penetrates = new List<ISkill>();

        public PenetrateRegistory()
        {
        }

        public bool IsPenetrating(Region region, Tribe placedCardTribe)
        {
            // A match needs the same region, a skill that is not dead, and a tribe filter that
            // admits the placed card.
            return penetrates.Any((ISkill skill) => skill.Region == region && !skill.IsDead && this.IsValidPenetrate(skill, placedCardTribe));
        }

        public void Register(ISkill skill, bool isSimulation)
        {
            if (skill.Type != SkillType.PENETRATE)
            {
                return;
            }
            if (penetrates.Any((ISkill keepingskill) => keepingskill.UqId == skill.UqId))
            {
                return;
            }
            penetrates.Add(skill);
        }

        public void Update()
        {
            // A skill that is not kept survives only until the next Update, while a kept skill
            // stays until it is dead.
            penetrates.RemoveAll((ISkill skill) => skill.IsKeep && skill.IsDead || !skill.IsKeep);
        }

        public PenetrateRegistory Clone()
        {
            return new PenetrateRegistory
            {
                penetrates = new List<ISkill>(this.penetrates)
            };
        }

        /// <summary>
        /// A skill whose effect is not a Penetrate, or whose SpecTribe is NONE or ALL, applies to
        /// any tribe. Otherwise the placed card's tribe must equal SpecTribe.
        /// </summary>
        private bool IsValidPenetrate(ISkill skill, Tribe placedCardTribe)
        {
            Penetrate penetrate = skill.Effect as Penetrate;
            if (penetrate == null)
            {
                return true;
            }
            Tribe specTribe = penetrate.SpecTribe;
            if (specTribe == Tribe.NONE)
            {
                return true;
            }
            if (specTribe == Tribe.ALL)
            {
                return true;
            }
            return specTribe == placedCardTribe;
        }
    }
}

/*
 * Picks backstage cards for a skill: BackStagePicker chooses the side's deck, filters the cards by
 * type and exceptions, then hands them with a seed from the turn model to
 * SkillUtils.GetRandomElements. SpecificPicker instead always returns its one stored card,
 * whatever it is given.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using Newtonsoft.Json;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// 控え選択
    /// Picks cards of a backstage (the skill's own side or the other, "target"), "amount" of them
    /// (1 when not given), drawn with the skill's seed, leaving out the exceptions.
    /// </summary>
    public class BackStagePicker : AbstractCalcMethod
    {
        [JsonProperty] private readonly SkillTarget _target;
        [JsonProperty] private readonly int _amount;

        public BackStagePicker(JSONNode param)
        {
            _target = SkillParamParser.Parse<SkillTarget>("target", param, SkillTarget.ENEMY);
            _amount = SkillParamParser.Parse<int>("amount", param, 1);
        }

        [JsonConstructor]
        public BackStagePicker(SkillTarget target, int amount)
        {
            _target = target;
            _amount = amount;
        }

        public override IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions)
        {
            if (turnModel == null || skill == null)
            {
                return Enumerable.Empty<T>();
            }
            var ownSide = skill.Region == turnModel.TurnRegion;
            // The side is relative to whose turn it is, so a SELF target reads Deck_self only when
            // the skill's region is the turn region. An ENEMY target on the off-turn side also
            // reads Deck_self.
            var deck = (_target == SkillTarget.SELF) == ownSide ? turnModel.Deck_self : turnModel.Deck_opponent;
            if (deck == null)
            {
                return Enumerable.Empty<T>();
            }
            // A null exception list means nothing is excluded, and the list is built once, so
            // Contains does not enumerate the caller's sequence again for every card.
            var except = exceptions == null ? new List<T>() : exceptions.ToList();
            var candidates = deck.BackStage.AllEntries.OfType<T>().Where(c => !except.Contains(c)).ToList();
            // The seed comes from UqId and IsPrimary, so the draw is tied to this skill instance.
            var seed = turnModel.GetRandomSeed(skill.UqId, skill.IsPrimary);
            return SkillUtils.GetRandomElements(seed.Seed, candidates, _amount);
        }
    }

    /// <summary>
    /// A method that names one card (a curse moved onto it, for instance).
    /// </summary>
    public class SpecificPicker : AbstractCalcMethod
    {
        [JsonProperty] private readonly IBattleCard _card;

        [JsonConstructor]
        public SpecificPicker(IBattleCard card)
        {
            _card = card;
        }

        public override T Value<T>()
        {
            // A null card or one that is not a T gives default(T).
            return _card is T ? (T)_card : default(T);
        }

        public override IBattleCard Value(ModelVisitor turnModel, IEnumerable<IBattleCard> collection)
        {
            // The collection is ignored.
            return _card;
        }
    }
}

/*
 * Narrows power-up material candidates by their relation to the card being powered up, with three
 * fixed items: same skill, same combo skill and skill fairy. The target card is captured at
 * construction and compared against each candidate.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class CardFilterInfoSkill : AbstractFilterInfo<ImmutableCardModel>
    {
        /// <summary>
        /// This is the reference card that every FilterSame helper call compares candidates
        /// against.
        /// </summary>
        private ImmutableCardModel mPowerUpCard;

        /// <summary>
        /// The order here must match mTitleList and the hard-coded indices in CreateSecondIconAt.
        /// </summary>
        readonly List<CardFilterType> mTypeList = new List<CardFilterType> { CardFilterType.SAME_SKILL, CardFilterType.SAME_COMBO_SKILL, CardFilterType.SAME_TRIBE_FAIRY };
        readonly List<string> mTitleList = new List<string> { "同技能", "同連攜技能", "技能妖精" };

        public CardFilterInfoSkill(string persistatnGroup, ImmutableCardModel powerUpCard) : base(persistatnGroup)
        {
            mPowerUpCard = powerUpCard;
            this.First = CreateFirst("同技能&技能妖精");
            var index = 0;
            mTitleList.ForEach((tribe) =>
            {
                SecondList.Add(CreateSecond(index, true));
                index++;
            });
        }

        public override List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards)
        {
            var typeList = new List<CardFilterType>();
            GetCheckedIndexList().ForEach((index) => typeList.Add(mTypeList[index]));
            // With nothing checked, every card is returned as it is.
            if (typeList.Count == 0) {
                return allCards;
            }
            var filteredList = new List<ImmutableCardModel>();
            // The checked criteria are combined as a union, with each helper's matches appended in
            // turn.
            typeList.ForEach((type) =>
            {
                switch (type)
                {
                    case CardFilterType.SAME_SKILL:
                        filteredList.AddRange(CardBoxMultiFilterHelper.FilterSameSkill(mPowerUpCard, allCards));
                        break;
                    case CardFilterType.SAME_COMBO_SKILL:
                        filteredList.AddRange(CardBoxMultiFilterHelper.FilterSameComboSkill(mPowerUpCard, allCards));
                        break;
                    case CardFilterType.SAME_TRIBE_FAIRY:
                        filteredList.AddRange(CardBoxMultiFilterHelper.FilterSameFairy(mPowerUpCard, allCards));
                        break;
                }
            });
            // Distinct removes cards matched by more than one criterion. For example, a card that
            // has the same skill and is also a fairy appears only once.
            return filteredList.Distinct().ToList();
        }

        public override DisplayObject CreateTitleIcon()
        {
            return SelectMenuIconFactory.SkillFairy();
        }

        public override DisplayObject CreateSecondIconAt(int index)
        {
            // Cases 0 to 2 follow the order of mTypeList. Any other index gets an empty MovieClip.
            switch (index) {
                case 0:
                    return SelectMenuIconFactory.Skill();
                case 1:
                    return SelectMenuIconFactory.ComboSkill();
                case 2:
                    return SelectMenuIconFactory.Fairy();
            }
            return new MovieClip();
        }

        protected override string GetPersistantKeySuffix(int index)
        {
            return mTypeList[index].ToString();
        }

        protected override string GetSecondTitle(int index)
        {
            return mTitleList[index];
        }
    }
}

/*
 * Shows the stat gains between two versions of a card as PlusNumberView labels at fixed positions.
 * Progress clears the previous labels and then adds one label each for level, HP bonus, HP, attack
 * bonus, attack and both skill levels. Passing a null card for either argument leaves the display
 * empty.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.swf;
using DG.Tweening;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    internal class CardDetailViewPowerUpDisplay : AppDisplayObjectContainer
    {
        public CardDetailViewPowerUpDisplay()
        {
            AddChildren();
            Layout();
        }

        override public void Destroy()
        {
            mAsset_mc.removeAllChildren();
            base.Destroy();
        }

        public void Reset()
        {
            mAsset_mc.removeAllChildren();
        }

        public void Progress(ImmutableCardModel card, ImmutableCardModel beforeCard)
        {
            // Reset runs first so repeated calls replace the old labels instead of stacking new
            // ones on top.
            Reset();
            if (card == null || beforeCard == null) return;
            int diff;
            diff = card.Level - beforeCard.Level;
            AddPlus(diff, 566, 26);
            diff = card.HPPlus - beforeCard.HPPlus;
            AddPlus(diff, 625, 100);
            diff = card.HP - beforeCard.HP;
            // The HP label moves left by the width of the HP bonus number shown after it. For
            // example, an HPPlus of 12 gives a spacing of 99, so the label lands at x = 625 - 99 =
            // 526.
            int wordSpacing = GetWordSpacingByPlus(card.HPPlus);
            AddPlus(diff, 625 - wordSpacing, 98);
            diff = card.AttackPlus - beforeCard.AttackPlus;
            AddPlus(diff, 988, 100);
            diff = card.ATK - beforeCard.ATK;
            wordSpacing = GetWordSpacingByPlus(card.AttackPlus);
            AddPlus(diff, 988 - wordSpacing, 98);
            // A skill label is added only when both versions have that skill. See AddSkill.
            AddSkill(995, 247, card.Skill_Primary, beforeCard.Skill_Primary);
            AddSkill(995, 465, card.Skill_Secondary, beforeCard.Skill_Secondary);
        }

        private void AddChildren()
        {
            this.AddAsset();
        }

        /// <summary>
        /// Adds a label for any diff, including zero or negative values.
        /// </summary>
        private void AddPlus(int diff, float toX, float toY)
        {
            PlusNumberView plus_mc = null;
            plus_mc = new PlusNumberView(diff);
            mAsset_mc.addChild(plus_mc);
            plus_mc.x = toX;
            plus_mc.y = toY;
        }

        private void AddSkill(float toX, float toY, ISkillDef after, ISkillDef before)
        {
            if (after == null || before == null) return;
            int diff;
            diff = after.Level - before.Level;
            AddPlus(diff, toX, toY);
        }

        /// <summary>
        /// The offset depends on how many digits the bonus has: 0 gives no shift, values below 10
        /// give 80, and anything larger gives 99.
        /// </summary>
        private int GetWordSpacingByPlus(int plus)
        {
            if (plus == 0)
                return 0;
            else if (plus < 10)
                return 80;
            else
                return 99;
        }
    }
}

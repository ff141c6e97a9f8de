/*
 * Shows a backstage card's level, its attack scaled by two multipliers, and its skill icons,
 * stacked top to bottom in one container that starts hidden. Initialize records the card's values
 * and redraws both text fields, and SetATKBonus later swaps one multiplier after a delay and
 * redraws again. Show, Hide and Reset only switch visibility. Reset also clears the card id and
 * the icons so the display can take another card.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Utils;
    using pumpkin.display;
    using pumpkin.text;

    /// <summary>
    /// 控えのステータス表示
    /// Under a backstage card: its level, its attack with the buffs and debuffs on it, and its
    /// skill icons.
    /// </summary>
    public class BackStageStatusDisplay : DisplayObjectContainer
    {
        private readonly TextField _atk;
        private readonly TextField _lv;
        private readonly DisplayObjectContainer _skillIcons;

        /// <summary>
        /// Fixed layout: the level sits at y 0, the attack at y 20 and the icon row at y 40. The
        /// display stays hidden until Show's routine runs.
        /// </summary>
        public BackStageStatusDisplay()
        {
            _lv = new TextField();
            _lv.name = "lv";
            addChild(_lv);
            _atk = new TextField();
            _atk.name = "atk";
            _atk.y = 20;
            addChild(_atk);
            _skillIcons = new DisplayObjectContainer();
            _skillIcons.name = "skillIcons";
            _skillIcons.y = 40;
            addChild(_skillIcons);
            visible = false;
        }

        public string UqID { get; private set; }
        public Tribe Tribe { get; private set; }
        public int Lv { get; private set; }
        public int ATK { get; private set; }
        public float BuffBonus { get; private set; }
        public float DebuffBonus { get; private set; }

        public void Initialize(string uqid, Tribe tribe, int lv, int atk, float buffBonus, float debuffBonus)
        {
            UqID = uqid;
            Tribe = tribe;
            Lv = lv;
            ATK = atk;
            BuffBonus = buffBonus;
            DebuffBonus = debuffBonus;
            Refresh();
        }

        private void Refresh()
        {
            _lv.text = "Lv" + Lv;
            // Both multipliers apply together: ATK 100 with BuffBonus 1.2 and DebuffBonus 0.5
            // gives about 60 before STMath.RoundToInt.
            _atk.text = Utils.Essentials.STMath.RoundToInt(ATK * BuffBonus * DebuffBonus).ToString();
        }

        /// <summary>
        /// PENALTY compares against DebuffBonus and every other type against BuffBonus, the same
        /// field SetATKBonus would overwrite for that type.
        /// </summary>
        public bool IsATKBonusChanged(float bonus, ExpressionType type)
        {
            return type == ExpressionType.PENALTY ? bonus != DebuffBonus : bonus != BuffBonus;
        }

        /// <summary>
        /// Nothing changes until the routine runs. After delay seconds it replaces one multiplier
        /// and redraws, and ATK and the other multiplier keep their values.
        /// </summary>
        public IEnumerator SetATKBonus(float bonus, float delay, ExpressionType type)
        {
            return Routine2.Then(delay, Routine2.Func(() =>
            {
                if (type == ExpressionType.PENALTY)
                {
                    DebuffBonus = bonus;
                }
                else
                {
                    BuffBonus = bonus;
                }
                Refresh();
            }));
        }

        public void ResetSkillIcon()
        {
            _skillIcons.removeAllChildren();
        }

        /// <summary>
        /// The primary icon goes at x 0 and the other at x 40. Icons only accumulate, so a new
        /// card's icons need ResetSkillIcon first.
        /// </summary>
        public void SetSkillIcon(string skillID, int lv, bool isPrimary)
        {
            var icon = EvdeMex.App.ReversiD.Views.SkillDisplayFactory.CreateSkillIconAndLv(skillID, lv);
            icon.name = isPrimary ? "primary" : "secondary";
            icon.x = isPrimary ? 0 : 40;
            _skillIcons.addChild(icon);
        }

        public bool IsBlinking { get; private set; }

        public void StartBlinkBSSkillIcon()
        {
            IsBlinking = true;
        }

        public void StopBlinkSkillIcon()
        {
            IsBlinking = false;
        }

        public IEnumerator Show(bool withPopupAnim)
        {
            return Routine2.Func(() => visible = true);
        }

        public void Hide()
        {
            visible = false;
        }

        /// <summary>
        /// Lv, ATK and both multipliers keep their values; only the id, the icons and visibility
        /// are reset.
        /// </summary>
        public void Reset()
        {
            UqID = null;
            ResetSkillIcon();
            visible = false;
        }
    }
}

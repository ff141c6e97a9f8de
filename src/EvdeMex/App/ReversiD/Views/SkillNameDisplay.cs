/*
 * This label holds a skill's name and stays hidden until Show. Show and Hide return routines from
 * Routine2.Func that switch its visibility, and Destroy takes it off its parent.
 */
namespace EvdeMex.App.ReversiD.Views
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Utils;
    using pumpkin.display;
    using pumpkin.text;

    /// <summary>
    /// スキル名表示
    /// The name of a skill (with its icon) as a label.
    /// </summary>
    public class SkillNameDisplay : DisplayObjectContainer, IDisplay
    {
        private readonly TextField _text;

        public SkillNameDisplay(string skillName)
        {
            name = "skillName";
            SkillName = skillName;
            _text = new TextField();
            // A null name shows as empty text, while SkillName keeps the null.
            _text.text = skillName ?? string.Empty;
            addChild(_text);
            visible = false;
        }

        public string SkillName { get; private set; }

        public IEnumerator Show()
        {
            return Routine2.Func(() => visible = true);
        }

        public IEnumerator Hide()
        {
            return Routine2.Func(() => visible = false);
        }

        public void Destroy()
        {
            // With no parent there is nothing to remove, so this does nothing.
            if (parent != null)
            {
                parent.removeChild(this);
            }
        }
    }
}

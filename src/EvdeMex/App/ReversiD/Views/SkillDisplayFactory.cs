/*
 * These methods build display objects for a skill from its id: an icon clip set to the frame of
 * the skill's group, a "Lv" text, a "/max" text, and a name label carrying the icon. The private
 * helpers make every icon and text and give each a child name ("icon" or "text"). The public
 * methods wrap these in containers and, in CreateSkillIconAndLvBase, lay them out. Everything is
 * built per call, and nothing is kept between calls.
 */
namespace EvdeMex.App.ReversiD.Views
{
    using System;
    using System.Collections.Generic;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using pumpkin.display;
    using pumpkin.text;

    /// <summary>
    /// スキル表示の生成
    /// Makes the pieces of a skill's display: its icon (by the group of its id), its level, and
    /// its name with the icon.
    /// </summary>
    public static class SkillDisplayFactory
    {
        private static MovieClip CreateIconClip(string skillID)
        {
            var icon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_SKILL_ICON, "skillIcon");
            // A null id becomes an empty string before the group lookup. When the group comes back
            // null or empty, the clip stays on the frame it was created on.
            var group = Battles.Core.Skills.SkillUtils.ToSkillGroupID(skillID ?? string.Empty);
            if (!string.IsNullOrEmpty(group))
            {
                icon.gotoAndStop(group);
            }
            icon.name = "icon";
            return icon;
        }

        private static TextField CreateText(string text, float size)
        {
            var field = new TextField();
            field.text = text;
            field.name = "text";
            // A size of zero or less leaves the field at its own height; the level texts of the
            // icon helpers pass 0.
            if (size > 0)
            {
                field.height = size;
            }
            return field;
        }

        public static DisplayObjectContainer CreateSkillIcon(string skillID)
        {
            var container = new DisplayObjectContainer();
            container.addChild(CreateIconClip(skillID));
            return container;
        }

        public static DisplayObjectContainer CreateSkillIconAndLv(string skillID, int lv)
        {
            var container = CreateSkillIcon(skillID);
            var level = CreateText("Lv" + lv, 0);
            // The text is renamed from "text" to "lv", so it is found under "lv" beside the icon's
            // wrapper. It gets no position of its own.
            level.name = "lv";
            container.addChild(level);
            return container;
        }

        /// <summary>
        /// The icon and level laid out in a container (key "container"), with the icon ("icon")
        /// and the level ("lv").
        /// </summary>
        public static Dictionary<string, DisplayObjectContainer> CreateSkillIconAndLvBase(string skillID, int lv, float iconWidth, float iconPosX, float iconPosY)
        {
            var container = new DisplayObjectContainer();
            container.name = "container";
            var icon = CreateSkillIcon(skillID);
            icon.x = iconPosX;
            icon.y = iconPosY;
            var level = new DisplayObjectContainer();
            level.addChild(CreateText("Lv" + lv, 0));
            // The level sits right after the icon on the same y: iconPosX 10 and iconWidth 64 put
            // it at x 74. Its text child keeps the name "text", not "lv".
            level.x = iconPosX + iconWidth;
            level.y = iconPosY;
            container.addChild(icon);
            container.addChild(level);
            // The "icon" entry is the wrapper made by CreateSkillIcon, with the clip inside, and
            // "lv" is the wrapper of the text. Both are children of "container".
            return new Dictionary<string, DisplayObjectContainer>
            {
                { "container", container },
                { "icon", icon },
                { "lv", level },
            };
        }

        public static DisplayObjectContainer CreateSkillLv(string skillID, int lv, int maxLv, int size, bool isMaxDisplayMode)
        {
            var container = new DisplayObjectContainer();
            // This shows "Lv MAX" when max mode is asked for or lv has reached maxLv. With maxLv
            // 5, lv 5 gives "Lv MAX" and lv 3 gives "Lv3".
            container.addChild(CreateText((isMaxDisplayMode || lv >= maxLv) ? "Lv MAX" : "Lv" + lv, size));
            return container;
        }

        public static DisplayObjectContainer CreateSkillLvDenominator(string skillID, int maxLv, float size)
        {
            var container = new DisplayObjectContainer();
            // For example, maxLv 10 gives "/10".
            container.addChild(CreateText("/" + maxLv, size));
            return container;
        }

        private static string SkillName(string skillID)
        {
            // The label text is the id itself, with null turned into an empty string.
            return skillID ?? string.Empty;
        }

        /// <summary>
        /// The name of the skill with its icon; onLoaded is called once it is ready.
        /// </summary>
        public static SkillNameDisplay CreateSkillNameAndIcon(string skillID, int fontSize, int iconSize, float margin, Action<SkillNameDisplay> onLoaded)
        {
            var display = new SkillNameDisplay(SkillName(skillID));
            var icon = CreateIconClip(skillID);
            icon.width = iconSize;
            icon.height = iconSize;
            // Index 0 puts the icon first in the child list, ahead of the text the
            // SkillNameDisplay constructor added.
            display.addChildAt(icon, 0);
            if (onLoaded != null)
            {
                onLoaded(display);
            }
            return display;
        }

        public static SkillNameDisplay CreateSkillNameAndIcon(string skillID, SkillNameDisplayStyle style, Action<SkillNameDisplay> onLoaded)
        {
            // CUTIN labels get font size 40 and all other styles 30. Icon size 36 and margin 6 are
            // the same for every style.
            return CreateSkillNameAndIcon(skillID, style == SkillNameDisplayStyle.CUTIN ? 40 : 30, 36, 6f, onLoaded);
        }
    }
}

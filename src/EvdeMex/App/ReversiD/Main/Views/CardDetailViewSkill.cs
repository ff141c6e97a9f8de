/*
 * Shows one skill in the card detail screen as a title view above an HTML-formatted description.
 * UpdateSkill must run before UpdateTargetWordColor because it creates the description field. The
 * title is created on demand and destroyed by Reset. The description field is taken from TTFCache
 * once and then reused, only hidden by Reset, and handed back to the cache in Destroy.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.swf;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    internal class CardDetailViewSkill : AppDisplayObjectContainer
    {
        private ISkillDef mSkill;
        private SkillTitleView mTitle_mc;
        private UnityTTFBitmapTextField mDesc_txt;

        public CardDetailViewSkill()
        {
            AddChildren();
        }

        override public void Destroy()
        {
            // The title is destroyed and detached before the base teardown. The description field
            // goes back to TTFCache rather than being destroyed.
            RemoveTitle();

            TTFCache.Cache(mDesc_txt);

            base.Destroy();
        }

        /// <summary>
        /// The description is hidden rather than removed, so the next UpdateSkill reuses the same
        /// cached field.
        /// </summary>
        public void Reset()
        {
            if (mDesc_txt != null)
            {
                mDesc_txt.visible = false;
            }

            RemoveTitle();
        }

        /// <summary>
        /// The skill is stored first because UpdateDesc reads mSkill to choose the description
        /// text.
        /// </summary>
        public void UpdateSkill(ISkillDef skill, bool isMaxDisplay)
        {
            mSkill = skill;

            AddTitle();
            mTitle_mc.Update(skill, isMaxDisplay);

            UpdateDesc(isMaxDisplay);
        }

        /// <summary>
        /// Colours only the first occurrence of targetWord. The end index is inclusive: a
        /// 3-character word found at 4 colours characters 4 to 6.
        /// </summary>
        public void UpdateTargetWordColor(string targetWord, Color color)
        {
            if (mDesc_txt.text == null)
                return;
            int position = mDesc_txt.text.IndexOf(targetWord);
            if (position != -1)
            {
                int endPosition = position + targetWord.Length - 1;
                mDesc_txt.addCharColor(position, endPosition, color);
            }
        }

        private void AddChildren()
        {
            this.AddAsset();
        }

        /// <summary>
        /// Does nothing if a title already exists, so repeated UpdateSkill calls reuse one title.
        /// </summary>
        private void AddTitle()
        {
            if (mTitle_mc != null)
            {
                return;
            }

            mTitle_mc = new SkillTitleView(SkillTitleView.Style.CARD_DETAIL);
            mTitle_mc.x = 300;
            mTitle_mc.y = -3;

            mAsset_mc.addChild(mTitle_mc);
        }

        /// <summary>
        /// The field is set to null even when no title exists, so AddTitle always creates a fresh
        /// one after a reset.
        /// </summary>
        private void RemoveTitle()
        {
            if (mTitle_mc != null)
            {
                mTitle_mc.Destroy();
                mAsset_mc.removeChild(mTitle_mc);
            }

            mTitle_mc = null;
        }

        /// <summary>
        /// The layout info derived from the text sets both the font format and a vertical offset.
        /// The field is created only once, sized to five lines of its font, for example 150 high at
        /// size 30.
        /// </summary>
        private void AddDescription(string desc)
        {
            var layout = new SkillDescriptionLayoutInfo(desc);
            var format = ReversidText.CreateFormat_JP(layout.Format);
            if (mDesc_txt == null)
            {
                mDesc_txt = TTFCache.Get(TTFCacheKey.CARD_DETAIL_SKILL_DESC, format);
                mDesc_txt.textFormat = format;
                mDesc_txt.x = -2;
                mDesc_txt.width = 954f;
                mDesc_txt.height = mDesc_txt.textFormat.size * 5;
                mAsset_mc.addChild(mDesc_txt);
            }

            mDesc_txt.textFormat = format;
            mDesc_txt.y = 50 + layout.OffsetY;
            mDesc_txt.visible = true;
            // The text is cleared before HtmlUtils.SetHtmlText so that none of the previous
            // description remains in the field.
            mDesc_txt.text = string.Empty;

            HtmlUtils.SetHtmlText(mDesc_txt, desc);
        }

        private void UpdateDesc(bool isMaxDisplay)
        {
            string desc = string.Empty;

            // A null skill, a NullSkillDef or an empty description all fall back to the same fixed
            // no-skill text.
            if (mSkill == null || mSkill is NullSkillDef || string.IsNullOrEmpty(mSkill.Description))
            {
                desc = "無技能";
            }
            else
            {
                desc = isMaxDisplay ? SkillDescription.GenerateMaxText(mSkill) : SkillDescription.GenerateCompText(mSkill);
            }

            AddDescription(desc);
        }
    }
}

/*
 * Renders the status line of a card thumbnail for the current sort: level, attack, HP, cost,
 * reference number, plus values, or one or two skill icons. The constructor binds the max-level
 * marker and type clip from the given asset, then creates two bitmap texts placed relative to that
 * marker. Update maps the sort to a value and a label linkage name, rebuilds either the text label
 * or the skill icons, and then sets which value texts and marker are visible. The max-level
 * marker's position anchors the texts, label and skill icons, so AddMaxLevel has to run before
 * AddValueTexts.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using UnityEngine;

    /// <summary>Card status label</summary>
    public class CardThumbnailStatusLabel : AppDisplayObjectContainer {

        /// <summary>
        /// Linkage names of label clips in the MAIN_PIECE library, one for each group of sorts.
        /// </summary>
        private const string LABEL_LEVEL = "PieceStatusLabel_LEVEL";
        private const string LABEL_ATK = "PieceStatusLabel_ATK";
        private const string LABEL_HP = "PieceStatusLabel_HP";
        private const string LABEL_REF_NO = "PieceStatusLabel_REF_NO";
        private const string LABEL_COST = "PieceStatusLabel_COST";

        private const string LABEL_PLUS = "PieceStatusLabel_PLUS";

        private CardSort mSort;
        /// <summary>
        /// Set by Update just before AddLabel reads it.
        /// </summary>
        private string mLabelLinkageName;

        public ImmutableCardModel Card { get; protected set; }

        protected MovieClip mLabel_mc;

        protected DisplayObjectContainer mSkillLabel_1_mc;

        protected DisplayObjectContainer mSkillLabel_2_mc;

        protected BitmapText mValue_1_mc;

        protected BitmapText mValue_2_mc;

        protected MovieClip mMaxLevel_mc;

        protected MovieClip mType_mc;

        public CardThumbnailStatusLabel(MovieClip asset) : base (asset) {
            AddChildren();
        }

        public override void Destroy() {
            RemoveLabel();
            RemoveSkill();
            base.Destroy();
        }

        public void Update(ImmutableCardModel card, CardSort sort, int refNo) {
            Card = card;
            mSort = sort;

            // Without a card, only the reference-number sort can still be shown, because it uses
            // refNo instead of card data.
            if (Card == null && mSort != CardSort.REF_NO) {
                mAsset_mc.visible = false;
                return;
            }

            if (Card != null) {
                // The type frame follows the card type even while hidden; the clip is shown only
                // under the TYPE sort.
                mType_mc.gotoAndStop(card.CardType);
                mType_mc.visible = (sort == CardSort.TYPE);
            }

            // The second text is used only for PLUS, which shows the attack and HP bonuses
            // together.
            mValue_2_mc.visible = (mSort == CardSort.PLUS);

            {
                // int.MinValue marks a value that the chosen sort does not set.
                var newValue = int.MinValue;
                var newValue2 = int.MinValue;
                var newLabelLinkageName = (string)null;
                var isLevel = false;
                var isSkill = false;
                var isSkillAndCombo = false;

                switch (mSort) {
                case CardSort.GETTIME:
                case CardSort.RARITY:
                case CardSort.ELEMENT:
                case CardSort.LEVEL:
                case CardSort.TYPE:               // When the sort type is the TYPE, display LEVEL
                case CardSort.FAVORITE:           // ...show the LEVEL of Fav card list.
                case CardSort.ROOT_CARD_ID:
                case CardSort.EVENT_NOTIFICATION:
                    newValue = Card.Level;
                    newLabelLinkageName = LABEL_LEVEL;
                    isLevel = true;
                    break;
                case CardSort.ATTACK:
                    newValue = Card.ATK;
                    newLabelLinkageName = LABEL_ATK;
                    break;
                case CardSort.HP:
                    newValue = Card.HP;
                    newLabelLinkageName = LABEL_HP;
                    break;
                case CardSort.COST:
                    newValue = Card.Cost;
                    newLabelLinkageName = LABEL_COST;
                    break;
                case CardSort.SKILL1:
                case CardSort.SKILL2:
                    isSkill = true;
                    break;
                case CardSort.SKILL_AND_COMBO:
                    isSkillAndCombo = true;
                    break;
                case CardSort.REF_NO:
                    newValue = refNo;
                    newLabelLinkageName = LABEL_REF_NO;
                    break;
                case CardSort.PLUS:
                    newValue = Card.AttackPlus;
                    newValue2 = Card.HPPlus;
                    newLabelLinkageName = LABEL_PLUS;
                    break;
                default:
                    break;
                }

                // Sorts with no case leave the previous label, values and visibility as they were.
                if (!(isSkill) &&
                    !(isSkillAndCombo) &&
                     (newLabelLinkageName == null)) { return; }

                mAsset_mc.visible = true;

                // If it has to create a label...
                if (isSkill) {
                    // Skill sorts replace both the text label and any earlier skill icons. SKILL1
                    // shows the primary skill and SKILL2 the secondary, both in position 2.
                    RemoveLabel();
                    RemoveSkill();

                    AddSkill(mSort == CardSort.SKILL1 ? Card.Skill_Primary : Card.Skill_Secondary, 2);
                } else if (isSkillAndCombo) {
                    RemoveLabel();
                    RemoveSkill();

                    AddSkill(Card.Skill_Primary, 1);
                    AddSkill(Card.Skill_Secondary, 2);
                } else {
                    // Text-label sorts clear skill icons; AddLabel drops the old label itself.
                    RemoveSkill();

                    mLabelLinkageName = newLabelLinkageName;
                    AddLabel();
                }

                // At max level the marker replaces the number; otherwise the number is shown.
                if (isLevel) {
                    mMaxLevel_mc.visible = Card.IsMaxLevel;
                    mValue_1_mc.visible = !mMaxLevel_mc.visible;
                } else if (isSkill) {
                    mValue_1_mc.visible = false;
                } else if (isSkillAndCombo) {
                    mValue_1_mc.visible = false;
                    mMaxLevel_mc.visible = false;
                } else {
                    mValue_1_mc.visible = true;
                    mMaxLevel_mc.visible = false;
                }

                // The text is compared first so an unchanged value is not assigned again.
                var valueText = GetValueText(newValue);
                if (mValue_1_mc.Text != valueText) {
                    mValue_1_mc.Text = valueText;
                }

                if (mValue_2_mc.visible) {
                    var valueText2 = GetValueText(newValue2);
                    if (mValue_2_mc.Text != valueText2) {
                        mValue_2_mc.Text = valueText2;
                    }
                }
            }
        }

        protected void AddChildren() {

            AddMaxLevel();
            AddValueTexts();
            AddType();
        }

#region Utils
        private string GetValueText(int newValue) {
            // PLUS values get a leading plus sign, so 5 becomes +5; other sorts give plain digits,
            // so 40 becomes 40.
            return mSort == CardSort.PLUS ? "+" + newValue : newValue + string.Empty;
        }

        /// <summary>Add a label</summary>
        private void AddLabel() {
            RemoveLabel();
            mLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, mLabelLinkageName);
            mAsset_mc.addChild(mLabel_mc);
            LayoutLabel();
        }

        private void LayoutLabel() {
            // Right-aligns the label to the marker. For example, a marker at x 200 and a label 80
            // wide give x 120; for PLUS the label shifts to x 117 and is raised to y -38.
            var maxLevelX = mMaxLevel_mc.x;
            var labelWidth = mLabel_mc.width;
            var x = maxLevelX - labelWidth;

            var isPlus = mSort == CardSort.PLUS;
            mLabel_mc.x = isPlus ? x - 3 : x;
            mLabel_mc.y = isPlus ? -38 : 0;
        }

        /// <summary>Remove the label</summary>
        private void RemoveLabel() {
            if (mLabel_mc != null) {
                mAsset_mc.removeChild(mLabel_mc);
                mLabel_mc = null;
            }
        }

        /// <summary>Skill(with the icon of LV.)の設定</summary>
        private void AddSkill(ISkillDef skill, int position = 1) {
            if (skill == null) {
                return;
            }

            // The factory takes the icon size and offsets and returns named parts; here the
            // container is attached and placed, and the number part, if present, is enlarged.
            const int iconWidth = 99;
            const int iconPosX = 50;
            const int iconPosY = 45;
            var skillDatas = SkillDisplayFactory.CreateSkillIconAndLvBase(skill.Id, skill.Level, iconWidth, iconPosX, iconPosY);
            mAsset_mc.addChild(skillDatas["container"]);

            // Layout positions
            var container = skillDatas["container"];
            switch (position) {
            case 1:
                // Position 1 puts the container at x -210. Position 2 ends it 20 px left of the
                // origin, so a container 99 wide starts at -119. Only these two positions are
                // stored for RemoveSkill.
                container.x = -420 / 2.0f;
                mSkillLabel_1_mc = container;
                break;
            case 2:
                container.x = -20.0f - container.width;
                mSkillLabel_2_mc = container;
                break;
            default:
                break;
            }

            if (skillDatas.ContainsKey("number")) {
                skillDatas["number"].scaleX = skillDatas["number"].scaleY = 1.2f;
            }

            // The icons are placed 15 px above the max-level marker.
            container.y = mMaxLevel_mc.y - 15f;
        }

        /// <summary>The release of the setting display with a skill(with the icon of LV.)スキル</summary>
        private void RemoveSkill() {
            if (mSkillLabel_1_mc != null) {
                mAsset_mc.removeChild(mSkillLabel_1_mc);
                mSkillLabel_1_mc = null;
            }
            if (mSkillLabel_2_mc != null) {
                mAsset_mc.removeChild(mSkillLabel_2_mc);
                mSkillLabel_2_mc = null;
            }
        }

        private void AddSkillAndCombo(ISkillDef skill, ISkillDef comboSkill) {
            AddSkill(comboSkill);
        }
#endregion

#region Creater
        private void AddMaxLevel() {
            // Both clips are looked up by instance name in the asset passed to the constructor and
            // start hidden.
            mMaxLevel_mc = AsMovieClip(mAsset_mc, "maxLevel_mc");
            mMaxLevel_mc.visible = false;
        }

        private void AddType() {
            mType_mc = AsMovieClip(mAsset_mc, "type_mc");
            mType_mc.visible = false;
            // Stopped so the clip stays on the frame that Update selects.
            mType_mc.stop();
        }

        private void AddValueTexts() {
            // Both texts right-align 8 px left of the marker; the first sits at y 28, and the
            // second, used for PLUS, sits at y -10.
            mValue_1_mc = CreateText(BitmapTextType.PIECE, TextAlignment.Right, TextBaseline.TOP,
                                     mMaxLevel_mc.x - 8, 28);
            mValue_2_mc = CreateText(BitmapTextType.PIECE, TextAlignment.Right, TextBaseline.TOP,
                                     mMaxLevel_mc.x - 8, -10);
            mAsset_mc.addChild(mValue_1_mc);
            mAsset_mc.addChild(mValue_2_mc);
        }

        private BitmapText CreateText(BitmapTextType type, TextAlignment align, TextBaseline baseline, float positionX, float PositionY) {
            return new BitmapText(type, align, baseline) {
                x = positionX, y = PositionY
            };
        }
#endregion
    }
}

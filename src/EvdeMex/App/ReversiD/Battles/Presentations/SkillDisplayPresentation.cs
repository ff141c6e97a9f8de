/*
 * Builds and tracks the on-screen displays for skills, attacks, traps and special cells during a
 * battle, and loads and unloads the skill-name SWFs those displays use. Initialize creates three
 * shared lists and the full-screen rectangle; the Create methods build displays and register some
 * of them in those lists; the Add*Protection methods then push protection values to every
 * registered damage display; Destroy tears the displays down and clears the lists. For each skill,
 * CreateSkillDisplays picks a display type from the skill's type and calculation method, and
 * CreateSkillDisplay turns that type plus ModelVisitor data into a value, target HP bar, piece
 * locations and visible area. The skill-name request list fills through LoadAllSkillNames and
 * LoadSkillName, and UnloadAllSkillNames empties it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// All state is static, so the class serves one battle at a time, and Initialize must run
    /// before any Create or Add call.
    /// </summary>
    public static class SkillDisplayPresentation
    {
        /// <summary>
        /// Accumulates every skill-name SWF request passed to LinkageSWF so UnloadAllSkillNames can
        /// force-unload all of them together.
        /// </summary>
        static List<string[]> pathsAndSwfNames = new List<string[]>();

        /// <summary>
        /// Every registered display from CreateATKDisplay and from CreateSkillDisplay's
        /// value-bearing types; Destroy walks it together with the two damage lists.
        /// </summary>
        private static List<ISkillDisplay> allSkillDisplays;
        /// <summary>
        /// Attack displays only, filled by CreateATKDisplay and targeted by AddPhysicalProtection
        /// and AddBothProtection.
        /// </summary>
        private static List<ISkillDisplay> damageAtkDisplays;
        /// <summary>
        /// Registered skill displays whose skill type is DAMAGE, targeted by AddSkillProtection and
        /// AddBothProtection.
        /// </summary>
        private static List<ISkillDisplay> damageSkillDisplays;
        /// <summary>
        /// Full-screen rectangle captured once in Initialize; BACKSTAGE displays use it as their
        /// visible area.
        /// </summary>
        private static Rect screenRange;

        /// <summary>
        /// Resets the three lists, dropping any earlier displays without destroying them, so call
        /// Destroy first if a battle is still alive.
        /// </summary>
        public static void Initialize()
        {
            allSkillDisplays = new List<ISkillDisplay>();
            damageAtkDisplays = new List<ISkillDisplay>();
            damageSkillDisplays = new List<ISkillDisplay>();

            screenRange = new Rect(0f, 0f, Screen.width, Screen.height);
        }

        /// <summary>
        /// Each card contributes up to two requests, its primary and secondary skill, skipping
        /// nulls and NullSkillDef placeholders. The new requests are appended to the accumulated
        /// list, and the whole list, earlier entries included, goes to LoadSwfs. The caller yields
        /// on the returned instruction to wait for loading.
        /// </summary>
        public static CustomYieldInstruction LoadAllSkillNames(IEnumerable<IBattleCard> cards)
        {
            pathsAndSwfNames = pathsAndSwfNames.Concat(cards
                                             .SelectMany(card => {
                                                 var primary = card.Skill_Primary;
                                                 var secondary = card.Skill_Secondary;

                                                 var skillDefs = new List<ISkillDef>();
                                                 if (primary != null)
                                                 {
                                                     skillDefs.Add(primary);
                                                 }
                                                 if (secondary != null)
                                                 {
                                                     skillDefs.Add(secondary);
                                                 }

                                                 return skillDefs
                                                         .Where(skillDef => !(skillDef is NullSkillDef))
                                                         .Select(skillDef => LinkageSWF.GetSkillNamePathAndSwfName(skillDef.Id));
                                             })
                                             .Distinct())
                                             .ToList();

            return LinkageSWF.LoadSwfs(pathsAndSwfNames.ToArray());
        }

        /// <summary>
        /// Records the request before loading so a later UnloadAllSkillNames also unloads this
        /// single skill name.
        /// </summary>
        public static IEnumerator LoadSkillName(string skillID)
        {
            var requestId = LinkageSWF.GetSkillNamePathAndSwfName(skillID);
            pathsAndSwfNames.Add(requestId);

            yield return LinkageSWF.LoadSwf(requestId);
        }

        /// <summary>
        /// Force-unloads every accumulated request, then empties the list so the next load starts
        /// fresh.
        /// </summary>
        public static void UnloadAllSkillNames()
        {
            if (pathsAndSwfNames != null)
            {
                LinkageSWF.ForceUnloadSwfs(pathsAndSwfNames.ToArray());
            }

            pathsAndSwfNames.Clear();
        }

        /// <summary>
        /// Each list is destroyed and then nulled, so after this call any Create or Add*Protection
        /// method fails until Initialize runs again.
        /// </summary>
        public static void Destroy()
        {
            DestroySkillDisplays(allSkillDisplays);
            allSkillDisplays = null;
            DestroySkillDisplays(damageAtkDisplays);
            damageAtkDisplays = null;
            DestroySkillDisplays(damageSkillDisplays);
            damageSkillDisplays = null;
        }

        /// <summary>
        /// A null list, as left by an earlier Destroy, is skipped, so Destroy may be called twice
        /// in a row.
        /// </summary>
        static void DestroySkillDisplays(List<ISkillDisplay> disps)
        {
            if (disps == null) { return; }

            disps.ForEach(disp => disp.Destroy());
        }

        /// <summary>
        /// Adds protection to the attack damage displays.
        /// </summary>
        public static void AddPhysicalProtection(float protection)
        {
            AddProtections(damageAtkDisplays, protection);
        }

        /// <summary>
        /// Adds protection to the skill damage displays.
        /// </summary>
        public static void AddSkillProtection(float protection)
        {
            AddProtections(damageSkillDisplays, protection);
        }

        /// <summary>
        /// Adds protection to both attack and skill damage displays.
        /// </summary>
        public static void AddBothProtection(float protection)
        {
            // Builds a temporary combined list; attack displays come first, then skill damage
            // displays.
            var disps = damageAtkDisplays.Concat(damageSkillDisplays).ToList();

            AddProtections(disps, protection);
        }

        /// <summary>
        /// An empty list returns early; otherwise every display in it receives the same protection
        /// value.
        /// </summary>
        static void AddProtections(List<ISkillDisplay> list, float protection)
        {
            var count = list.Count;
            if (count == 0) { return; }

            list.ForEach(sDisp => sDisp.AddProtection(protection));
        }

        /// <summary>
        /// Display types are chosen lazily through Select, so each enumeration of the result
        /// creates and registers a fresh set of displays. DAMAGE and HEAL look first for
        /// ByPiecesOnBoard, then ByTotalPieces, then ByFlip, and the first one found wins. DRAIN
        /// always maps to DRAIN. Every other skill type, and a DAMAGE or HEAL skill with none of
        /// the three methods, keeps SINGLE and falls to CreateSkillDisplay's default branch.
        /// </summary>
        public static IEnumerable<ISkillDisplay> CreateSkillDisplays(List<ISkill> skills, ModelVisitor modelVisitor)
        {
            return skills.Select(skill => {
                var skillDisplayType = SkillDisplayType.SINGLE;

                var byPieceCheck = Skill.GetSkillCalcMethod<ByPiecesOnBoard>(skill);
                var byTotalCheck = Skill.GetSkillCalcMethod<ByTotalPieces>(skill);
                var byFlipCheck = Skill.GetSkillCalcMethod<ByFlip>(skill);

                switch (skill.Type)
                {
                    case SkillType.DAMAGE:
                    case SkillType.HEAL:
                        var isDmg = skill.Type == SkillType.DAMAGE;
                        // With ByPiecesOnBoard, only SELF maps to the SELF count type; any other
                        // target, BOTH included, maps to the ENEMY count type.
                        if (byPieceCheck != null)
                        {
                            var target = ((ByPiecesOnBoard)byPieceCheck).Target;
                            skillDisplayType = target == SkillTarget.SELF ?
                                                    isDmg ? SkillDisplayType.DMG_COUNT_SELF
                                                        : SkillDisplayType.HEAL_COUNT_SELF :
                                                    isDmg ? SkillDisplayType.DMG_COUNT_ENEMY
                                                        : SkillDisplayType.HEAL_COUNT_ENEMY;
                        }
                        else if (byTotalCheck != null)
                        {
                            var target = ((ByTotalPieces)byTotalCheck).Target;
                            skillDisplayType = target == SkillTarget.SELF ?
                                                    isDmg ? SkillDisplayType.DMG_COUNT_SELF
                                                        : SkillDisplayType.HEAL_COUNT_SELF :
                                                    target == SkillTarget.ENEMY ?
                                                        isDmg ? SkillDisplayType.DMG_COUNT_ENEMY
                                                            : SkillDisplayType.HEAL_COUNT_ENEMY :
                                                        target == SkillTarget.BOTH ?
                                                            isDmg ? SkillDisplayType.DMG_COUNT_BOTH
                                                                : SkillDisplayType.HEAL_COUNT_BOTH :
                                                            SkillDisplayType.NO_VALUE;
                        }
                        else if (byFlipCheck != null)
                        {
                            skillDisplayType = isDmg ? SkillDisplayType.DMG_FLIP
                                                    : SkillDisplayType.HEAL_FLIP;
                        }

                        break;
                    case SkillType.DRAIN:
                        skillDisplayType = SkillDisplayType.DRAIN;

                        break;
                }

                return CreateSkillDisplay(skillDisplayType, skill, modelVisitor);
            });
        }

        /// <summary>
        /// Forces one display type for every skill, also lazily, so nothing is created until the
        /// result is enumerated.
        /// </summary>
        public static IEnumerable<ISkillDisplay> CreateSkillDisplays(SkillDisplayType dispType, IEnumerable<ISkill> skills, ModelVisitor modelVisitor)
        {
            return skills.Select(skill => CreateSkillDisplay(dispType, skill, modelVisitor));
        }

        /// <summary>
        /// Decides which side's HP bar a skill affects: DAMAGE and POISON hit the enemy; COUNTER,
        /// HEAL and DRAIN act on self; any other type defaults to ENEMY.
        /// </summary>
        static SkillTarget GetDest(ISkill skill)
        {
            switch (skill.Type)
            {
                case SkillType.DAMAGE:
                case SkillType.POISON:

                    return SkillTarget.ENEMY;
                case SkillType.COUNTER:
                case SkillType.HEAL:
                case SkillType.DRAIN:

                    return SkillTarget.SELF;
            }

            return SkillTarget.ENEMY;
        }

        /// <summary>
        /// Returns the HP bar of the targeted side.
        /// </summary>
        static HpBar ResolveDest(SkillTarget dest, bool isPlayersTurn)
        {
            // Turns a side relative to the acting player into a concrete HP bar. For example,
            // ENEMY on the player's turn gives the enemy's bar, while ENEMY on the enemy's turn
            // gives the player's bar.
            return dest == SkillTarget.ENEMY ?
                             isPlayersTurn ? EnemyUI.Instance.Hpbar :
                                            PlayerUI.Instance.Hpbar :
                             isPlayersTurn ? PlayerUI.Instance.Hpbar :
                                            EnemyUI.Instance.Hpbar;
        }

        /// <summary>
        /// Collects the view transforms of occupied cells, either in one region or in all of them
        /// when region is BOTH; the model cell's Col and Row index the board view.
        /// </summary>
        static List<Transform> GetLocation(ModelVisitor modelVisitor, Region region)
        {
            var board = GameBoardView.Instance;
            return modelVisitor.Board.AllCells
                                            .Where(cell => !cell.IsEmpty && (region == Region.BOTH || cell.Region == region))
                                            .Select(cell => board[cell.Col, cell.Row].Piece)
                                            .Select(piece => piece.transform)
                                            .ToList();
        }

        /// <summary>
        /// Collects the view transforms of the pieces in the current flip lines, in the order
        /// FLines.Flips yields them.
        /// </summary>
        static List<Transform> GetFlipPieceLocation(ModelVisitor modelVisitor)
        {
            var board = GameBoardView.Instance;
            return modelVisitor.FLines.Flips
                                            .Select(cell => board[cell.Col, cell.Row].Piece)
                                            .Select(piece => piece.transform)
                                            .ToList();
        }

        /// <summary>
        /// Takes an ATK display from the pool and aims it at the bar of the side not taking the
        /// turn. It then wraps it and registers the wrapper in both the all list and the attack
        /// list, so later physical and both-sided protections reach it. The caller gets the pooled
        /// ATKDisplay itself.
        /// </summary>
        public static ATKDisplay CreateATKDisplay(float baseATK, ATKDisplayType atkDisplayType, bool isPlayersTurn, Rect? range = null)
        {
            var atkDisp = BattleObjectPool.ATKDispPool.New();
            atkDisp.Initialize(atkDisplayType, baseATK, isPlayersTurn ? EnemyUI.Instance.Hpbar :
                                                                        PlayerUI.Instance.Hpbar, range);

            var newSkillDisplay = new SkillDisplay_NoSkill(atkDisp);
            allSkillDisplays.Add(newSkillDisplay);
            damageAtkDisplays.Add(newSkillDisplay);

            return newSkillDisplay.DMGDisp;
        }

        /// <summary>
        /// NO_VALUE shows the trap at its cell with a zero value, computes no effect value, and
        /// leaves the display unregistered.
        /// </summary>
        public static ISkillDisplay CreateTrapDisplay(ISkill trap, ModelVisitor modelVisitor)
        {
            return CreateSkillDisplay(SkillDisplayType.NO_VALUE, trap, modelVisitor);
        }

        /// <summary>
        /// Returns null when EnemyUI has no instance, so callers must handle a null display.
        /// </summary>
        public static ISkillDisplay CreateSkillDisplay(SkillDisplayType dispType, ISkill skill, ModelVisitor modelVisitor)
        {
            ISkillDisplay skillDisplay;

            if (EnemyUI.Instance == null) { return null; }

            List<Transform> piecesLocation = null;
            GameObject cell = null;
            float value = 0.0f;
            var dest = GetDest(skill);

            // Visible area runs full width from the enemy UI guide's top edge to the screen
            // bottom. For example, a 1080x1920 screen with guide y 300 gives Rect(0, 300, 1080,
            // 1620).
            var mainVisible = new Rect(0f, EnemyUI.Instance.GuideRange.y, Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y);

            // Counter values come from the protection or counter amount times the damage already
            // registered, with that damage cast to int. The KPI log gets the product before it is
            // divided by the enhance total.
            if (dispType == SkillDisplayType.COUNTER_ATK)
            {
                var baseValue = modelVisitor.GetProtectionOrCounterValue(skill)
                                                                * (int)modelVisitor.DmgRegistry.Value(DmgType.ATK);

                var enhance = modelVisitor.GetEnhanceTotal(skill);

                value = baseValue / enhance;

                modelVisitor.AddKPILog(skill, baseValue);
            }
            else if (dispType == SkillDisplayType.COUNTER_SKILLDMG)
            {
                var baseValue = modelVisitor.GetProtectionOrCounterValue(skill)
                                                        * (int)modelVisitor.DmgRegistry.Value(DmgType.SKILL_DMG_WITH_PROTECTION);

                var enhance = modelVisitor.GetEnhanceTotal(skill);

                value = baseValue / enhance;

                modelVisitor.AddKPILog(skill, baseValue);
            }
            else
            {
                // Backstage types have no board cell, so the cell lookup by skill location is
                // skipped and their display is built with a null cell.
                if (dispType != SkillDisplayType.BACKSTAGE
                        && dispType != SkillDisplayType.BACKSTAGE_NO_VALUE)
                {
                    cell = GameBoardView.Instance.GetCellByLocation(skill.Location).gameObject;
                }

                // The displayed value is the precomputed effect divided by the enhance total; the
                // bonus and penalty factors are passed separately through AddEnhance below. For
                // example, effect 120 with enhance total 1.5 shows 80.
                if (dispType != SkillDisplayType.NO_VALUE
                        && dispType != SkillDisplayType.BACKSTAGE_NO_VALUE)
                {
                    // The lookup key combines the skill's UqId with its IsPrimary flag, so primary
                    // and secondary effects of one skill get separate entries.
                    var baseValue = modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary];
                    var enhance = modelVisitor.GetEnhanceTotal(skill);

                    value = baseValue / enhance;
                }
            }

            // Invoked composite children display under their Name rather than their Id.
            var skillId = modelVisitor.IsInvokedCompositeChild(skill) ?
                                                                   skill.Name : skill.Id;

            switch (dispType)
            {
                case SkillDisplayType.DMG_COUNT_SELF:
                    piecesLocation = GetLocation(modelVisitor, modelVisitor.TurnRegion);

                    // The total is split evenly per piece. For example, 90 damage over 3 own
                    // pieces shows 30 at each piece.
                    skillDisplay = new SkillDisplay_DMGByCount(cell, skillId, value / piecesLocation.Count,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                piecesLocation,
                                                                mainVisible);

                    break;
                case SkillDisplayType.DMG_COUNT_ENEMY:
                    // Pieces are taken from the region opposite the acting side.
                    piecesLocation = GetLocation(modelVisitor, BattleUtils.InvertRegion(modelVisitor.TurnRegion));
                    skillDisplay = new SkillDisplay_DMGByCount(cell, skillId, value / piecesLocation.Count,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                piecesLocation,
                                                                mainVisible);

                    break;
                case SkillDisplayType.DMG_COUNT_BOTH:
                    piecesLocation = GetLocation(modelVisitor, Region.BOTH);
                    skillDisplay = new SkillDisplay_DMGByCount(cell, skillId, value / piecesLocation.Count,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                piecesLocation,
                                                                mainVisible);

                    break;
                case SkillDisplayType.DMG_FLIP:
                    piecesLocation = GetFlipPieceLocation(modelVisitor);
                    // The value is split over the pieces flipped this move rather than over the
                    // pieces in a region.
                    skillDisplay = new SkillDisplay_ByFlip(cell, skillId, value / piecesLocation.Count,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                piecesLocation,
                                                                mainVisible);
                    break;
                case SkillDisplayType.HEAL_COUNT_SELF:
                    piecesLocation = GetLocation(modelVisitor, modelVisitor.TurnRegion);
                    // Heal-by-count types use the SkillDisplay_Corp display, with the same
                    // per-piece split as the damage variants.
                    skillDisplay = new SkillDisplay_Corp(cell, skillId, value / piecesLocation.Count,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                piecesLocation,
                                                                mainVisible);

                    break;
                case SkillDisplayType.HEAL_COUNT_ENEMY:
                    piecesLocation = GetLocation(modelVisitor, BattleUtils.InvertRegion(modelVisitor.TurnRegion));
                    skillDisplay = new SkillDisplay_Corp(cell, skillId, value / piecesLocation.Count,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                piecesLocation,
                                                                mainVisible);
                
                    break;
                case SkillDisplayType.HEAL_COUNT_BOTH:
                    piecesLocation = GetLocation(modelVisitor, Region.BOTH);
                    skillDisplay = new SkillDisplay_Corp(cell, skillId, value / piecesLocation.Count,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                piecesLocation,
                                                                mainVisible);
                    break;
                case SkillDisplayType.HEAL_FLIP:
                    piecesLocation = GetFlipPieceLocation(modelVisitor);
                    skillDisplay = new SkillDisplay_ByFlip(cell, skillId, value / piecesLocation.Count,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                piecesLocation,
                                                                mainVisible);

                    break;
                case SkillDisplayType.DRAIN:
                    // Drain needs two HP bars: the skill's own destination and the opposite
                    // side's, found by swapping SELF and ENEMY. It also gets the current turn
                    // count.
                    skillDisplay = new SkillDisplay_Drain(cell, skillId, value,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                            ResolveDest(dest == SkillTarget.SELF ?
                                                                                SkillTarget.ENEMY : SkillTarget.SELF,
                                                                            modelVisitor.IsPlayersTurn),
                                                                modelVisitor.TurnCount,
                                                                mainVisible);

                    break;
                case SkillDisplayType.NO_VALUE:
                    skillDisplay = new SkillDisplay(cell, skillId, 0f,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                mainVisible);

                    break;
                case SkillDisplayType.BACKSTAGE:
                    // Backstage displays have no cell and use the full-screen range captured in
                    // Initialize instead of the area below the guide.
                    skillDisplay = new SkillDisplay(null, skillId, value,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                screenRange);

                    break;
                case SkillDisplayType.BACKSTAGE_NO_VALUE:
                    // No cell, no value and no visible-area argument.
                    skillDisplay = new SkillDisplay(null, skillId, 0f,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn));

                    break;
                case SkillDisplayType.COUNTER_ATK:
                case SkillDisplayType.COUNTER_SKILLDMG:
                    // Counter displays carry their computed value, with no cell and no
                    // visible-area argument.
                    skillDisplay = new SkillDisplay(null, skillId, value,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn));

                    break;
                default:
                    // SINGLE and any type not listed above show the value at the skill's cell.
                    skillDisplay = new SkillDisplay(cell, skillId, value,
                                                                ResolveDest(dest, modelVisitor.IsPlayersTurn),
                                                                mainVisible);

                    break;
            }

            // Zero-value, backstage and counter displays stay out of the shared lists, so the
            // Add*Protection methods and Destroy never reach them.
            if (dispType != SkillDisplayType.NO_VALUE
                    && dispType != SkillDisplayType.BACKSTAGE
                    && dispType != SkillDisplayType.BACKSTAGE_NO_VALUE
                    && dispType != SkillDisplayType.COUNTER_ATK
                    && dispType != SkillDisplayType.COUNTER_SKILLDMG)
            {
                allSkillDisplays.Add(skillDisplay);

                if (skill.Type == SkillType.DAMAGE)
                {
                    damageSkillDisplays.Add(skillDisplay);
                }
            }

            // Drain takes the opponent's dragon-scale total as protection, plus the user's own
            // total for undead conversion.
            if (skill.Type == SkillType.DRAIN)
            {
                skillDisplay.AddProtection(modelVisitor.GetTotalDragonScaleValue_Opponent());
                skillDisplay.AddProtection_For_Undead_Convert(modelVisitor.GetTotalDragonScaleValue_Self());
            }

            // Poison takes only the opponent's dragon-scale total as protection.
            if (skill.Type == SkillType.POISON)
            {
                skillDisplay.AddProtection(modelVisitor.GetTotalDragonScaleValue_Opponent());
            }

            // Heal takes only the user's own dragon-scale total, as undead-conversion protection.
            if (skill.Type == SkillType.HEAL)
            {
                skillDisplay.AddProtection_For_Undead_Convert(modelVisitor.GetTotalDragonScaleValue_Self());
            }

            // Neutral factors of 1, as judged by IsEqualsDouble, are skipped. For example, bonus
            // 1.2 with penalty 1.0 adds only 1.2.
            modelVisitor.EnhanceValues.Calc(skill, (bonus, penalty) => {
                if (!ReversidUtils.IsEqualsDouble(bonus, 1d))
                {
                    skillDisplay.AddEnhance(bonus);
                }
                if (!ReversidUtils.IsEqualsDouble(penalty, 1d))
                {
                    skillDisplay.AddEnhance(penalty);
                }
            });

            return skillDisplay;
        }

        /// <summary>
        /// The tribe bonus id is "CELL_" plus CHARA_BUFF for Tribe.ALL, otherwise the tribe name in
        /// upper case. The display carries a zero value and is never registered in the shared
        /// lists.
        /// </summary>
        public static ISkillDisplay CreateTribeCellBonus(GameObject cellView, Tribe tribe, HpBar dest)
        {
            var newSkillDisplay = new SkillDisplay(cellView, "CELL_" + (tribe == Tribe.ALL ? "CHARA_BUFF" : tribe.ToString().ToUpperInvariant()),
                                                                        0f,
                                                                        dest);

            return newSkillDisplay;
        }

        /// <summary>
        /// The type string doubles as the display id. Only CELL_HEAL gets the user's
        /// undead-conversion protection, and the display is left unregistered.
        /// </summary>
        public static ISkillDisplay CreateSpecialCellDisp(GameObject cellView, string type, int value, HpBar dest, ModelVisitor modelVisitor)
        {
            var newSkillDisplay = new SkillDisplay(cellView, type, value, dest);

            if (type == "CELL_HEAL")
            {
                newSkillDisplay.AddProtection_For_Undead_Convert(modelVisitor.GetTotalDragonScaleValue_Self());
            }

            return newSkillDisplay;
        }

        /// <summary>
        /// Cut-ins have no value and no HP bar and are never registered, so only the caller tracks
        /// them.
        /// </summary>
        public static ISkillDisplay CreateMiniSkillCutin(GameObject cellView, string skillId)
        {
            return new SkillDisplay(cellView, skillId, 0f, null);
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
    /// <summary>
    /// ステータスアイコン
    /// The icons of the skills in force (kept skills, traps, auras), one row for each side: an
    /// icon is added when the skill starts, flashes when it fires and goes when it dies.
    /// </summary>
    public static class StatusIconPresentation
    {
        private static readonly Dictionary<bool, SkillIcon_Status> _icons = new Dictionary<bool, SkillIcon_Status>();
        private static readonly Dictionary<string, bool> _owners = new Dictionary<string, bool>();

        private static SkillIcon_Status Icons(bool isPlayer)
        {
            SkillIcon_Status icons;
            if (!_icons.TryGetValue(isPlayer, out icons) || icons == null)
            {
                icons = SkillIcon_Status.Create();
                icons.name = isPlayer ? "statusIcons_player" : "statusIcons_enemy";
                _icons[isPlayer] = icons;
            }
            return icons;
        }

        public static IEnumerator AddStatusIcon(ISkill skill, Region playersRegion, bool isTrap = false)
        {
            if (skill == null)
            {
                return Routine2.Empty();
            }
            var isPlayer = skill.Region == playersRegion;
            // An opponent's trap stays hidden.
            if (isTrap && !isPlayer)
            {
                return Routine2.Empty();
            }
            _owners[skill.UqId] = isPlayer;
            return Icons(isPlayer).AddIcon(skill.Id, skill.UqId);
        }

        public static IEnumerator FlashStatusIcon(ISkill skill, bool isPlayer)
        {
            if (skill == null || !_owners.ContainsKey(skill.UqId))
            {
                return Routine2.Empty();
            }
            return Icons(_owners[skill.UqId]).FlashIcon(skill.UqId);
        }

        public static IEnumerator RemoveStatusIcon(ISkill skill)
        {
            if (skill == null || !_owners.ContainsKey(skill.UqId))
            {
                return Routine2.Empty();
            }
            var isPlayer = _owners[skill.UqId];
            _owners.Remove(skill.UqId);
            return Icons(isPlayer).RemoveIcon(skill.UqId);
        }

        public static IEnumerator RemoveStatusIcons(IEnumerable<ISkill> skills)
        {
            if (skills == null)
            {
                return Routine2.Empty();
            }
            return Routine2.Parallel(skills.ToList().Select(RemoveStatusIcon));
        }

        public static void Destroy()
        {
            foreach (var icons in _icons.Values)
            {
                if (icons != null) icons.Clear();
            }
            _icons.Clear();
            _owners.Clear();
        }
    }

    /// <summary>
    /// スキル演出
    /// The cut-in of a skill that fires, its particle on the board, and the text of its effect.
    /// </summary>
    public static class SkillPresentation
    {
        private static readonly List<DisplayObject> _displays = new List<DisplayObject>();

        /// <summary>
        /// The id of the effect shown on the board for a skill: its group ("DMG_S3_2" gives
        /// "DMG_S3").
        /// </summary>
        public static string GetBoardEffectId(string skillId)
        {
            return SkillUtils.ToSkillGroupID(skillId);
        }

        /// <summary>
        /// The frame of a skill's status icon: its group.
        /// </summary>
        public static object GetSkillStatusIconId(string skillId)
        {
            return SkillUtils.ToSkillGroupID(skillId);
        }

        public static IEnumerator CreateCutIn(ISkillDef skill)
        {
            return Routine2.Lazy(() =>
            {
                var cutin = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_EFFECT, "skillCutin");
                cutin.name = "cutin_" + (skill == null ? string.Empty : skill.Id);
                UniSWFUtils.AddToDisplayList(cutin, true, Layer.OVERLAY);
                _displays.Add(cutin);
                return Routine2.Serial(
                    Routine2.Wait(0.6f),
                    Routine2.Func(() =>
                    {
                        UniSWFUtils.RemoveFromDisplayList(cutin);
                        _displays.Remove(cutin);
                    }));
            });
        }

        /// <summary>
        /// After the cut-in, the skill's name pops up in the middle of the screen.
        /// </summary>
        public static IEnumerator AppearCutIn(ISkillDef skill)
        {
            return Routine2.Lazy(() =>
            {
                var name = CreateSkillEffectDisplay(skill.Id);
                UniSWFUtils.AddToDisplayList(name, true, Layer.OVERLAY);
                name.x = Screen.width / 2f;
                name.y = Screen.height / 2f;
                return name.PlayOneShoot(0.2f);
            });
        }

        /// <summary>
        /// The skill's particle (BattleWarmup's, loaded now when it was not warmed up) shows on
        /// the cell it fires from.
        /// </summary>
        public static IEnumerator AppearParticle(int waveId, ISkillDef skill, GameBoardCellView cell)
        {
            return Routine2.Serial(
                BattleWarmup.WarmUpPrefabs_Skill(waveId, cell.Piece == null ? null : cell.Piece.CardUqId, skill),
                Routine2.Func(() =>
                {
                    var particle = BattleWarmup.GetSkillParticle(waveId, skill);
                    if (particle != null)
                    {
                        particle.transform.position = cell.transform.position;
                        ParticleManager.PlayParticle(particle);
                    }
                }),
                Routine2.Wait(0.1f));
        }

        /// <summary>
        /// The text of a skill's effect.
        /// </summary>
        public static SkillEffectName CreateSkillEffectDisplay(string skillId)
        {
            return SkillEffectName.Create(skillId);
        }

        public static IEnumerator ShowSkillEffectDisplay(ISkillDef skill)
        {
            return Routine2.Lazy(() =>
            {
                var display = CreateSkillEffectDisplay(skill == null ? string.Empty : skill.Id);
                UniSWFUtils.AddToDisplayList(display, true, Layer.OVERLAY);
                _displays.Add(display);
                return Routine2.Serial(
                    Routine2.Wait(0.8f),
                    Routine2.Func(() =>
                    {
                        UniSWFUtils.RemoveFromDisplayList(display);
                        _displays.Remove(display);
                    }));
            });
        }

        public static void Destroy()
        {
            _displays.ToList().ForEach(d => UniSWFUtils.RemoveFromDisplayList(d));
            _displays.Clear();
        }
    }

    /// <summary>
    /// 混乱演出
    /// A confused card of the player spins a roulette over the cells it may land on, which stops
    /// on the cell drawn.
    /// </summary>
    public static class ConfusePresentation
    {
        public static bool IsDoingRoulette { get; private set; }

        public static string RouletteCardUqId { get; private set; }

        private static ConfusionRegistry _confusion;

        public static void Update(IBattleCard card)
        {
            Update(card == null ? null : card.UqId);
        }

        /// <summary>
        /// The card chosen: the roulette spins only for a confused one (an unconfused card stops it).
        /// </summary>
        public static void Update(string cardUqId)
        {
            IsDoingRoulette = cardUqId != null && _confusion != null && _confusion.IsConfusing(cardUqId);
            RouletteCardUqId = IsDoingRoulette ? cardUqId : null;
        }

        /// <summary>
        /// The roulette turns count times, interval seconds apart, then stops on location.
        /// </summary>
        public static IEnumerator FixRoulette(ILocation location, int count, float interval)
        {
            var board = GameBoardView.Instance;
            var steps = new List<IEnumerator>();
            for (var i = 0; i < count; i++)
            {
                steps.Add(Routine2.Wait(interval));
            }
            steps.Add(Routine2.Func(() =>
            {
                IsDoingRoulette = false;
                if (board != null)
                {
                    var cell = board.GetCellByLocation(location);
                    if (cell != null)
                    {
                        board.HighlightCells(new[] { cell });
                    }
                }
            }));
            return Routine2.Serial(steps);
        }

        public static IEnumerator HideConfusionEffect()
        {
            return Routine2.Func(() =>
            {
                IsDoingRoulette = false;
                RouletteCardUqId = null;
            });
        }

        /// <summary>
        /// The confused marks follow the confusion registry at the start of a turn.
        /// </summary>
        public static IEnumerator UpdateConfuseEffect(ModelVisitor mVisitor)
        {
            return Routine2.Func(() =>
            {
                _confusion = mVisitor.ConfusionRegistry;
                if (mVisitor.ConfusionRegistry == null || RouletteCardUqId == null)
                {
                    return;
                }
                if (!mVisitor.ConfusionRegistry.IsConfusing(RouletteCardUqId))
                {
                    Update((string)null);
                }
            });
        }
    }

    /// <summary>
    /// コンボ可能表示
    /// Shows the player the cells where the chosen card can go, and the backstage cards whose
    /// skills would fire.
    /// </summary>
    public static class ComboablePresentation
    {
        private static GameMaster _gameMaster;
        private static List<IBattleCard> _entries = new List<IBattleCard>();
        private static List<ICell> _puttable = new List<ICell>();
        private static IBattleCard _selected;

        public static void Initialize(GameMaster gameMaster, List<IBattleCard> entries)
        {
            _gameMaster = gameMaster;
            _entries = entries ?? new List<IBattleCard>();
            _puttable = gameMaster == null ? new List<ICell>() : gameMaster.Board.PuttableCells(gameMaster.PlayersRegion);
            _selected = null;
        }

        public static bool CanPutPiece(GameBoardCellView cellView)
        {
            return cellView != null && _puttable.Any(c => c.Col == cellView.Col && c.Row == cellView.Row);
        }

        private static IEnumerable<GameBoardCellView> PuttableViews()
        {
            var board = GameBoardView.Instance;
            return board == null ? Enumerable.Empty<GameBoardCellView>() :
                _puttable.Select(c => board[c.Col, c.Row]).Where(v => v != null);
        }

        public static void HighlightPuttableCells()
        {
            var board = GameBoardView.Instance;
            if (board != null)
            {
                board.HighlightCells(PuttableViews());
            }
        }

        public static void HighlightBSSkillIcons()
        {
            if (BackstagePresentation.PlayerBS == null)
            {
                return;
            }
            _entries.Where(card => card.Skill_Primary != null && !(card.Skill_Primary is NullSkillDef))
                    .ToList()
                    .ForEach(card =>
                    {
                        var ui = PlayerUI.Instance as PlayerUI;
                        if (ui != null) ui.StartBlinkBSSkillIcon(card.UqId);
                    });
        }

        public static void UpdateCellColor(IBattleCard card)
        {
            _selected = card;
            HighlightPuttableCells();
        }

        public static void Dispose()
        {
            _gameMaster = null;
            _entries = new List<IBattleCard>();
            _puttable = new List<ICell>();
            _selected = null;
        }
    }

    /// <summary>
    /// 呪い演出
    /// The curses that hit the side taking the turn, and the curses moved.
    /// </summary>
    public static class CursePresentation
    {
        private static readonly List<string> _cursed = new List<string>();

        public static IEnumerator CurseEffect(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.Curse == null || !mVisitor.Curse.HasCursed())
            {
                return Routine2.Empty();
            }
            var dmg = (int)mVisitor.DmgRegistry.Value(DmgType.CURSE_WITH_DRAGON_SCALE);
            return Routine2.Serial(
                Routine2.Func(() => _cursed.Add(mVisitor.TurnRegion.ToString())),
                Routine2.Wait(dmg > 0 ? 0.3f : 0f));
        }

        public static IEnumerator ShiftCurseEffect(ModelVisitor mVisitor)
        {
            if (mVisitor.ShiftedCurseSkills == null || mVisitor.ShiftedCurseSkills.Count == 0)
            {
                return Routine2.Empty();
            }
            return Routine2.Wait(0.3f);
        }

        public static void ClearAll()
        {
            _cursed.Clear();
        }
    }
}

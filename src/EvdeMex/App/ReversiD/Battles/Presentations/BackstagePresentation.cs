/*
 * Drives the on-screen bench for each side of a battle. Two static instances, one per side, each
 * pair an IBattleUI with that side's deck IBackStage, and every piece shown is built from that
 * bench's cards. Initialize must run before GetBackStage or Recovery return or do anything useful,
 * and Destroy clears both instances along with every cursor. UpdateBackstage lays out the whole
 * bench the first time; afterwards it fills the one slot whose index SelectGameFigure stored and
 * Submit leaves in place. Most methods return Routine2 routines for the caller to run, and buffs
 * and debuffs are mapped onto the status displays of occupied slots.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Utils.Essentials;
using pumpkin.display;
using pumpkin.geom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Presentations {
    public class BackstagePresentation {
        public static BackstagePresentation PlayerBS { get; private set; }
        public static BackstagePresentation EnemyBS { get; private set; }

        /// <summary>
        /// Any player type other than PLAYER maps to the enemy bench.
        /// </summary>
        public static BackstagePresentation GetBackStage(PlayerType pType) { return pType == PlayerType.PLAYER ? PlayerBS : EnemyBS; }

        /// <summary>
        /// Replaces both instances, so any selection or aura list held by the previous ones is
        /// dropped.
        /// </summary>
        public static void Initialize(GameMaster gameMaster, IBattleUI plaerUI, IBattleUI enemyUI) {
            PlayerBS = new BackstagePresentation(plaerUI, gameMaster.PlayersDeck.BackStage);
            EnemyBS = new BackstagePresentation(enemyUI, gameMaster.OpponentsDeck.BackStage);
        }

        public static void Destroy() {
            PlayerBS = null;
            EnemyBS = null;

            // Cursors are static and shared by both sides, so they are disposed together with the
            // instances.
            BackStageCursor.Destroy();
        }

        /// <summary>
        /// Rebuilds each bench played from (a bench never modified is laid out whole by its side's
        /// next draw) from the deck state; does nothing unless Initialize has created both presentations.
        /// </summary>
        public static void Recovery(GameMaster gameMaster) {
            if (PlayerBS == null || EnemyBS == null) return;

            IBackStage bs_player     = gameMaster.PlayersDeck.BackStage;
            // The last submitted card is filtered out by reference, so no piece is rebuilt for it.
            List<IBattleCard> entries_player = bs_player.AllEntries.Where(card => card != bs_player.LastSubmit).ToList();
            if (bs_player.IsModified) PlayerBS.RecoveryBackStagePieces(gameMaster.Battle, gameMaster.PlayersRegion, entries_player, gameMaster.SummonsRegistory);

            IBackStage bs_opponent     = gameMaster.OpponentsDeck.BackStage;
            List<IBattleCard> entries_opponent = bs_opponent.AllEntries.Where(card => card != bs_opponent.LastSubmit).ToList();
            if (bs_opponent.IsModified) EnemyBS.RecoveryBackStagePieces(gameMaster.Battle, gameMaster.OpponentsRegion, entries_opponent, gameMaster.SummonsRegistory);
        }

        private readonly IBackStage _backStage;
        /// <summary>
        /// Returned by SelectedFiguresInternalID when no card is selected.
        /// </summary>
        private readonly string NO_SELECTED = "NO_SELECTED";

        public IBattleUI              BattleUI           { get; private set; }
        /// <summary>
        /// Only grows, through AddAuraEffect.
        /// </summary>
        public List<ISkill>           IntroducedAuras    { get; private set; }

        public BackstagePresentation(IBattleUI battleUI, IBackStage backStage) {
            BattleUI           = battleUI;
            _backStage         = backStage;
            IntroducedAuras    = new List<ISkill>();
            ClearSelection();
        }

        /// <summary>
        /// When the bench is already modified, newEntry must hold exactly one card, or Single
        /// throws. When it is not, newEntry is ignored and every entry is laid out.
        /// </summary>
        public IEnumerator UpdateBackstage(Battle battle, Region region, List<IBattleCard> newEntry, bool withAnim, SummonsRegistory summonsRegistory) {
            if (newEntry == null) { return Routine2.Empty(); }

            return _backStage.IsModified
                       ? ReplenishBackStagePiece(battle, region, newEntry.Single(), withAnim, summonsRegistory)
                       : InitializeBackStagePieces(battle, region, withAnim, summonsRegistory);
        }

        public void DestroyAllEntried() {
            // Without a UI there is nothing to reset.
            if (BattleUI == null) { return; }

            BattleUI.Reset();
        }

        private IEnumerator InitializeBackStagePieces(Battle battle, Region region, bool withAnim, SummonsRegistory summonsRegistory) {
            // Compared by reference with the static player instance, so an instance built outside
            // Initialize is treated as the enemy.
            var isPlayer = (this == PlayerBS);
            // Only the player's side gets detail interactions, and none of them are registered
            // while the first-play game mode is set.
            if (isPlayer && !ApplicationSettings.IsGameModeFirstPlay) {
                var i = 0;
                _backStage.AllEntries.ForEach(card => {
                    CreateDetail(i++, card, summonsRegistory);
                });
            }

            // The lambda advances j in enumeration order while ToArray runs, so entry n goes to
            // slot n with no skipping on a first layout.
            var j = 0;
            // All thumbnails build in parallel, then every piece is shown. Sound is used only for
            // the player's side and only when animating.
            return Routine2.Serial(
                Routine2.Parallel(_backStage.AllEntries.Select((card) => CreateBackStagePiece(battle, region, card, j++)).ToArray()),
                BattleUI.ShowAllPieces(withAnim,
                    isPlayer && withAnim,
                    true));
        }

        private void RecoveryBackStagePieces(Battle battle, Region region, IEnumerable<IBattleCard> entry, SummonsRegistory summonsRegistory) {
            if (this == PlayerBS) {
                var i = 0;
                _backStage.AllEntries.ForEach(card => {
                    // Detail indexes skip the empty slots (the one played last, until the turn's
                    // draw fills it) so they line up with the piece slots chosen below.
                    while (!_backStage.Slots[i]) { i++; }
                    CreateDetail(i++, card, summonsRegistory);
                });
            }

            var j = 0;
            // Started here instead of returned, and all pieces are shown without animation or
            // sound.
            UnityUtils.StartCoroutine(
            Routine2.Serial(
                Routine2.Parallel(entry.Select(card => {
                    // Skips the empty slots, so each card lands on its own slot index. Example:
                    // with slot 1 empty and three entries, the pieces go to slots 0, 2 and 3.
                    while (!_backStage.Slots[j]) { j++; }
                    // j is read before it is incremented, so the next card searches from the
                    // following slot.
                    var routine = CreateBackStagePiece(battle, region, card, j);
                    j++;
                    return routine;
                }).ToArray()),
                BattleUI.ShowAllPieces(false,
                    false,
                    false)));
        }

        private IEnumerator ReplenishBackStagePiece(Battle battle, Region region, IBattleCard card, bool withAnim, SummonsRegistory summonsRegistory) {
            var isPlayer = (this == PlayerBS);
            // Uses the index stored by the last SelectGameFigure, which Submit does not reset, so
            // the new card takes the submitted card's slot.
            if (isPlayer) { CreateDetail(_backStage.SelectedIndex, card, summonsRegistory); }

            return Routine2.Serial(
                CreateBackStagePiece(battle, region, card, _backStage.SelectedIndex),

                // 裏に追加されたボードをアニメーション登場させる
                BattleUI.ShowPieceByCardUqId(card.UqId, withAnim, 0.0f, withSE: isPlayer, withRichVoice: card.HasRichVoice)
            );
        }

        private IEnumerator CreateBackStagePiece(Battle battle, Region region, IBattleCard card, int emptySlotIndex) {
            // A null card adds no piece and yields an empty routine.
            if (card == null) { return Routine2.Empty(); }

            // A card at max level passes level 0. The returned routine only builds the thumbnail;
            // showing it is left to the caller.
            var piece = BattleUI.AddBackStagePiece(region, card.AssetId, card.CharacterVoice, card.UqId, card.Tribe, card.IsLeader, card.IsHelper, card.IsMaxLevel ? 0 : card.Level,
                                 card.SkillID_Primary, card.SkillLevel_Primary, card.MaxSkillLevel_Primary, card.SKillUqId_Primary,
                                 card.SkillID_Secondary, card.SkillLevel_Secondary, card.MaxSkillLevel_Secondary,
                                 card.ATK, 1.0f, 1.0f, emptySlotIndex);
            return piece.BuildTumbnail();
        }

        private static void CreateDetail(int i, IBattleCard card, SummonsRegistory summonsRegistory) {
            if (card == null) { return; }

            // A missing interaction instance for this index skips the card silently.
            var inter = PieceInteractionProxy.Instance.GetInstanceByIndex(i);
            if (inter == null) { return; }

            inter.RegisterInteraction(card.UqId);

            var hasPrimary   = card.Skill_Primary != null;
            var hasSecondary = card.Skill_Secondary != null;
            // Any exception during registration is swallowed, so one failing card does not stop
            // the caller's loop over the remaining entries.
            try {
                CharaDetailPresentation.Register(card.UqId, card.Name_JP, card.CardType, card.Tribe,
                    card.SkillType_Primary, card.SkillID_Primary, card.SkillLevel_Primary, card.MaxSkillLevel_Primary, hasPrimary
                        ? SkillDescription.GenerateCompText(card.Skill_Primary)
                        : String.Empty,
                    card.SkillType_Secondary, card.SkillID_Secondary, card.SkillLevel_Secondary, card.MaxSkillLevel_Secondary,
                    hasSecondary
                        ? SkillDescription.GenerateCompText(card.Skill_Secondary)
                        : String.Empty,
                    summonsRegistory);
            } catch (Exception) { }
        }

        /// <summary>
        /// Reads the pieces from PlayerUI.Instance rather than this BattleUI, so cursors are always
        /// placed over the player's bench.
        /// </summary>
        public void CreateCursor() {
            RemoveCursor();
            // Existing cursors are removed first, and none are drawn while a figure is selected.
            if (HasSelectedFigure) { return; }

            if (PlayerUI.Instance == null) { return; }
            if (PlayerUI.Instance.BackStagePieces == null) { return; }

            var pieces = PlayerUI.Instance.BackStagePieces.Cast<DisplayObjectContainer>().ToList();
            // Orders pieces left to right by x. Positions equal within the float tolerance compare
            // as 0.
            pieces.Sort((a, b) => {
                if (a.x.IsEqualsFloat(b.x)) { return 0; }
                return a.x > b.x ? 1 : -1;
            });
            pieces.ToList().ForEach(piece => {
                var bs = piece as IBackStagePiece;
                // Locked pieces get no cursor.
                if (bs.IsLock) { return; }

                // The point sits at the piece's x and a fixed y of -230 in the parent's space,
                // then is converted to global coordinates.
                var pt = piece.parent.localToGlobal(new UnityEngine.Vector2(piece.x, -230));
                BackStageCursor.Create(pt, 0.0f, false);
            });
        }
        
        public static void RemoveCursor() { BackStageCursor.DisposeAll(); }

        internal string             SelectedCardUqId { get; private set; }
        internal IBattleCard        SelectedCard { get; private set; }

        internal bool HasSelectedFigure => SelectedCardUqId != null;

        internal string SelectedFiguresInternalID => HasSelectedFigure ? SelectedCardUqId : NO_SELECTED;

        public void UnSelectGameFigure() {
            // With nothing selected there is nothing to unselect.
            if (SelectedCardUqId == null) { return; }

            // The unselect animation is started before the selection is cleared, because the piece
            // is found by the uq id being cleared.
            UnityUtils.StartCoroutine(BattleUI.GetBackStagePieceByUqID(SelectedCardUqId).UnSelect());
            ClearSelection();
        }
        
        /// <summary>
        /// An index outside AllEntries throws. Re-selecting the current card returns null.
        /// </summary>
        internal IBattleCard SelectGameFigure(int index) {
            var card = _backStage.AllEntries[index];
            return SelectGameFigure(card.UqId);
        }

        /// <summary>
        /// Setter only. It maps a uq id to its entry index, and an unknown id falls back to 0.
        /// Example: with entries A, B and C, "B" gives 1, while "Z" finds no card, IndexOf(null)
        /// gives -1 and the index becomes 0.
        /// </summary>
        internal string SelectedIndex {
            set {
                var card = _backStage.AllEntries.FirstOrDefault(c => c.UqId == value);
                var index = _backStage.AllEntries.IndexOf(card);
                _backStage.SelectedIndex = index >= 0 ? index : 0;
            }
        }

        internal IBattleCard SelectGameFigure(string selectedPieceUqID) {
            // Selecting the card that is already selected changes nothing, plays no sound and
            // returns null.
            if (selectedPieceUqID == SelectedCardUqId) { return null; }

            UnSelectGameFigure();

            SelectedCardUqId = selectedPieceUqID;
            SelectedIndex      = SelectedCardUqId;
            // For an unknown id, SelectedCard becomes entry 0 while SelectedCardUqId keeps the
            // unknown id.
            SelectedCard     = _backStage.AllEntries[_backStage.SelectedIndex];

            var piece = BattleUI.GetBackStagePieceByUqID(SelectedCardUqId);
            UnityUtils.StartCoroutine(piece.Select());
            AudioManager.PlayAudioEvent("sfx_btl002");

            return SelectedCard;
        }

        private void ClearSelection() {
            SelectedCardUqId = null;
            SelectedCard     = null;
        }

        /// <summary>
        /// Removes the piece, unregisters its interaction if one exists, and clears the selection.
        /// The bench's SelectedIndex is kept for the replenish that follows.
        /// </summary>
        internal void Submit(string cardUqId) {
            BattleUI.RemoveBackStagePiece(cardUqId);
            var inter = PieceInteractionProxy.Instance.GetInstanceByUqid(cardUqId);
            if (inter != null) { inter.UnRegisterInteraction(); }
            ClearSelection();
        }

        public IEnumerator AddAuraEffect(ISkill aura, float delay) {
            // Recorded when the method is called, not when the returned routine runs.
            IntroducedAuras.Add(aura);
            // After the delay, the sound and the aura display start together.
            return Routine2.Then(delay, Routine2.Parallel(
                Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_btl024")),
                BattleUI.AddAuraDisplay(aura.Id, aura.UqId)));
        }


        public IBattleCard GetCardByUqID(string uqid) {
            // Returns null when no entry has this uq id.
            return _backStage.AllEntries.Find(c => c.UqId == uqid);
        }

        public IEnumerator BackStageBuff(Region playersRegion, BuffRegistry buff) {
            var updates = GetBuffInfo(buff);

            // The player's UI plays a buff expression that receives the per-display values, while
            // the other side runs a boss action without them. Either one runs in parallel with the
            // ATK bonus update.
            return Routine2.Parallel(
                BattleUI is PlayerUI 
                    ? PlayerAction.DoExecForBuff(BattleUIAction.EFFECT_INCREASE, updates, ExpressionType.BONUS) 
                    : BossAction.DoExec(BattleUIAction.EFFECT_INCREASE),
                BattleUI.SetATKBonus(updates, ExpressionType.BONUS));
        }

        internal IEnumerator BackStageBuffClear(BuffRegistry buff) {
            // Reapplies the registry's current buff values, so the displays show whatever the
            // registry now holds.
            return BattleUI.SetATKBonus(GetBuffInfo(buff), ExpressionType.BONUS);
        }

        private Dictionary<BackStageStatusDisplay, float> GetBuffInfo(BuffRegistry buff) {
            // The indexed Where keeps the displays whose slot index is occupied. Example: slots
            // true, false, true keep displays 0 and 2. Displays are dictionary keys, so the same
            // display appearing twice would throw.
            return BattleUI.StatusDisplays.Where((sDisp, i)  => _backStage.Slots[i])
                           .ToDictionary(sDisp => sDisp, sDisp => buff.GetBuff(sDisp.UqID));
        }


        public IEnumerator BackStageDeBuff(BuffRegistry buff) {
            // Same flow as BackStageBuff, using debuff values and the penalty expression.
            var updates = GetDebuffInfo(buff);

            return Routine2.Parallel(
                BattleUI is PlayerUI 
                    ? PlayerAction.DoExecForDeBuff(BattleUIAction.EFFECT_DECREASE, updates, ExpressionType.PENALTY) 
                    : BossAction.DoExec(BattleUIAction.EFFECT_DECREASE),
                BattleUI.SetATKBonus(updates, ExpressionType.PENALTY));
        }

        public IEnumerator BackStageDebuffClear(BuffRegistry buff) {
            // Reapplies the registry's current debuff values as a penalty.
            return BattleUI.SetATKBonus(GetDebuffInfo(buff), ExpressionType.PENALTY);
        }

        private Dictionary<BackStageStatusDisplay, float> GetDebuffInfo(BuffRegistry buff) {
            // Same slot filter as GetBuffInfo, but each occupied slot's display is mapped to the
            // registry's debuff value.
            return BattleUI.StatusDisplays.Where((sDisp, i) => _backStage.Slots[i])
                           .ToDictionary(sDisp => sDisp, sDisp => buff.GetDebuff(sDisp.UqID));
        }
    }
}

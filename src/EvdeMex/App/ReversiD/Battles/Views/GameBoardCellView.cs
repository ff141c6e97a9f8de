/*
 * Draws one square of the game board and builds the board's prefabs. A cell is made by
 * GameBoardFactory.CreateEmptyCellView, set up with Initialize, and recycled through the cell
 * pool, where Reset clears its children and state before reuse. Each object attached to the cell
 * is held in its own field and reparented under the cell's transform at a fixed local offset: the
 * piece, character, skill particles, clock view, highlight, and the tribe, special and owner
 * markers. Setting the tribe clears the special type and the reverse, while the owner marker is
 * independent. The factory turns tribe, special and owner values into loader assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    /// <summary>
    /// ゲーム盤の各マスのビュー
    /// 手を打つ、ビューハイライトなどの操作ができる
    /// </summary>
    public class GameBoardCellView : MonoBehaviour, IResetable
    {
        public int Col { get; set; }
        public int Row { get; set; }
        public bool IsCorner { get; private set; }
        /// <summary>
        /// Piece standing on this cell. Within this class it is set only through Piece and cleared
        /// only by Reset or OnDestroy.
        /// </summary>
        GamePiece piece;
        GameChara chara;
        GameObject particle_primary;
        GameObject particle_secondary;
        /// <summary>
        /// Instantiated highlight effect, or null when no highlight is shown.
        /// </summary>
        GameObject select;
        CellHighlight currentHighlight;
        /// <summary>
        /// Countdown display attached to the piece. AddClockView keeps at most one at a time.
        /// </summary>
        IClockView clockView;

        private void OnDestroy()
        {
            // The character goes back to its pool and the piece is detached from this transform
            // before the cell's children are destroyed, so the piece object is not destroyed along
            // with the cell.
            this.RemoveHighlight();
            this.RemoveCharaAndSkillParticles();
            if(this.piece != null)
            {
                this.piece.transform.parent = null;
            }
            this.piece = null;

            Destroy(this.gameObject);
            this.DestroyTribeDisplay();
            this.DestroySpecialDisplay();
            this.DestroyOwnerDisplay();
            this.DestroyClockView();
        }

        /// <summary>
        /// プールに戻される時に呼ばれる
        /// 次に使われるときの為に毒抜きしておく
        /// </summary>
        public void Reset()
        {
            this.RemoveCharaAndSkillParticles();

            // The cell is deactivated first. The setters below then destroy the tribe, special and
            // owner markers without making new ones, because UNKNOWN and BOTH mean no marker.
            this.gameObject.SetActive(false);
            this.Tribe = Tribe.UNKNOWN;
            this.SpecialCellType = SpecialCellType.UNKNOWN;
            this.SpecialCellOwner = Region.BOTH;
            this.IsCorner = false;
            // These references are only dropped here. RemoveCharaAndSkillParticles above has
            // already destroyed the particle objects, and the piece object itself is not
            // destroyed.
            this.piece = null;
            this.chara = null;
            this.particle_primary = null;
            this.particle_secondary = null;
            this.DestroyTribeDisplay();
            this.DestroySpecialDisplay();
            this.DestroyOwnerDisplay();
            this.DestroyClockView();
            this.RemoveHighlight();
        }

        /// <summary>
        /// マスの種族情報のビューを破棄する
        /// </summary>
        private void DestroyTribeDisplay()
        {
            Destroy(this.tribeDisplay);
            this.tribeDisplay = null;
        }
        /// <summary>
        /// マスの特殊情報のビューを破棄する
        /// </summary>
        private void DestroySpecialDisplay()
        {
            Destroy(this.specialDisplay);
            this.specialDisplay = null;
        }
        /// <summary>
        /// マスの所有者情報のビューを破棄する
        /// </summary>
        private void DestroyOwnerDisplay()
        {
            Destroy(this.ownerDisplay);
            this.ownerDisplay = null;
        }

        /// <summary>
        /// Reset clears everything first. The name is appended to the object's current name, and
        /// only values that are not unknown are applied. The SpecialCellType setter clears the
        /// tribe, so when both a tribe and a special type are passed only the special type remains.
        /// For example, GOD with HEAL ends with Tribe UNKNOWN and a HEAL marker.
        /// </summary>
        public void Initialize(Tribe tribe, string name, SpecialCellType special, Region owner, bool isCorner)
        {
            this.Reset();
            this.gameObject.name += name;
            if(tribe != Tribe.UNKNOWN) this.Tribe = tribe;
            if(special != SpecialCellType.UNKNOWN) this.SpecialCellType = special;
            // Only Region.UNKNOWN is skipped. Reset has already set BOTH, which shows no owner
            // marker.
            if(owner != Region.UNKNOWN) this.SpecialCellOwner = owner;
            this.IsCorner = isCorner;
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// プールに返却する
        /// </summary>
		public void ReturnToPool()
		{
            BattleObjectPool.CellPool.Return(this);
		}

        /// <summary>
        /// デバッグ用の文字列変換
        /// </summary>
        /// <returns></returns>
        public override string ToString()
		{
            // An empty cell at column 3, row 4 prints as "GameBoardCellView[empty]3,4". An
            // occupied cell prints the piece's region inside the brackets.
            return string.Format("GameBoardCellView[{0}]{1},{2}", this.HasPiece ? Piece.Region.ToString() : "empty", Col, Row);
		}

        #region Piece操作
        /// <summary>
        /// コマを取得・設定する
        /// </summary>
		public GamePiece Piece
		{
			get { return this.piece; }
			set
			{
				// A null value is ignored rather than clearing the cell, so this setter cannot
				// remove a piece.
				if(value == null) return;
                // Placing a second piece on an occupied cell throws, which keeps one piece per
                // cell.
                if(this.piece != null) {
                    throw new Exception("already put piece on this cell.");
                }
				this.piece = value;
                this.piece.transform.parent = this.transform;
                // The piece sits at the cell's origin at height GamePiece.PositionY, with its
                // rotation reset.
                this.piece.transform.localPosition = new UnityEngine.Vector3(0, GamePiece.PositionY, 0);
                this.piece.transform.localRotation = Quaternion.identity;
			}
		}

        /// <summary>
        /// コマが置かれているかどうか
        /// </summary>
		public bool HasPiece
		{
			get { return this.piece != null; }
		}
        #endregion

        #region Chara操作
        internal GameChara Chara
		{
			get { return this.chara; }
			set
			{
				// The value must be non-null, because its transform is reparented at once. The
				// character sits 1.5 above the cell, tilted 60 degrees about x, at unit scale. A
				// previous character is not returned to the pool here.
				this.chara = value;
				this.chara.transform.parent = this.transform;
                this.chara.transform.localPosition = new UnityEngine.Vector3(0, 1.5f, 0);
				this.chara.transform.localRotation = Quaternion.Euler(new Vector3(60, 0, 0));
                this.chara.transform.localScale = Vector3.one;
			}
		}
        /// <summary>
        /// キャラクターとスキルパーティクルを除去
        /// </summary>
        public void RemoveCharaAndSkillParticles()
        {
            // The character is returned only if the chara pool exists. Either way the reference is
            // cleared.
            if(this.chara != null && BattleObjectPool.CharaPool != null) BattleObjectPool.CharaPool.Return(this.chara);
            this.chara = null;
            if (this.particle_primary != null)
            {
                // The ParticleSystem component is destroyed as well as its object. Unity carries
                // out both destroys at the end of the frame.
                Destroy(this.particle_primary.GetComponent<ParticleSystem>());
                Destroy(this.particle_primary);
            }
            this.particle_primary = null;
            if (this.particle_secondary != null)
            {
                Destroy(this.particle_secondary.GetComponent<ParticleSystem>());
                Destroy(this.particle_secondary);
            }
            this.particle_secondary = null;
            // Clearing the skill visuals also removes the cell's countdown display.
            this.DestroyClockView();
        }

        internal GameObject Particle_Primary
		{
			get { return this.particle_primary; }
			set
			{
				// The value must be non-null. It is centred on the cell at unit scale. Assigning a
				// new object does not destroy the old one.
				this.particle_primary = value;
				this.particle_primary.transform.parent = this.transform;
				this.particle_primary.transform.localScale = new Vector3(1, 1, 1);
                this.particle_primary.transform.localPosition = Vector3.zero;
				this.particle_primary.transform.localRotation = Quaternion.identity;
			}
		}

        internal GameObject Particle_Secondary
		{
			get { return this.particle_secondary; }
			set
			{
				// Same placement as the primary particle.
				this.particle_secondary = value;
				this.particle_secondary.transform.parent = this.transform;
                this.particle_secondary.transform.localScale = new Vector3(1, 1, 1);
				this.particle_secondary.transform.localPosition = Vector3.zero;
				this.particle_secondary.transform.localRotation = Quaternion.identity;
			}
		}
        #endregion

        #region マスの付加状態の操作

        /// <summary>
        /// Attaches a countdown display to this cell's piece. Nothing happens for NONE, when the
        /// cell has no piece, or when a clock view already exists, so a repeated call keeps the
        /// first display and its turn count. LIFETIME builds a ClockView from the turn count and
        /// skill type. CLOCK_BOMB builds a ClockBombView that also takes the protection and
        /// penetrate types.
        /// </summary>
        public void AddClockView(ClockViewType clockType,
                                 int turn,
                                 SkillType skillType,
                                 ProtectionType protectionType,
                                 PenetrateType penetrateType)
        {
            if (clockType == ClockViewType.NONE)
            {
                return;
            }

            if (this.Piece == null)
            {
                return;
            }

            if (this.clockView != null)
            {
                return;
            }

            switch (clockType)
            {
                case ClockViewType.LIFETIME:
                    this.clockView = ClockView.Create(this.Piece.gameObject , turn,skillType);
                    break;

                case ClockViewType.CLOCK_BOMB:
                    this.clockView = ClockBombView.Create(this.Piece.gameObject, turn,skillType, protectionType, penetrateType);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Passes the new count to the current display. Does nothing if no display exists.
        /// </summary>
        public void ChangeCountClockView(int count)
        {
            if (this.clockView == null)
            {
                return;
            }

            this.clockView.ChangeCountClockView(count);
        }

        /// <summary>
        /// Always returns a routine, so callers can run it without checking. Only a ClockBombView
        /// animates, relative to this cell's transform. With no display, or with a plain ClockView,
        /// the result is an empty routine.
        /// </summary>
        public IEnumerator HasteOrDelay(int count, bool isHaste)
        {
            if (this.clockView == null)
            {
                return Routine2.Empty();
            }

            var clockView = this.clockView as ClockBombView;
            if (clockView == null)
            {
                return Routine2.Empty();
            }

            return clockView.HasteOrDelay(count, this.transform, isHaste);
        }

        /// <summary>
        /// Returns an empty routine when there is no display, so callers can always yield the
        /// result.
        /// </summary>
        public IEnumerator FireClockView()
        {
            if (this.clockView == null)
            {
                return Routine2.Empty();
            }

            return this.clockView.Fire();
        }

        public void StartBlinkClockView()
        {
            if (this.clockView == null)
            {
                return;
            }

            this.clockView.StartBlink();
        }

        /// <summary>
        /// Can be called repeatedly, because the field is cleared even when nothing is attached.
        /// </summary>
        public void DestroyClockView()
        {
            if (this.clockView != null)
            {
                this.clockView.Destroy();
            }

            this.clockView = null;
        }

        #endregion

        #region Highlight操作
        /// <summary>
        /// ハイライト除去
        /// </summary>
        public virtual void RemoveHighlight()
        {
            if (this.select != null)
                Destroy(this.select);
            this.select = null;
            this.currentHighlight = CellHighlight.UNKNOWN;
        }

        /// <summary>
        /// ハイライト表示する
        /// </summary>
        public virtual void Highlight(CellHighlight cellHighlight)
        {
            // Only FLAT, BLINK_BLUE, BLINK_ORANGE and BLINK_RED have an effect. Any other value
            // returns before the existing highlight is touched, so it neither shows nor removes
            // one.
            BattleEmbededResource source = BattleEmbededResource.NONE;
            switch (cellHighlight)
            {
                case CellHighlight.FLAT: source = BattleEmbededResource.puttableCell_slight; break;
                case CellHighlight.BLINK_BLUE: source = BattleEmbededResource.puttableCell; break;
                case CellHighlight.BLINK_ORANGE: source = BattleEmbededResource.puttableCell_skill; break;
                case CellHighlight.BLINK_RED: source = BattleEmbededResource.puttableCell_combo; break;
            }
            if (source == BattleEmbededResource.NONE) return;
            if (this.select != null && this.currentHighlight == cellHighlight) return;
            this.currentHighlight = cellHighlight;
            // The previous effect object is destroyed before the new one is made, so at most one
            // highlight object hangs under the cell.
            this.RemoveHighlight();
            this.select = BattleEmbededResourceLoader.Instantiate<GameObject>(source);
            this.select.transform.parent = this.transform;
            // Raised 1.02 above the cell's origin and parented so it follows the cell.
            this.select.transform.localPosition = new Vector3(0, 1.02f, 0);
            this.select.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// 演出の都合によりハイライトを停止
        /// </summary>
        public void PauseHighlight()
        {
            // Returns silently when there is no highlight or it has no ParticleSystem.
            // ResumeHighlight does the same.
            if (this.select == null)
            {
                return;
            }

            ParticleSystem particle = this.select.GetComponent<ParticleSystem>();
            if (particle == null)
            {
                return;
            }

            // Simulate with restart set rewinds the effect, children included, and advances it 1.2
            // seconds. Pause then freezes it there, so every paused highlight shows the same frame
            // no matter how long it had been playing.
            particle.Simulate(1.2f, true, true);
            particle.Pause();
        }

        /// <summary>
        /// 停止しているハイライトの再生を再開
        /// </summary>
        public void ResumeHighlight()
        {
            if (this.select == null)
            {
                return;
            }

            ParticleSystem particle = this.select.GetComponent<ParticleSystem>();
            if (particle == null)
            {
                return;
            }

            // Continues from the frozen frame.
            particle.Play();
        }


        #endregion

        #region ターン開始時のマス情報表示系
        private Tribe _tribe = Tribe.UNKNOWN;
        /// <summary>
        /// 種族を示すオブジェクトが入る
        /// </summary>
        private GameObject tribeDisplay;
        /// <summary>
        /// マスの種族情報
        /// </summary>
        public Tribe Tribe
        {
            get { return this._tribe; }
            set
            {
                // Tribe and special type exclude each other. Setting either one destroys both
                // markers and clears the other's field, and UNKNOWN leaves the cell with no
                // marker.
                this.DestroyTribeDisplay();
                this.DestroySpecialDisplay();
                this._tribe = value;
                this._specialCellType = SpecialCellType.UNKNOWN;
                if (this._tribe == Tribe.UNKNOWN) return;
                // The marker comes from GameBoardFactory and is placed at the cell's origin with y
                // scale 1.02.
                this.tribeDisplay = GameBoardFactory.CreateCellViewTribe(this._tribe);
                this.tribeDisplay.transform.parent = this.transform;
                this.tribeDisplay.transform.localPosition = UnityEngine.Vector3.zero;
                this.tribeDisplay.transform.localRotation = Quaternion.identity;
                this.tribeDisplay.transform.localScale = new Vector3(1, 1.02f, 1);
            }
        }

        private SpecialCellType _specialCellType = SpecialCellType.UNKNOWN;
        /// <summary>
        /// 特殊マスを示すオブジェクトが入る
        /// </summary>
        private GameObject specialDisplay;
        /// <summary>
        /// マスの特殊情報
        /// </summary>
        public SpecialCellType SpecialCellType
        {
            get { return this._specialCellType; }
            set
            {
                // Mirrors the Tribe setter. For example, setting HEAL on a GOD cell destroys the
                // god marker, sets Tribe to UNKNOWN and shows the heal marker.
                this.DestroyTribeDisplay();
                this.DestroySpecialDisplay();
                this._specialCellType = value;
                this._tribe = Tribe.UNKNOWN;
                if (this._specialCellType == SpecialCellType.UNKNOWN) return;
                this.specialDisplay = GameBoardFactory.CreateCellViewSpecial(this._specialCellType);
                this.specialDisplay.transform.parent = this.transform;
                this.specialDisplay.transform.localPosition = UnityEngine.Vector3.zero;
                this.specialDisplay.transform.localRotation = Quaternion.identity;
                this.specialDisplay.transform.localScale = new Vector3(1, 1.02f, 1);
            }
        }

        private Region _specialCellOwner = Region.BOTH;
        /// <summary>
        /// 所有者を示すオブジェクトが入る
        /// </summary>
        private GameObject ownerDisplay;
        /// <summary>
        /// マスの所有者情報
        /// </summary>
        public Region SpecialCellOwner
        {
            get { return this._specialCellOwner; }
            set
            {
                // Only the owner's own marker is replaced; tribe and special are untouched. BOTH
                // shows no marker. UNKNOWN is not filtered here, so it reaches
                // CreateCellViewOwner, which maps every value except BLACK and WHITE to NONE.
                this.DestroyOwnerDisplay();
                this._specialCellOwner = value;
                if (this._specialCellOwner == Region.BOTH) return;
                this.ownerDisplay = GameBoardFactory.CreateCellViewOwner(this._specialCellOwner);
                this.ownerDisplay.transform.parent = this.transform;
                this.ownerDisplay.transform.localPosition = UnityEngine.Vector3.zero;
                this.ownerDisplay.transform.localRotation = Quaternion.identity;
                this.ownerDisplay.transform.localScale = new Vector3(1, 1.02f, 1);
            }
        }

        /// <summary>
        /// Clears tribe, special type and owner together. The backing fields are written directly
        /// after the markers are destroyed. The result is the same as setting Tribe UNKNOWN,
        /// SpecialCellType UNKNOWN and SpecialCellOwner BOTH.
        /// </summary>
        public void RemoveTribeAndSpecialCellType()
        {
            this.DestroyTribeDisplay();
            this.DestroySpecialDisplay();
            this.DestroyOwnerDisplay();
            this._tribe = Tribe.UNKNOWN;
            this._specialCellType = SpecialCellType.UNKNOWN;
            this._specialCellOwner = Region.BOTH;
        }

        public void ShowCellModifyEffect()
        {
            // Tribe wins over special type, and both use the stored owner. A cell with neither
            // plays the empty effect. The owner defaults to BOTH, so the plain variant is used
            // unless an owner was set.
            if (this._tribe != Tribe.UNKNOWN) this.ShowCellModifyEffect(this._tribe, this._specialCellOwner);
            else if (this._specialCellType != SpecialCellType.UNKNOWN) this.ShowCellModifyEffect(this._specialCellType, this._specialCellOwner);
            else this._ShowCellModifyEffect(BattleEmbededResource.Cell_Modify_EMPTY);
        }

        public void ShowCellModifyEffect(Tribe tribe, Region owner)
        {
            // BOTH picks the plain asset and any other owner picks the _REGION asset. Tribes other
            // than GOD, DEMON and DRAGON fall back to the ALL assets. For example, DRAGON with
            // BLACK gives Cell_Modify_TRIBE_DRAGON_REGION, and ALL with BOTH gives
            // Cell_Modify_TRIBE_ALL. An UNKNOWN tribe or owner plays nothing.
            if (tribe == Tribe.UNKNOWN) return;
            if (owner == Region.UNKNOWN) return;
            var assetId = owner == Region.BOTH
                ? (tribe == Tribe.GOD ? BattleEmbededResource.Cell_Modify_TRIBE_GOD :
                   tribe == Tribe.DEMON ? BattleEmbededResource.Cell_Modify_TRIBE_DEMON :
                   tribe == Tribe.DRAGON ? BattleEmbededResource.Cell_Modify_TRIBE_DRAGON : BattleEmbededResource.Cell_Modify_TRIBE_ALL)
                : (tribe == Tribe.GOD ? BattleEmbededResource.Cell_Modify_TRIBE_GOD_REGION :
                   tribe == Tribe.DEMON ? BattleEmbededResource.Cell_Modify_TRIBE_DEMON_REGION :
                   tribe == Tribe.DRAGON ? BattleEmbededResource.Cell_Modify_TRIBE_DRAGON_REGION : BattleEmbededResource.Cell_Modify_TRIBE_ALL_REGION);
            this._ShowCellModifyEffect(assetId);
        }

        public void ShowCellModifyEffect(SpecialCellType special, Region owner)
        {
            // QUESTION uses one asset whatever the owner. HEAL and SAVOID have their own assets,
            // and every other type, including DMG_A and DMG_B, uses the DMG asset. As with tribes,
            // BOTH picks the plain asset and any other owner the _REGION one.
            if (special == SpecialCellType.UNKNOWN) return;
            if (owner == Region.UNKNOWN) return;
            var assetId = special == SpecialCellType.QUESTION ? BattleEmbededResource.Cell_Modify_SPECIAL_QUESTION :
				owner == Region.BOTH
                    ? (special == SpecialCellType.HEAL ? BattleEmbededResource.Cell_Modify_SPECIAL_HEAL :
                       special == SpecialCellType.SAVOID ? BattleEmbededResource.Cell_Modify_SPECIAL_SAVOID : BattleEmbededResource.Cell_Modify_SPECIAL_DMG)
                    : (special == SpecialCellType.HEAL ? BattleEmbededResource.Cell_Modify_SPECIAL_HEAL_REGION :
                       special == SpecialCellType.SAVOID ? BattleEmbededResource.Cell_Modify_SPECIAL_SAVOID_REGION : BattleEmbededResource.Cell_Modify_SPECIAL_DMG_REGION);
            this._ShowCellModifyEffect(assetId);
        }

        /// <summary>
        /// Plays a one-shot effect at the cell's origin at unit scale and destroys it after one
        /// second. No reference is kept, so overlapping calls stack their effects.
        /// </summary>
        private void _ShowCellModifyEffect(BattleEmbededResource assetId)
        {
            var prefab = BattleEmbededResourceLoader.Instantiate<GameObject>(assetId);
            prefab.transform.parent = this.transform;
            prefab.transform.localPosition = Vector3.zero;
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            Destroy(prefab, 1f);
        }

        #endregion

    }

    /// <summary>
    /// ゲーム盤用プレハブ読み込み工場クラス
    /// </summary>
    public static class GameBoardFactory
    {
        public static GameBoardView CreateGameBoard(Transform parent)
        {
            var prefab = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameBoardView);
            var g = prefab.GetComponent<GameBoardView>();
            g.transform.parent = parent;
            // The rotation is applied after parenting and before the local position is zeroed, so
            // the board turns 135 degrees about the up axis relative to its parent.
            g.transform.Rotate(Vector3.up * 135f);
            g.transform.localPosition = Vector3.zero;
            return g;
        }

        /// <summary>
        /// Adds a new GameBoardCellView component to the instance instead of looking one up. An
        /// empty or null name keeps Unity's instance name.
        /// </summary>
        public static GameBoardCellView CreateEmptyCellView(string name = "")
        {
            var prefab = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameBoardCellView);
            if (!string.IsNullOrEmpty(name))
                prefab.name = name;
            return prefab.AddComponent<GameBoardCellView>();
        }

        public static GameObject CreateCellViewTribe(Tribe tribe)
        {
            // Tribes other than GOD, DEMON, DRAGON and ALL map to NONE. The Tribe setter never
            // calls this with UNKNOWN.
            var asset = tribe == Tribe.GOD ? BattleExternalResource.CELL_TRIBE_GOD :
                        tribe == Tribe.DEMON ? BattleExternalResource.CELL_TRIBE_DEMON :
                        tribe == Tribe.DRAGON ? BattleExternalResource.CELL_TRIBE_DRAGON :
                        tribe == Tribe.ALL ? BattleExternalResource.CELL_TRIBE_ALL :
                        BattleExternalResource.NONE;
            return SpecialCellLoader.Instantiate<GameObject>(asset);
        }

        public static GameObject CreateCellViewSpecial(SpecialCellType special)
        {
            // Special types outside the five listed map to NONE. These markers load through
            // SpecialCellLoader, while the board, cell, piece and character use
            // BattleEmbededResourceLoader.
            var asset = special == SpecialCellType.HEAL ? BattleExternalResource.CELL_SPECIAL_HEAL :
                        special == SpecialCellType.DMG_A ? BattleExternalResource.CELL_SPECIAL_DMG_A :
                        special == SpecialCellType.DMG_B ? BattleExternalResource.CELL_SPECIAL_DMG_B :
                        special == SpecialCellType.SAVOID ? BattleExternalResource.CELL_SPECIAL_SAVOID :
                        special == SpecialCellType.QUESTION ? BattleExternalResource.CELL_SPECIAL_QUESTION :
                        BattleExternalResource.NONE;
            return SpecialCellLoader.Instantiate<GameObject>(asset);
        }

        public static GameObject CreateCellViewOwner(Region owner)
        {
            var asset = owner == Region.BLACK ? BattleExternalResource.CELL_REGION_BLACK :
                        owner == Region.WHITE ? BattleExternalResource.CELL_REGION_WHITE :
                        BattleExternalResource.NONE;
            return SpecialCellLoader.Instantiate<GameObject>(asset);
        }

        public static GameChara CreateChara(string name = "")
        {
            var prefab = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GameChara);
            if (!string.IsNullOrEmpty(name)) prefab.name = name;
            // Looks up an existing GameChara on the instance, unlike CreateEmptyCellView, which
            // adds its component.
            return prefab.GetComponent<GameChara>();
        }

        public static GamePiece CreateGamePiece(string name = "")
        {
            var prefab = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.GamePiece);
            if (!string.IsNullOrEmpty(name)) prefab.name = name;
            return prefab.GetComponent<GamePiece>();
        }
    }
}

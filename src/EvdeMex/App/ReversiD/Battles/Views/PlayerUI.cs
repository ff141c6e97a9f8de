/*
 * Builds and drives the local player's half of the battle screen: a background with a blink
 * effect, an HP bar, a strip of up to four backstage pieces, and a status display under each
 * piece. One instance is reached through the static Instance property, which the constructor sets
 * and Dispose clears. Pieces are placed by slot index in AddBackStagePiece, and that method also
 * pairs each piece with its status display and voice id in two dictionaries. Those dictionaries
 * are later read by ShowPiece, ShowAllPieces and the skill-icon blink calls. Most visual
 * operations return IEnumerator routines composed with Routine2, which the caller has to run.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Battles.Core.Skills;
    using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
    using EvdeMex.App.ReversiD.Battles.Presentations;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Models;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Presentations;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.events;
    using UnityEngine;

    public class PlayerUI : DisplayObjectContainer, IBattleUI
    {
        /// <summary>
        /// ブレ演出を行うとき、targetから取得したx, yをdefaultXPosとして保持する。
        /// </summary>
        private Dictionary<DisplayObject, Vector2> defaultPos = new Dictionary<DisplayObject, Vector2>();

        /// <summary>
        /// ブレ演出用の背景EffCtrlNode. 
        /// </summary>
        private PlayerBackgroundEffect blinkBg;

        /// <summary>
        /// Maps each placed piece to the status display of the slot it occupies; AddBackStagePiece
        /// fills it, and ShowPiece and the skill-icon blink methods read it.
        /// </summary>
        private readonly Dictionary<IBackStagePiece, BackStageStatusDisplay> pieceToStatus;
        /// <summary>
        /// Voice id per placed piece; a null or empty id means ShowPiece plays no deck voice for
        /// that piece.
        /// </summary>
        private readonly Dictionary<IBackStagePiece, string> pieceToVoiceId;
        private readonly DisplayObject waitingOpponentLabel;

        /// <summary>
        /// Routine run in the middle of AddAuraDisplay, between the aura pop-up and its fade-out.
        /// It is read only when that step starts, so a value assigned after AddAuraDisplay returns
        /// is still used.
        /// </summary>
        public IEnumerator AuraDispInsertProcess = Routine2.Empty();

        private DisplayObject rangeGuide;

        /// <summary>
        /// Backing value of Slide, kept so the getter can return what was last set.
        /// </summary>
        private float _slide;

        /// <summary>
        /// Pieces in the order they were added. RemoveBackStagePieceAll replaces the list instead
        /// of clearing it, so a reference held from earlier keeps the old pieces.
        /// </summary>
        public List<IBackStagePiece> backStagePieces;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvdeMex.App.ReversiD.Battles.Views.PlayerUI"/> class.
        /// </summary>
        internal PlayerUI()
        {
            // Set first, so the most recently constructed PlayerUI is the one the static members
            // act on.
            Instance = this;

            // アセット
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "playerUI");
            asset.name = "asset";

            // このクラスは固定するためラッパーは不要
            this.name = "PlayerUI";
            this.addChild(asset);

            blinkBg = PlayerBackgroundEffect.Create();
            this.addChild(blinkBg);
            // The position is recorded here, right after creation, so TranslateBG can offset from
            // this origin instead of accumulating offsets.
            this.defaultPos.Add(blinkBg, new Vector2(blinkBg.x, blinkBg.y));

            this.pieceToStatus = new Dictionary<IBackStagePiece, BackStageStatusDisplay>();
            this.pieceToVoiceId = new Dictionary<IBackStagePiece, string>();

            // At this point BackStage is still null, so the call only creates an empty
            // backStagePieces list and returns early.
            this.RemoveBackStagePieceAll();
            this.Hpbar = HpBar.Create();
            this.addChild(this.Hpbar);

            //position
            Hpbar.SetPosition(-503f, -348f);

            this.BackStage = new DisplayObjectContainer();
            this.BackStage.name = "backstage";
			this.addChild(BackStage);

            // The background is widened by 2 before its default position is stored. Later code
            // reads Bg.width, so the aura label layout uses the widened value.
            this.Bg = asset.getChildByName<MovieClip>("bg");
            this.Bg.width += 2f;
            defaultPos.Add(Bg, new Vector2(Bg.x, Bg.y));

            this.Icon_status = SkillIcon_Status.Create();
            this.Icon_status.name = "status_icons";
            this.Icon_status.y = -430f;
            // Inserted at index 0, so the skill status icons are drawn behind every other child of
            // this container.
            this.addChildAt(Icon_status, 0);

            //アセットから部品取得限界なので新しく作る。
            this.StatusDisplays = Enumerable.Range(1, 4).Select(i =>
                {
                    // Each st1 to st4 placeholder in the asset only supplies a position. A new
                    // status display is created at that position, and the placeholder is hidden
                    // and removed from the asset.
                    var target = asset.getChildByName<MovieClip>(string.Format("st{0}", i++));
                    var statusDisplay = new BackStageStatusDisplay();
                    statusDisplay.x = target.x;
                    statusDisplay.y = target.y;
                    statusDisplay.name = "status" + i;
                    base.addChild(statusDisplay);

                    target.visible = false;
                    asset.removeChild(target);

                    return statusDisplay;
                }).ToList();
            
            waitingOpponentLabel = asset.getChildByName("waitingOp");
            waitingOpponentLabel.visible = false;

            // May be absent from the asset; GuideRange falls back to Vector2.zero when it is null.
            rangeGuide = asset.getChildByName("rangeGuide");
        }

        /// <summary>
        /// 新規インスタンスを作成する．
        /// </summary>
        public static PlayerUI Create()
        {
            // Construction also makes the new object the static Instance; it is then attached to
            // the overlay layer.
            var result = new PlayerUI();
            result.name = "playerUI";
            UniSWFUtils.AddToDisplayList(result, true, Layer.OVERLAY);
            return result;
        }

        /// <summary>
        /// 背景を取得する。 
        /// </summary>
        public MovieClip Bg
        {
            get;
            private set;
        }

		/// <summary>
		/// Extra horizontal gap, in display units, used in AddAuraDisplay when the aura label is
		/// pushed back toward the centre.
		/// </summary>
		private static int margin=10;

        /// <summary>
        /// バックステージのバトルピースを取得する。
        /// </summary>
        public DisplayObjectContainer BackStage
        {
            get;
            private set;
        }

        /// <summary>
        /// バトルピース用ステータス表示を取得する。
        /// </summary>
        public List<BackStageStatusDisplay> StatusDisplays
        {
            get;
            private set;
        }

        /// <summary>
        /// バックスステージバトルピースの位置Lookup
        /// </summary>
        public static readonly List<int> BSPieceLoc = new List<int> { -374, -125, 124, 374 };

        /// <summary>
        /// アイコン用ステータス表示を取得する。
        /// </summary>
        public SkillIcon_Status Icon_status
        {
            get;
            private set;
        }

        /// <summary>
        /// Typed as the interface; the static Dispose method casts it back to PlayerUI to reach the
        /// piece list.
        /// </summary>
        public static IBattleUI Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// HPバーを取得する。
        /// </summary>
        public HpBar Hpbar
        {
            get;
            private set;
        }

        /// <summary>
        /// 環境を設定または取得する。
        /// </summary>
        public Env Env
        {
            set
            {
                this.Bg.gotoAndStop((int)value); // アセットの環境のFrameLabelはStrictlyに1, 2, 3
                blinkBg.Env = value;
            }
        }

        /// <summary>
        /// ## ViewModelの管理する値群_
        /// ステージの高さは固定だから、正比例Slideが簡易な動機となります。
        /// </summary>
        public float Slide
        {
            get { return this._slide; }
            set
            {
                this._slide = value;
                // Vertical position moves linearly with the slide value, scaled by the current
                // scale. For example, with scaleX 1 and value -1 the UI sits 290 units above the
                // bottom of the screen.
                this.y = UnityEngine.Screen.height + 290f * this.scaleX * value;
                // totalDmgDisplayの追従のため位置を変更する
                if (this.Hpbar != null)
                {
                    // The HP bar's total-damage display is resynced after every move so it follows
                    // the new y.
                    this.Hpbar.SyncTotalDmgDispPos();
                }
            }
        }

        /// <summary>
        /// Empties the backstage and the status icons and clears each slot's display. Restoring a
        /// white color undoes the darkening that Lose applies.
        /// </summary>
        public void Reset()
        {
            this.RemoveBackStagePieceAll();
            this.Icon_status.Clear();
            this.StatusDisplays.ForEach(sDisp => sDisp.Reset());
            this.colorTransform = new Color(1f, 1f, 1f);
        }

        /// <summary>
        /// Static teardown that does nothing if no instance exists. Otherwise it destroys the
        /// current instance's pieces and HP bar and then drops the Instance reference.
        /// </summary>
        public static void Dispose()
        {
            if (PlayerUI.Instance == null)
            {
                return;
            }
            PlayerUI pUI = PlayerUI.Instance as PlayerUI;
            if (pUI != null && pUI.backStagePieces != null)
            {
                pUI.backStagePieces.ForEach(bs => bs.Destroy());
            }
            PlayerUI.DestroyHpBar();
            PlayerUI.Instance = null;
        }

        public static void DestroyHpBar()
        {
            if (PlayerUI.Instance != null && PlayerUI.Instance.Hpbar != null)
            {
				PlayerUI.Instance.Hpbar.Destroy();
            }
        }

        #region IBattleUI

        public IEnumerator AddKeepProtection(Battles.Core.Skills.ISkill skill)
        {
            return this.Hpbar.AddKeepProtection(skill);
        }

        public IEnumerator RemoveKeepProtection(Battles.Core.Skills.ISkill skill)
        {
            return this.Hpbar.RemoveKeepProtection(skill);
        }

		public IEnumerator RemoveDeadProtection() {
			return Hpbar.RemoveDeadProtection();
		}

        public void ClearProtection()
        {
            this.Hpbar.ClearProtection();
        }

        public IEnumerator AddProtectionEffect(ProtectionType type, bool isCounter)
        {
            return this.Hpbar.AddProtectionEffect(type, isCounter);
        }

        /// <summary>
        /// The three undead-effect members are no-ops for the player side: each routine ends on its
        /// first step.
        /// </summary>
        public IEnumerator AddUndeadEffect(Battles.Core.Skills.ISkill skill)
        {
            yield break;
        }

        public IEnumerator RemoveUndeadEffect(Battles.Core.Skills.ISkill skill)
        {
            yield break;
        }

        public IEnumerator RefreshUndeadEffect()
        {
            yield break;
        }

		#endregion IBattleUI

        public IList<IBackStagePiece> BackStagePieces
        {
            // Read-only wrapper over the live list, so callers see later additions and removals
            // but cannot change the list.
            get { return this.backStagePieces.AsReadOnly(); }
        }

        public IBackStagePiece GetBackStagePieceByUqID(string uqid)
        {
            // Returns the first piece whose card id matches, or null when there is none.
            return this.backStagePieces.FirstOrDefault((p) => (p.CardUqId == uqid));
        }

        public IBackStagePiece AddBackStagePiece(Region region, string assetID, string voiceID, string uqid, Tribe tribe, bool isLeader, bool isHelper,
            int lv, string skillID_primary, int skillLv_primary, int skillLvMax_primary, string skillUqId_primary, 
            string skillID_secondary, int skillLv_secondary, int skillLvMax_secondary,
            int atk, float buffBonus, float debuffBonus, int emptySlotIndex)
        {
            // -1 means no free slot: nothing is created and null is returned. Any other index
            // outside 0 to 3 throws when the slot tables are indexed.
            if (emptySlotIndex == -1)
                return null;
            // The piece is created with a fixed tribe and receives the caller's tribe afterwards,
            // on the tribe line below.
            BackStagePiece piece = BackStagePiece.Create(uqid: uqid, assetID: assetID, 
                region: region, tribe: Tribe.DRAGON, skillUqId: skillUqId_primary); //important:tribe

            //【重要】：→下記４行の並び順に絶対意味があるので触らんほうがいい！！！！！！！！！
            piece.SetPosition(PlayerUI.BSPieceLoc[emptySlotIndex], -207);
            piece.name = uqid;
            piece.Tribe = tribe;
            piece.IsLeader = isLeader;
            piece.IsHelper = isHelper;
            piece.UqID = uqid;

            this.BackStage.addChild(piece);
            this.backStagePieces.Add(piece);

            // The slot index picks both the x position and the status display. For example, slot 2
            // puts the piece at (124, -207) and uses the third status display.
            var statusDisplay = this.StatusDisplays[emptySlotIndex];

            statusDisplay.Initialize(uqid, tribe, lv, atk, buffBonus, debuffBonus);
            this.pieceToStatus[piece] = statusDisplay;
            this.pieceToVoiceId[piece] = voiceID;

            // スキル表示の初期化
            statusDisplay.ResetSkillIcon();
            // A skill icon is set only for a level above zero, so a level of 0 leaves that icon
            // slot empty after the reset.
            if (skillLv_primary > 0)
            {
                statusDisplay.SetSkillIcon(skillID_primary, skillLv_primary,true);
            }
            if (skillLv_secondary > 0)
            {
                statusDisplay.SetSkillIcon(skillID_secondary, skillLv_secondary,false);
            }

            return piece;
        }

        public IEnumerator ShowPieceByCardUqId(string cardUqId, bool reqPopupAnim, float delay, bool withSE, bool withRichVoice)
        {
            var targetPiece = this.GetBackStagePieceByUqID(cardUqId);
            return this.ShowPiece(targetPiece, reqPopupAnim, delay, withSE, withRichVoice);
        }

        public IEnumerator ShowPiece(IBackStagePiece piece, bool reqPopupAnim, float delay, bool withSE, bool withVoice = true)
        {
            // Wrapped in Lazy, so the piece and its dictionary entries are looked up when the
            // routine first runs, not when ShowPiece is called.
            return Routine2.Lazy(() =>
            {
                // With the popup animation, the piece appears after the given delay and its status
                // display 0.7 seconds later. Without it, both start at once.
                return Routine2.Parallel(
                    piece.Show(reqPopupAnim ? delay : 0f, reqPopupAnim, withSE),
                    Routine2.Then(reqPopupAnim ? 0.7f : 0f, pieceToStatus[piece].Show(reqPopupAnim)),
                    (!withVoice || string.IsNullOrEmpty(pieceToVoiceId[piece])) 
                        ? Routine2.Empty()
                        : ApplicationSettings.IsGameModeFirstPlay && piece.AssetId == "g809b"
                            ? Routine2.Func(() => { AudioManager.PlayAudioEvent("g809b_onDeck2"); })
                            : Routine2.Func(() => AudioUtils.PlayBattleVoice(this.pieceToVoiceId[piece], "onDeck"))
                    );
            });
        }

        /// <summary>
        /// Each piece starts AppearGraduation seconds after the previous one, so piece i is delayed
        /// by i times that value.
        /// </summary>
        public IEnumerator ShowAllPieces(bool reqPopupAnim, bool withSE, bool withVoice = true)
        {
            BackStagePieceAnimationParams p = BackStagePieceAnimationParams.Instance;
            return Routine2.Lazy(() =>
            {
                return Routine2.Parallel(this.backStagePieces.Select((IBackStagePiece piece, int i) =>
                {
                    var st = this.ShowPiece(piece, reqPopupAnim, i * p.AppearGraduation, withSE, withVoice);
                    //最初のボイスだけ再生したい。
                    withVoice = withVoice && string.IsNullOrEmpty(pieceToVoiceId[piece]);
                    return st;
                }));
            });
        }

        public IBackStagePiece GetBackStagePieceBySkillUqId(string skillUqId)
        {
            // A composite postfix is trimmed from the skill id first, so only the primary skill id
            // of each piece is compared.
            var targetUqId = SkillUtils.TrimCompositeSkillUqIDPostfix(skillUqId);
            return this.backStagePieces.FirstOrDefault((bs) =>
            {
                return bs.SkillUqId_Primary == targetUqId; 
            });
        }

        public void RemoveBackStagePieceAll()
        {
            // A fresh list of capacity 4 is created first, so the method also works before
            // BackStage exists, as in the constructor.
            this.backStagePieces = new List<IBackStagePiece>(4);
            if (this.BackStage == null) return;
            this.BackStage.getAllChildren<DisplayObject>().ForEach(piece =>
            {
                this.BackStage.removeChild(piece);
                // Mouse-down listeners are detached before the piece is destroyed. Every child is
                // removed from the container, but only children that are backstage pieces are
                // destroyed.
                piece.removeAllEventListeners(MouseEvent.MOUSE_DOWN);

                var bs = piece as IBackStagePiece;
                if (bs != null) bs.Destroy();
            });
        }

        public void RemoveBackStagePiece(string uqid)
        {
            // Nothing happens when no pieces are present, not even hiding a status display.
            if (this.backStagePieces.Count == 0) return;

            var targetOpt = GetBackStagePieceByUqID(uqid);
            if (targetOpt != null)
            {
                var target = targetOpt as DisplayObject;
                if (target != null)
                    target.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
                this.backStagePieces.Remove(targetOpt);
                targetOpt.Destroy();
            }

            // The status display is found by its own uqid rather than through pieceToStatus, so it
            // is hidden even when no matching piece was found.
            var targetStatusDisplayOpt = this.StatusDisplays.FirstOrDefault((sDisp) => sDisp.UqID == uqid);
            if (targetStatusDisplayOpt != null)
            {
                targetStatusDisplayOpt.Hide();
            }
        }

        /// <summary>
        /// Locks every piece except the one with the given card id, which is unlocked. It returns
        /// that piece, or null if none matches.
        /// </summary>
        public IBackStagePiece LockPiecesExcept(string uqid, bool useIcon = true)
        {
            IBackStagePiece targetPiece = null;
            this.backStagePieces.ForEach(p =>
            {
                if (p.CardUqId != uqid)
                {
                    p.Lock(useIcon);
                }
                else
                {
                    targetPiece = p;
                    p.UnLock();
                }
            });
            return targetPiece;
        }

        public void UnLockPieces()
        {
            this.backStagePieces.ForEach(p => p.UnLock());
        }

        public IEnumerator UpdateConfuseEffect(List<string> confusedUqId)
        {
            return Routine2.Parallel(
                this.backStagePieces.Select((bs) =>
                {
                    // Pieces in the list are set confused; every other piece has its confusion
                    // cleared, and all of these run in parallel.
                    return confusedUqId.Any(uqid => uqid == bs.CardUqId) ? bs.Confuse() : Routine2.Func(bs.ClearConfusion);
                })
            );
        }

        public void HideConfuseEffect()
        {
            this.backStagePieces.ForEach((bs) => bs.ClearConfusion());
        }

        public IEnumerator StartBlinkBS(BattleUIAction state)
        {
            // The frame label is the action's enum name in lower case.
            string frameLabel = state.ToString().ToLowerInvariant();

            if (state == BattleUIAction.DAMAGE_HEAVY)
            {
                // A heavy-damage blink is skipped while the HP25 or HP50 blink is playing, so the
                // low-HP warning is not replaced by it.
                if (blinkBg.PlayingName == BattleUIAction.HP25.ToString().ToLowerInvariant() || blinkBg.PlayingName == BattleUIAction.HP50.ToString().ToLowerInvariant())
                {
                    return Routine2.Empty();
                }
            }
            return Routine2.Func(() => blinkBg.Show(frameLabel));
        }

        public void StopBlinkBS()
        {
            blinkBg.InitFrame();
        }

        public void TranslateBG(float dx, float dy)
        {
            // Each registered object is moved to its stored default position plus the offset. The
            // result does not depend on earlier calls, and an offset of (0, 0) restores the
            // defaults.
            this.defaultPos.ToList()
                .ForEach(kvp =>
                         {
                             var target = kvp.Key;
                             var newPos = kvp.Value + new Vector2(dx, dy);
                             target.x = newPos.x;
                             target.y = newPos.y;
                         });
        }

        public Vector2 GuideRange
        {
            get
            {
                // Converts the guide's local position to global coordinates through this
                // container.
                return rangeGuide == null ? Vector2.zero : this.localToGlobal(new Vector2(rangeGuide.x, rangeGuide.y));
            }
        }

        /// <summary>
        /// 場に出た時など。
        /// </summary>
        /// <param name="frameLabel">Frame label.</param>
        public IEnumerator ShowEffect(string frameLabel)
        {
            return Routine2.Func(() => { BattleUIParticle.Create(frameLabel, PlayerType.PLAYER); });
        }

        public IEnumerator ShowEffectQuarter(string frameLabel, DisplayObject target)
        {
            return Routine2.Func(() => { BattleUIParticle.CreateQuarter(frameLabel, PlayerType.PLAYER,target); });
        }

        public void StopBlinkBSSkillIcon()
        {
            // Only children of type BackStagePiece are visited, and each looks up its status
            // display in pieceToStatus.
            BackStage.getAllChildren<BackStagePiece>().ForEach(piece => pieceToStatus[piece].StopBlinkSkillIcon());
        }

        /// <summary>
        /// 点滅を開始する。
        /// </summary>
        /// <param name="bsPieceUqID"></param>
        public void StartBlinkBSSkillIcon(string bsPieceUqID)
        {
            var BSPieceOpt = this.GetBackStagePieceByUqID(bsPieceUqID);
            if (BSPieceOpt == null) return;
            // The blink is started only when the piece was found and has a status display
            // registered.
            if (this.pieceToStatus.Keys.Contains(BSPieceOpt)) pieceToStatus[BSPieceOpt].StartBlinkBSSkillIcon();
        }

        /// <summary>
        /// BS全体へATKBonus
        /// </summary>
        public IEnumerator SetATKBonus(Dictionary<BackStageStatusDisplay, float> bonus, ExpressionType type)
        {
            return Routine2.Parallel(
                bonus.Select((kvp) =>
                {
                    var statusDisplay = kvp.Key;
                    var newBonus = kvp.Value;

                    // Only displays whose bonus actually changes get an animation routine; the
                    // others get an empty routine.
                    return statusDisplay.IsATKBonusChanged(newBonus, type) ? statusDisplay.SetATKBonus(newBonus, 0.0f, type) : Routine2.Empty();
                }));
        }

        public IEnumerator AddAuraDisplay(string auraID, string auraUqId)
        {
            var bs = this.GetBackStagePieceBySkillUqId(auraUqId);
            if (bs == null)
                return Routine2.Empty();

            FloatingObject2D floating = new FloatingObject2D();
            var bsDispObj = bs as DisplayObjectContainer;
            SkillDisplayFactory.CreateSkillNameAndIcon(auraID, SkillNameDisplayStyle.BOARD, (auraName) =>
            {
                bs.AddAuraNameDisplay(auraName);
                // rangeMax is how far the label's half-width, placed at the piece's x, reaches
                // past the edge of the background. With a label width of 200, piece x -374 and
                // background width 800, it is 100 + 374 - 400 = 74.
                float rangeMax = Math.Abs(auraName.width/2) + Math.Abs(bsDispObj.x) - Bg.width / 2;
                // A label that reaches past the edge is pulled back toward the centre by that
                // overflow plus the margin. Continuing the example with label x 0, the label x is
                // (0 - 74 - 10) * -1 = 84.
                float labelX = rangeMax > 0 ? (Mathf.Abs(auraName.x) - rangeMax - margin) * Math.Sign(bsDispObj.x) : 0;
                // The label starts at scale zero so the later zoom step can grow it to full size.
                floating.scaleX = floating.scaleY = 0f;
                floating.Location = new Vector2(labelX, -180);
                floating.WaveHeight = 10;
                floating.addChild(auraName);
                floating.StartFloating();

                var container = new DisplayObjectContainer();
                var bsGlobal = new Vector2(bsDispObj.x, bsDispObj.y);
                // The piece's position is converted to global coordinates, so the floating label
                // follows the piece even though it sits on a separate content layer.
                bsGlobal = bsDispObj.parent.localToGlobal(bsGlobal);
                container.x = bsGlobal.x;
                container.y = bsGlobal.y;
                container.addChild(floating);
                Overlay2DCamera.AddToDisplayList(container, true, Layer.CONTENT);
            });
            var effectText = SkillPresentation.CreateSkillEffectDisplay(auraID);
            UniSWFUtils.AddToDisplayList(effectText, true, Layer.CONTENT);
            // Both scales end up at 0.8 of the original y scale.
            effectText.scaleY = effectText.scaleX = effectText.scaleY * 0.8f;
            effectText.x = Screen.width / 2f;
            // The skill effect text is centred horizontally and placed 294 fluid-scaled units
            // above the piece.
            effectText.y = bsDispObj.parent.localToGlobal(new Vector2(bsDispObj.x, bsDispObj.y)).y - 294 * UniSWFUtils.fluidScale;

            // The order is: zoom in the label, show the aura and play the effect text together;
            // then run the insert process; then wait 0.7 seconds, fade the label out and destroy
            // it.
            return Routine2.Serial(
                Routine2.Parallel(
                    BasicAnimation.ZoomUp(floating, 0f, 1f, 0f, 0.2f, 0.4f),
                    Routine2.Func(bs.ShowAura),
                    Routine2.Func(()=>UnityUtils.StartCoroutine(effectText.PlayOneShoot(0f, 0.4f, 0.7f)))
                ),
                Routine2.Lazy(()=>AuraDispInsertProcess),
                Routine2.Serial(
                    Routine2.Then(0.7f, 
                        Tween.Create(1f, 0f, 0.2f, 0f, Easing.easeInOutExpo).OnUpdate(v => floating.alpha = v).ToRoutine()
                    ),
                    Routine2.Func(floating.Destroy)
                )
            );
        }

        public void HideAuraDisplayAll()
        {
            // Guards against being called before any piece list exists.
            if (backStagePieces == null)
                return;
            backStagePieces.ForEach(bs=>bs.HideAura());
        }

        /// <summary>
        /// 勝利表示
        /// </summary>
        public IEnumerator Win()
        {
            return Routine2.Parallel(BackStagePieces.Select<IBackStagePiece, IEnumerator>(piece => piece.Win()));
        }

        /// <summary>
        /// 敗北表示
        /// </summary>
        public IEnumerator Lose()
        {
            // The pieces' lose animations, a screen shake and a gradual darkening run together.
            // The darkening tweens a grey tint from 1 down to 0.3; Reset restores white.
            return Routine2.Parallel(
                Routine2.Parallel(BackStagePieces.Select<IBackStagePiece, IEnumerator>(piece => piece.Lose())),
                Bibrate(),
                Tween.Create(1f, 0.3f, 4f, 0f, Easing.easeOutExpo).OnUpdate(v => this.colorTransform = new Color(v, v, v)).ToRoutine());
        }

        /// <summary>
        /// バイブレート効果
        /// </summary>
        private IEnumerator Bibrate()
        {
            // Shakes the UI around the bottom of the screen. The offset cos(t) * s + s stays
            // between 0 and 2s, and s falls from 5 by 0.05 per frame, which is about 100 frames.
            // Afterwards y is set back to the screen height.
            int initY = UnityEngine.Screen.height;
            float t = 0;
            float strength = 5f;
            while(strength > 0f)
            {
                this.y = (initY) + Mathf.Cos(t) * strength + strength;
                strength -= 0.05f;
                t += 1.1f;
                yield return null;
            }
            this.y = initY;
        }

        /// <summary>
        /// 相手バトルピースのテキストを表示する処理(点滅)
        /// </summary>
        public void ShowWaitingOpponent()
        {
            // The label starts fully transparent so the soft blink fades it in rather than popping
            // it on.
            waitingOpponentLabel.alpha = 0.0f;
            waitingOpponentLabel.visible = true;

            Blink.StartBlink(waitingOpponentLabel, 2f, 0.6f, 1f, (disp, alp) => disp.alpha = alp, BlinkType.SOFT);
        }

        /// <summary>
        /// 相手バトルピースのテキストを非表示にする処理。(点滅停止)
        /// </summary>
        public void HideWaitingOpponent()
        {
            waitingOpponentLabel.visible = false;
            Blink.StopBlink(waitingOpponentLabel);
        }

        public IEnumerator CurseEffect(string targetUqId, int curseDamage, int curseAmount)
        {
            var bs = this.GetBackStagePieceByUqID(targetUqId);
            // An unknown piece yields an empty routine instead of an error.
            return (bs == null) ? Routine2.Empty() : bs.Curse(curseDamage, curseAmount);
        }

        public IEnumerator ShiftCurseEffect(string targetUqId, int shiftCurseAmount)
        {
            var bs = this.GetBackStagePieceByUqID(targetUqId);
            // A shift is shown as a curse with zero damage whose amount is the current amount
            // minus the shift. For example, a current amount of 5 and a shift of 2 give 3.
            return (bs == null) ? Routine2.Empty() : bs.Curse(0, bs.CurseDisplay.CurrentCurseAmount - shiftCurseAmount);
        }
    }
}

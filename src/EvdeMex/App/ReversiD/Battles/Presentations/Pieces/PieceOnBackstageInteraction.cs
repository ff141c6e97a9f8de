/*
 * Backstage piece that adds pan and tap gestures to the base long-press and touch-end handling.
 * The gesture handlers post SwipePiece and TapPiece messages. Receive first clears the selection
 * on menu and chat events, whichever colleague sent them, and then handles only messages from this
 * instance. A swipe raycasts for the piece under the pointer, selects it on the player's turn and
 * shows or hides its details. A tap selects this piece on the player's turn. Finally, base.Receive
 * handles opening and closing the detail panel and the Destroy event.
 */
using System;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Chat;
using TouchScript.Gestures;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations.Pieces
{
    public class PieceOnBackstageInteraction : PieceInteraction
    {
        /// <summary>
        /// The PanGesture and TapGesture components must be on the same GameObject. TapGesture is
        /// switched on by OnEnable, not here.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            PanGesture = GetComponent<PanGesture>();
            TapGesture = GetComponent<TapGesture>();

            PanGesture.enabled = true;

            this.PanGesture.Panned += PanHandler;
            this.TapGesture.Tapped += TapHandler;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            PanGesture.enabled = true;
            TapGesture.enabled = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            PanGesture.enabled = false;
            TapGesture.enabled = false;
        }

        protected override void UnListenEvents()
        {
            base.UnListenEvents();
            this.PanGesture.Panned -= PanHandler;
            this.TapGesture.Tapped -= TapHandler;
        }

        private void TapHandler(object sender, EventArgs e)
        {
            this.SendMessage(new TouchScriptMessage(BattleUIEvent.TapPiece, this, sender, e));
        }

        /// <summary>
        /// A tap only selects. Success removes the cursor, and no detail panel is shown.
        /// </summary>
        private void TapPiece(ITouchMessage message)
        {
            // プレイヤーのターンでなければ何もしない
            if (!message.GameMaster.IsPlayersTurn)
            {
                return;
            }

            if (this.SelectPiece())
            {
                BackstagePresentation.RemoveCursor();
            }
        }

        protected override void ShowCharacterDetailPanel(ITouchMessage message)
        {
            if (!this.CheckShowCharacterCondition(message))
            {
                return;
            }

            // On the player's turn the long press selects this piece and shows its detail if it
            // has an id. On the opponent's turn it clears the current selection and shows the
            // detail only when this id is in the player's backstage.
            if (message.GameMaster.IsPlayersTurn)
            {
                if (this.SelectPiece())
                {
                    BackstagePresentation.RemoveCursor();
                }

                if (!string.IsNullOrEmpty(this.UqId))
                {
                    this.ShowCharaDetail(message.GameMaster.SummonsRegistory);
                }
            }
            else
            {
                if (PlayerUI.Instance.GetBackStagePieceByUqID(this.UqId) == null)
                {
                    return;
                }

                BackstagePresentation.PlayerBS.UnSelectGameFigure();
                this.ShowCharaDetail(message.GameMaster.SummonsRegistory);
            }
        }

        private void PanHandler(object sender, EventArgs e)
        {
            this.SendMessage(new TouchScriptMessage(BattleUIEvent.SwipePiece, this, sender, e));
        }

        private void SwipePiece(ITouchMessage message)
        {
            if (BackstagePresentation.PlayerBS == null)
            {
                return;
            }

            // スワイプしている指の下にあるオブジェクトを取得
            PieceInteraction hit = this.CheckHit(Input.mousePosition) as PieceInteraction;

            // バックステージにあるオブジェクトでない場合は処理、選択を行わない
            if (hit == null)
            {
                return;
            }

            // Skipped while the pointer stays over the piece already on display, so the same panel
            // is not reopened on every pan event.
            if (hit.UqId == CharaDetailPresentation.CurrentUqID)
            {
                return;
            }

            // Selection happens only on the player's turn, but the detail below is updated on
            // either turn.
            if (message.GameMaster.IsPlayersTurn && this.SelectPiece(hit.UqId))
            {
                BackstagePresentation.RemoveCursor();
            }

            if (PlayerUI.Instance.GetBackStagePieceByUqID(hit.UqId) != null)
            {
                this.ShowCharaDetail(hit.UqId, message.GameMaster.SummonsRegistory);
            }
            else
            {
                this.HideCharaDetail();
            }
        }

        protected override void ShowCharaDetail(string uqid, SummonsRegistory summonsRegistory)
        {
            base.ShowCharaDetail(uqid, summonsRegistory);
        }

        public void DeselectPiece()
        {
            BackstagePresentation.PlayerBS.UnSelectGameFigure();
        }

        public override void Receive(ITouchMessage message)
        {
            // メニューが開き、バトル画面がフリックできなくなったら DeselectPiece() を呼ぶ
            if (message.TouchEvent == BattleUIEvent.TapMenuButton || message.TouchEvent == BattleUIEvent.OpeningChatPallet || message.TouchEvent == BattleUIEvent.FinishOpeningChatPallet)
            {
                this.DeselectPiece();
            }

            if (!(message.Colleague is PieceOnBackstageInteraction) || (PieceOnBackstageInteraction)message.Colleague != this) return;
            
            if (message.TouchEvent == BattleUIEvent.SwipePiece && !ChatPresentation.IsChatOpened)
            {
                this.SwipePiece(message);
            }

            if (message.TouchEvent == BattleUIEvent.TapPiece && !ChatPresentation.IsChatOpened)
            {
                this.TapPiece(message);
            }
            // After its own handling, the base class processes OpenCharaDetail, CloseCharaDetail
            // and Destroy for this instance.
            base.Receive(message);
        }
    }
}

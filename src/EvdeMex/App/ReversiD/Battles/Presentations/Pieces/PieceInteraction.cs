/*
 * Base behaviour for a touchable battle piece, with shared logic for the board and backstage
 * variants. Awake registers the piece with TouchEventMediator and PieceInteractionProxy and hooks
 * the long-press and touch-end gestures. The gesture handlers do no work themselves. They post a
 * TouchScriptMessage to the mediator, which calls Receive on its colleagues, and Receive acts only
 * on messages that name this instance: it opens the character detail panel (through the subclass's
 * ShowCharacterDetailPanel) or closes it. SelectPiece turns a uqid into a backstage selection
 * through BackstagePresentation and then calls the one registered callback.
 */
using System;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Event;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Chat;
using UnityEngine;
using TouchScript.Gestures;

namespace EvdeMex.App.ReversiD.Battles.Presentations.Pieces
{
    public abstract class PieceInteraction : MonoBehaviour, IColleague, IPieceInteraction
    {
        /// <summary>
        /// Defaults to -1. The proxy copies it when a backstage piece registers and looks the piece
        /// up by it in GetInstanceByIndex.
        /// </summary>
        [SerializeField]
        int index = -1;
        /// <summary>
        /// Holds a single slot. AddSelectedCallback replaces any earlier callback instead of adding
        /// another.
        /// </summary>
        private Action<PieceInteraction, IBackStagePiece> selectedCallback;

        /// <summary>
        /// タッチハンドリングの有効化。
        /// </summary>
        /// <value>If set to <c>true</c> can select piece.</value>
        public static bool CanSelectPiece
        {
            get;
            set;
        }

        public void SetEnabled(PieceMessage message)
        {
            // Setting enabled triggers OnEnable or OnDisable, which switch the gestures on or off.
            this.enabled = message.Status;
        }

        /// <summary>
        /// 長押しジェスチャ。
        /// </summary>
        /// <value>The long press gesture.</value>
        public LongPressGesture LongPressGesture { get; protected set; }

        /// <summary>
        /// タッチ終了ジェスチャ。
        /// </summary>
        /// <value>The touch end gesture.</value>
        public MetaGesture TouchEndGesture { get; protected set; }

        /// <summary>
        /// スワイプジェスチャ。
        /// </summary>
        /// <value>The pan gesture.</value>
        public PanGesture PanGesture { get; protected set; }

        /// <summary>
        /// タップジェスチャ。
        /// </summary>
        /// <value>The tap gesture.</value>
        public TapGesture TapGesture { get; protected set; }

        /// <summary>
        /// The LongPressGesture and MetaGesture components must be on the same GameObject, because
        /// they are used right after GetComponent without a null check.
        /// </summary>
        protected virtual void Awake()
        {
            TouchEventMediator.Instance.AddColleague(this);
            PieceInteractionProxy.Instance.AddPieceInteraction(this);

            LongPressGesture = GetComponent<LongPressGesture>();
            TouchEndGesture = GetComponent<MetaGesture>();

            LongPressGesture.enabled = true;
            TouchEndGesture.enabled = true;

            LongPressGesture.LongPressed += this.LongPressHandler;
            TouchEndGesture.TouchEnded += this.TouchEndHandler;
        }

        protected virtual void UnListenEvents()
        {
            LongPressGesture.LongPressed -= this.LongPressHandler;
        }

        protected virtual void OnEnable()
        {
            TouchEndGesture.enabled = true;
            LongPressGesture.enabled = true;
        }
        
        protected virtual void OnDisable()
        {
            TouchEndGesture.enabled = false;
            LongPressGesture.enabled = false;
        }

        /// <summary>
        /// The CloseCharaDetail message goes through the mediator, so an open detail panel is
        /// hidden before the gestures are disabled and the piece is removed from the proxy's list.
        /// </summary>
        protected virtual void OnDestroy()
        {
            this.SendMessage(new TouchScriptMessage(BattleUIEvent.CloseCharaDetail, this, null, null));
            this.OnDisable();
            this.UnListenEvents();
            PieceInteractionProxy.Instance.DestroyPiece(this);
        }
        
        public int Index{get{return index;}}
        public string UqId { get; private set; }
        /// <summary>
        /// UqId links this view to a battle piece. UnRegisterInteraction sets it to an empty
        /// string, and HasPiece treats an empty id as present.
        /// </summary>
        public void RegisterInteraction(string uqid) { this.UqId = uqid; }
        public void UnRegisterInteraction() { this.UqId = string.Empty; }

        private void LongPressHandler(object sender, EventArgs e)
        {
            this.SendMessage(new TouchScriptMessage(BattleUIEvent.OpenCharaDetail, this, sender, e));
        }

        protected bool CheckShowCharacterCondition(ITouchMessage message)
        {
            // The message must be a TouchScriptMessage, since the `as` result is used without a
            // check. This returns false when the sender is not a MonoBehaviour, for example a null
            // sender, or when the sender's GamePiece is secret.
            var obj = (message as TouchScriptMessage).Sender as MonoBehaviour;
            
            if (obj == null)
            {
                return false;
            }

            var piece = obj.GetComponent<GamePiece>();
            
            if (piece != null && piece.IsSecret)
            {
                return false;
            }

            return true;
        }

        protected virtual void TapCloseHandler(object sender, EventArgs e)
        {
            this.SendMessage(new TouchScriptMessage(BattleUIEvent.CloseCharaDetail, this, sender, e));
        }
        /// <summary>
        /// Any touch end closes the panel, so the detail stays open only while the touch lasts.
        /// </summary>
        protected void TouchEndHandler(object sender, EventArgs e)
        {
            this.SendMessage(new TouchScriptMessage(BattleUIEvent.CloseCharaDetail, this, sender, e));
        }
        #region touch event method
        /// <summary>
        /// Casts a ray from the main camera through the screen point and takes the first collider
        /// hit. It returns a component of this instance's runtime type, so a backstage piece only
        /// finds backstage pieces. It returns null on a miss or when the hit object lacks that
        /// component.
        /// </summary>
        protected MonoBehaviour CheckHit(Vector3 target)
        {
            RaycastHit hit = new RaycastHit();
            var ray = Camera.main.ScreenPointToRay(target);

            if (Physics.Raycast(ray, out hit))
            {
                return hit.transform.gameObject.GetComponent(this.GetType()) as MonoBehaviour;
            }
            return null;
        }

        protected bool SelectPiece()
        {
            return this.SelectPiece(this.UqId);
        }

        /// <summary>
        /// Returns true when the piece was selected or selection is turned off. Returns false when
        /// the id is unknown, the piece is not in the player's backstage, it is locked, or
        /// SelectGameFigure gives no card.
        /// </summary>
        protected bool SelectPiece(string uqid)
        {
            if (!PieceInteractionProxy.Instance.HasPiece(uqid))
            {
                return false;
            }

            // When the id belongs to another piece, that piece's own interaction does the
            // selection, so its callback runs instead of this one's.
            if (uqid != this.UqId)
            {
                return PieceInteractionProxy.Instance.GetPieceInstance(uqid).SelectPiece();
            }

            var p = PlayerUI.Instance.GetBackStagePieceByUqID(uqid);

            if (p == null)
            {
                return false;
            }

            if (p.IsLock)
            {
                return false;
            }

            // Counted as success so that callers still run their follow-up, such as RemoveCursor.
            if (!CanSelectPiece)
            {
                return true;
            }

            IBattleCard battleCard = BackstagePresentation.PlayerBS.SelectGameFigure(uqid);

            if (battleCard == null)
            {
                return false;
            }

            // After a selection, the puttable-cell colours and the confuse display are refreshed
            // for the chosen card.
            ComboablePresentation.UpdateCellColor(battleCard);
            ConfusePresentation.Update(battleCard.UqId);

            if (this.selectedCallback != null)
            {
                this.selectedCallback(this, p);
            }

            return true;
        }

        public void AddSelectedCallback(Action<PieceInteraction, IBackStagePiece> callback)
        {
            this.selectedCallback = callback;
        }

        public void RemoveSelectedCallback()
        {
            this.selectedCallback = null;
        }

        protected void ShowCharaDetail(SummonsRegistory summonsRegistory)
        {
            this.ShowCharaDetail(this.UqId, summonsRegistory);
        }

        protected virtual void ShowCharaDetail(string uqid, SummonsRegistory summonsRegistory)
        {
            CharaDetailPresentation.Show(uqid, summonsRegistory);
        }

        protected void HideCharaDetail()
        {
            CharaDetailPresentation.Hide();
        }

        #endregion
        public bool Receivable { get { return true; } }

        /// <summary>
        /// Nothing is handled locally. The mediator delivers the message back to Receive on its
        /// colleagues, this one included.
        /// </summary>
        public void SendMessage(ITouchMessage message)
        {
            TouchEventMediator.Instance.Listen(message);
        }

        public virtual void Receive(ITouchMessage message)
        {
            // Messages go to every colleague, so each piece drops the ones that another piece
            // sent.
            if (!(message.Colleague is PieceInteraction) || (PieceInteraction)message.Colleague != this) return;

            if (message.TouchEvent == BattleUIEvent.OpenCharaDetail)
            {
                // While chat is open, long presses do not open the detail panel.
                if (!ChatPresentation.IsChatOpened)
                {
                    this.ShowCharacterDetailPanel(message);
                }
            }
            else if (message.TouchEvent == BattleUIEvent.CloseCharaDetail)
            {
                this.HideCharaDetail();
            }
            else if (message.TouchEvent == BattleUIEvent.Destroy)
            {
                this.DestroyColleague();
            }
        }

        /// <summary>
        /// Runs on BattleUIEvent.Destroy. The proxy keeps this entry until the component's
        /// OnDestroy removes it.
        /// </summary>
        public void DestroyColleague()
        {
            this.UnListenEvents();
            TouchEventMediator.Instance.RemoveColleague(this);
        }

        protected abstract void ShowCharacterDetailPanel(ITouchMessage message);
    }
}

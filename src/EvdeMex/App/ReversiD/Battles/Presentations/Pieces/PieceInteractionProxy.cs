/*
 * Lazily created singleton registry of every live piece interaction, which also acts as a mediator
 * colleague. Each PieceInteraction adds itself in Awake and removes itself in OnDestroy, and each
 * entry is wrapped with a backstage flag and an index. The typed lists are rebuilt from _pieceList
 * on every property access, so each query works on a fresh snapshot. It sends bulk operations to
 * all pieces, such as enabling them, clearing callbacks and deselecting. On the Destroy event it
 * empties itself and drops the singleton, so the next Instance access builds a new proxy that
 * registers with the mediator again.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Event;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations.Pieces
{
    /// <summary>
    /// BackStage decides which typed list includes the entry. Board entries keep the default Index
    /// of -1.
    /// </summary>
    class PieceInteractionValueObject
    {
        public PieceInteractionValueObject(IPieceInteraction interaction, bool backstage, int index = -1)
        {
            this.Interaction = interaction;
            this.BackStage = backstage;
            this.Index = index;
        }

        public IPieceInteraction Interaction { get; private set; }
        public bool BackStage { get; private set; }
        public int Index { get; private set; }
    }

    /// <summary>
    /// Status becomes the piece's enabled flag. GameMaster can be null, as EndGameState passes it.
    /// </summary>
    public class PieceMessage
    {
        public PieceMessage(GameMaster gameMaster, bool status)
        {
            this.GameMaster = gameMaster;
            this.Status = status;
        }
        public GameMaster GameMaster { get; private set; }
        public bool Status { get; private set; }
    }

    public class PieceInteractionProxy : IColleague
    {
        static PieceInteractionProxy _instance;
        private List<PieceInteractionValueObject> _pieceList;

        /// <summary>
        /// The mediator registration happens on construction, that is, on the first Instance
        /// access.
        /// </summary>
        public PieceInteractionProxy()
        {
            TouchEventMediator.Instance.AddColleague(this);
            this.Reset();
        }
        private List<PieceInteraction> PieceList
        {
            get
            {
                List<PieceInteraction> res = new List<PieceInteraction>();
                // The casts hold because AddPieceInteraction only stores the two exact subclass
                // types.
                _pieceList.ForEach(p => res.Add((PieceInteraction)p.Interaction));
                return res;
            }
        }
        private List<PieceOnBoardInteraction> PieceOnBoardList
        {
            get
            {
                List<PieceOnBoardInteraction> res = new List<PieceOnBoardInteraction>();
                _pieceList.ForEach(p => { if(!p.BackStage) res.Add((PieceOnBoardInteraction)p.Interaction); });
                return res;
            }
        }
        private List<PieceOnBackstageInteraction> PieceOnBackstageList
        {
            get
            {
                List<PieceOnBackstageInteraction> res = new List<PieceOnBackstageInteraction>();
                _pieceList.ForEach(p => { if(p.BackStage) res.Add((PieceOnBackstageInteraction)p.Interaction); });
                return res;
            }
        }
        public static PieceInteractionProxy Instance
        {
            get
            {
                if( _instance == null ) _instance = new PieceInteractionProxy();
                return _instance;
            }
        }

        private void Reset()
        {
            this._pieceList = new List<PieceInteractionValueObject>();
        }

        /// <summary>
        /// The check compares exact types, so instances of any other type, including further
        /// subclasses of these two, are not recorded. A backstage piece's Index is read at
        /// registration time, during its Awake.
        /// </summary>
        public void AddPieceInteraction(IPieceInteraction piece)
        {
            Type t = piece.GetType();
            if (t == typeof(PieceOnBoardInteraction))
            {
                this.AddPiece(new PieceInteractionValueObject(piece, false), piece);
            }
            else if (t == typeof(PieceOnBackstageInteraction))
            {
                this.AddPiece(new PieceInteractionValueObject(piece, true, ((PieceOnBackstageInteraction)piece).Index), piece);
            }
        }

        private void AddPiece(PieceInteractionValueObject vo, IPieceInteraction piece)
        {
            this._pieceList.Add(vo);
        }

        public void RemoveAllSelectedCallback()
        {
            this.PieceList.ForEach(interaction => interaction.RemoveSelectedCallback());
        }

        /// <summary>
        /// Pieces are enabled again when a CloseMenuPallet message arrives.
        /// </summary>
        public void EndGameState()
        {
            // すべての操作を受け付けなくする
            this.SetEnabledAllPiece(new PieceMessage(null, false));
        }

        #region vision

        /// <summary>
        /// The detail entry is unregistered first. Destroying only the component, not its
        /// GameObject, runs that component's OnDestroy, which removes it from this list through
        /// DestroyPiece.
        /// </summary>
        public void DestoryBoardPieceInteraction(GameObject piece, SummonsRegistory summonsRegistory)
        {
            if (this._pieceList == null) return;
            if (this.PieceOnBoardList.Count == 0) return;
            PieceOnBoardInteraction interacton = this.PieceOnBoardList.FirstOrDefault(p => p.gameObject == piece);
            if (interacton == null) return;
            CharaDetailPresentation.UnRegister(interacton.UqId, summonsRegistory);
            UnityEngine.Object.Destroy(interacton);
        }

        #endregion
        #region getter

        // Editor上のゲーム中に、間違って対戦相手のポップアップが出ないかチェックするためのデータ
        public List<GameObject> HitAreas
        {
            get
            {
                // PieceList is never null, since it is always built fresh. An empty registry
                // yields an empty list.
                if (this.PieceList == null || this.PieceList.Count == 0) return new List<GameObject>();
                List<GameObject> res = this.PieceList.Select(p => p.gameObject).ToList();
                // Sorting by name keeps the order stable, so lists from different runs can be
                // compared.
                res.Sort((GameObject a, GameObject b) => string.Compare(a.name, b.name));
                return res;
            }
        }

        public PieceInteraction GetInstanceByUqid(string uqid)
        {
            return this.PieceList == null ? null : this.PieceList.FirstOrDefault(pi => pi.UqId == uqid);
        }

        /// <summary>
        /// Searches backstage pieces only and returns the first one whose Index matches, or null.
        /// </summary>
        public PieceInteraction GetInstanceByIndex(int idx)
        {
            return this.PieceOnBackstageList == null ? null : this.PieceOnBackstageList.FirstOrDefault(pi => pi.Index == idx);
        }
        #endregion

        public void SetEnabledAllPiece(PieceMessage message)
        {
            this.PieceList.ForEach(p => p.SetEnabled(message));
        }

        /// <summary>
        /// Matches by reference. An interaction that is not in the list is ignored.
        /// </summary>
        public void DestroyPiece(IPieceInteraction piece)
        {
            var vo = this._pieceList.FirstOrDefault(_vo => _vo.Interaction == piece);
            if (vo != null)
            {
                this._pieceList.Remove(vo);
            }
        }

        public bool HasPiece(string uqid)
        {
            // A null or empty id counts as present. Any other id must belong to a backstage piece,
            // and board pieces are not checked.
            return string.IsNullOrEmpty(uqid) || this.PieceOnBackstageList.Any(p => p.UqId == uqid);
        }

        public PieceOnBackstageInteraction GetPieceInstance(string uqid)
        {
            // Returns null when no backstage piece has that id.
            return this.PieceOnBackstageList.Find(p => p.UqId == uqid);
        }

        public void DeselectPieceAll()
        {
            this.PieceOnBackstageList.ForEach(p => p.DeselectPiece());
        }

        #region IColleague

        public bool Receivable { get { return true; } }

        /// <summary>
        /// Does nothing, because the proxy only receives messages.
        /// </summary>
        public void SendMessage(ITouchMessage message = null) { }

        public void Receive(ITouchMessage message)
        {
            if (message.TouchEvent == BattleUIEvent.CloseMenuPallet)
            {
                // Closing the menu pallet re-enables every piece and passes along the message's
                // GameMaster.
                this.SetEnabledAllPiece(new PieceMessage(message.GameMaster, true));
            }
            else if (message.TouchEvent == BattleUIEvent.Destroy)
            {
                this.DestroyColleague();
            }
        }

        public void DestroyColleague()
        {
            this.Reset();
            TouchEventMediator.Instance.RemoveColleague(this);
            // Clearing the singleton means the next Instance access creates a fresh proxy, for
            // example when a new piece runs Awake.
            _instance = null;
        }

        #endregion
    }
}

/*
 * Runs the turn-by-turn message exchange of a PvP match through a shared, swappable sequence
 * object. The static Instance holds either an online or an offline-opponent implementation, and
 * ChangeState swaps it. Game_TurnOwner and Game_Opponent build each turn from the abstract steps a
 * subclass supplies. They store the resulting routine in _processing after calling StopProcess on
 * the previous one.
 */
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.PvPs
{
	public abstract class PvPSequence : IPvPSequence
	{
		public static IPvPSequence Instance
		{
			get
			{
				// Created on first use as the online implementation, including after Destroy has
				// cleared it.
				if (PvPSequence._state == null)
				{
					PvPSequence.ChangeState(PvPSequence.PvPOpponentState.ONLINE);
				}
				return PvPSequence._state;
			}
		}

		public static void ChangeState(PvPSequence.PvPOpponentState s)
		{
			switch (s)
			{
			case PvPSequence.PvPOpponentState.ONLINE:
				PvPSequence._state = new Opponent_Online();
				break;
			// BUSY maps to Opponent_Offline.
			case PvPSequence.PvPOpponentState.BUSY:
				PvPSequence._state = new Opponent_Offline();
				break;
			}
		}

		public static void DisconnectOpponent(PvPPlayConnection playServer)
		{
			// Switches the shared sequence to the offline-opponent implementation; later Instance
			// reads return the new object.
			PvPSequence.ChangeState(PvPSequence.PvPOpponentState.BUSY);
		}

		public virtual void Destroy()
		{
			// With the static state cleared, the next Instance access builds a new online
			// sequence.
			PvPSequence._state = null;
			this.StopProcess();
		}

		protected void StopProcess()
		{
			if (this._processing == null)
			{
				return;
			}
			Routine2 routine = this._processing as Routine2;
			if (routine == null)
			{
				UnityUtils.StopCoroutine(routine);
			}
			else
			{
				routine.Stop();
			}
			// Cleared so that a second StopProcess call returns early.
			this._processing = null;
		}

		public IEnumerator Game_TurnOwner(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_allowInput, Func<IPlaceCommand> timeout, Action callback_acceptPutPiece, Action callback_acceptTimeout)
		{
			// Stopping first keeps a previous turn's routine from running alongside the new one.
			this.StopProcess();
			this._processing = Routine2.Serial(new IEnumerator[]
			{
				Routine2.Lazy(() => this.LetMeStartInput(playServer, callback_allowInput)),
				Routine2.Lazy(() => new PvPCountDown().CountDown(cmd)),
				Routine2.Lazy(() => cmd.HasCommand ? this.LetMePutPiece(playServer, cmd, callback_acceptPutPiece) : this.TellTimeout(playServer, timeout, callback_acceptTimeout))
			});
			return this._processing;
		}

		public IEnumerator Game_Opponent(PvPPlayConnection playServer, IPlaceCommand cmd)
		{
			this.StopProcess();
			// On the opponent's turn, the waiting indicator is shown, then the routine waits for
			// the opponent's start message and then its placement message.
			this._processing = Routine2.Serial(new IEnumerator[]
			{
				Routine2.Func(delegate
				{
					((PlayerUI)PlayerUI.Instance).ShowWaitingOpponent();
				}),
				Routine2.Lazy(() => this.AcceptStartInput(playServer)),
				Routine2.Lazy(() => this.AcceptPutPiece(playServer, cmd))
			});
			return this._processing;
		}

		/// <summary>
		/// Message steps that each state class implements; the protected ones are the steps the two
		/// Game_ routines are built from.
		/// </summary>
		public abstract IEnumerator PreparingMessage(PvPPlayConnection playServer, JSONClass message, Action callback);

		public abstract IEnumerator AcceptPreparingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent);

		public abstract IEnumerator SendStartingMessage(PvPPlayConnection playServer, JSONClass message, Action callback);

		public abstract IEnumerator AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent);

		protected abstract IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null);

		protected abstract IEnumerator AcceptStartInput(PvPPlayConnection playServer);

		protected abstract IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_acceptPutPiece);

		protected abstract IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd);

		protected abstract IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout, Action callback_acceptTimeout);

		/// <summary>
		/// The shared current sequence, set by ChangeState and cleared by Destroy.
		/// </summary>
		protected static IPvPSequence _state;

		/// <summary>
		/// The routine of the last Game_ call on this instance; the next Game_ call stops and
		/// replaces it.
		/// </summary>
		protected IEnumerator _processing;

		public enum PvPOpponentState
		{
			ONLINE,
			BUSY
		}
	}
}

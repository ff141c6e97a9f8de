/*
 * Presentation visitor for tutorial battles. It passes each presentation through GetRoutine, which
 * returns it as is, before queuing it with the base visitor. The class also holds stage-keyed
 * tutorial checks and coroutines that pause a presentation around a tutorial panel. Each check
 * needs its tutorial bit to still be pending plus a fixed area and stage ID; some also look at the
 * placed skill and whose turn it is. The coroutines wait on a local flag that the panel's close
 * callback clears, and interaction is started while the panel is up.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	public class TutorialPresentationVisitor : PresentationVisitor
	{
		public TutorialPresentationVisitor(int waveId, IFlipLines fList, bool isPlayersTurn, bool isDrawPhase) : base(waveId, fList, isPlayersTurn, isDrawPhase)
		{
			// The environment is read once here. If BattleEnvironment.Instance is not an
			// IBattleEnv, the as cast leaves _battleEnv null, and the checks dereference it
			// whenever their tutorial bit is still pending.
			this._battleEnv = (BattleEnvironment.Instance as IBattleEnv);
		}

		public override void AddPresentation(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
		{
			IEnumerator presentation2 = this.GetRoutine(at, presentation, turnCount, visitor);
			// The base visitor stores the routine GetRoutine returns, not the presentation passed
			// in.
			base.AddPresentation(at, presentation2, turnCount, visitor);
		}

		private IEnumerator GetRoutine(string at, IEnumerator presentation, int turnCount, RoutingVisitor visitor)
		{
			return presentation;
		}

		/// <summary>敵の毒スキル発動時。</summary>
		private bool NeedPoisonTutorial(RoutingVisitor visitor)
		{
			// True only while BATTLE_1 is pending, in area 1 stage "1-1", on the opponent's turn,
			// and when the placed skill passes the PS_S verification.
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_1) && this._battleEnv.AreaID == 1 && this._battleEnv.StageID == "1-1" && visitor.MVisitor.PlacedSkill != null && SkillUtils.SkillVerification(visitor.MVisitor.PlacedSkill, SkillVerificationType.PS_S) && !visitor.MVisitor.IsPlayersTurn;
		}

		/// <summary>プレイヤーの属性マスへ変化する時。</summary>
		private bool NeedAttributeCellTutorial()
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_2) && this._battleEnv.AreaID == 1 && this._battleEnv.StageID == "1-4";
		}

		/// <summary>敵がトラップスキルを発動時</summary>
		private bool NeedSetTrapTutorial(RoutingVisitor visitor)
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_3) && this._battleEnv.AreaID == 2 && this._battleEnv.StageID == "2-1" && visitor.MVisitor.PlacedSkill != null && visitor.MVisitor.PlacedSkill.IsTrap && !visitor.MVisitor.IsPlayersTurn;
		}

		/// <summary>プレイヤーのターン、敵のマスを踏んだ時。</summary>
		private bool NeedInvokeTrapTutorial(RoutingVisitor visitor)
		{
			// Requires BATTLE_3 to be cleared already, so on this stage this panel can only come
			// after the set-trap one, and only on the player's turn.
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_4) && this._battleEnv.AreaID == 2 && this._battleEnv.StageID == "2-1" && visitor.MVisitor.IsPlayersTurn && !MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_3);
		}

		/// <summary>回復影響下マスへ変化した時。</summary>
		private bool NeedHealCellTutorial()
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_5) && this._battleEnv.AreaID == 2 && this._battleEnv.StageID == "2-3";
		}

		/// <summary>継続ダメージ下マスへ変化した時。</summary>
		private bool NeedDamageCellTutorial()
		{
			return MainBattleBridge.NeedTutorial(TutorialStatusBit.BATTLE_6) && this._battleEnv.AreaID == 2 && this._battleEnv.StageID == "2-4";
		}

		private IEnumerator PoisonTutorial(IEnumerator presentation)
		{
			// Panel after the presentation: the presentation and then the panel are chained on a
			// separate coroutine. This routine only checks the flag, once per frame, until the
			// panel closes.
			bool waitingPanel = true;
			UnityUtils.StartCoroutine((IEnumerator)Routine.Serial(new IEnumerator[]
			{
				presentation,
				Routine2.Func(delegate
				{
					UniSWFUtils.StartInteraction();
					MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_1, delegate
					{
						// This is the only place the flag is cleared, so the routine keeps waiting
						// until the panel calls back.
						waitingPanel = false;
						UniSWFUtils.StopInteraction();
					}, 1f);
				})
			}));
			while (waitingPanel)
			{
				yield return null;
			}
			yield break;
		}

		private IEnumerator AttributeCellTutorial(IEnumerator presentation)
		{
			// Panel before the presentation: interaction starts and the panel opens first. The
			// presentation runs only after the panel's callback clears the flag.
			UniSWFUtils.StartInteraction();
			bool waitingPanel = true;
			MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_2, delegate
			{
				waitingPanel = false;
				UniSWFUtils.StopInteraction();
			}, 1f);
			while (waitingPanel)
			{
				yield return null;
			}
			// Yielding the started coroutine means this routine finishes only when the
			// presentation does.
			yield return UnityUtils.StartCoroutine(presentation);
			yield break;
		}

		private IEnumerator SetTrapTutorial(IEnumerator presentation)
		{
			bool waitingPanel = true;
			// Same order as AttributeCellTutorial, but with the BATTLE_3 panel.
			UniSWFUtils.StartInteraction();
			MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_3, delegate
			{
				waitingPanel = false;
				UniSWFUtils.StopInteraction();
			}, 1f);
			while (waitingPanel)
			{
				yield return null;
			}
			yield return UnityUtils.StartCoroutine(presentation);
			yield break;
		}

		private IEnumerator InvokeTrapTutorial(IEnumerator presentation)
		{
			bool waitingPanel = true;
			// Same order as PoisonTutorial: the BATTLE_4 panel opens only after the presentation
			// has run.
			UnityUtils.StartCoroutine((IEnumerator)Routine.Serial(new IEnumerator[]
			{
				presentation,
				Routine2.Func(delegate
				{
					UniSWFUtils.StartInteraction();
					MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_4, delegate
					{
						waitingPanel = false;
						UniSWFUtils.StopInteraction();
					}, 1f);
				})
			}));
			while (waitingPanel)
			{
				yield return null;
			}
			yield break;
		}

		private IEnumerator HealCellTutorial(IEnumerator presentation)
		{
			// Same order as AttributeCellTutorial, but with the BATTLE_5 panel.
			UniSWFUtils.StartInteraction();
			bool waitingPanel = true;
			MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_5, delegate
			{
				waitingPanel = false;
				UniSWFUtils.StopInteraction();
			}, 1f);
			while (waitingPanel)
			{
				yield return null;
			}
			yield return UnityUtils.StartCoroutine(presentation);
			yield break;
		}

		private IEnumerator DamageCellTutorial(IEnumerator presentation)
		{
			// Same order as AttributeCellTutorial, but with the BATTLE_6 panel.
			UniSWFUtils.StartInteraction();
			bool waitingPanel = true;
			MainBattleBridge.CreateTutorialPanel(TutorialStatusBit.BATTLE_6, delegate
			{
				waitingPanel = false;
				UniSWFUtils.StopInteraction();
			}, 1f);
			while (waitingPanel)
			{
				yield return null;
			}
			yield return UnityUtils.StartCoroutine(presentation);
			yield break;
		}

		/// <summary>
		/// Set once in the constructor; the checks read area and stage IDs from it.
		/// </summary>
		private IBattleEnv _battleEnv;
	}
}

/*
 * Describes the object carried through the presentation of one turn. It holds references to the
 * piece, character and attack display views, the placement location and flip lines, and a combo
 * count. It also holds Routine2 task queues for protection, counter, trap, avoid and teardown
 * effects. The Add methods feed IEnumerator coroutines into those queues, and the Wait methods
 * return coroutines a caller can yield on. Clock bomb traps are tracked by adding and removing
 * ISkill entries.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface IPresentationVisitor
	{
		// 個別ビューへの参照
		// presentation view
		GamePiece Piece { get; set; }
		GameChara Chara { get; set; }
		ATKDisplay ATKDisp { get; set; }

		// 演出系のメタ情報
		Routine2 Presentation { get; }
		ILocation Location { get; }
		IFlipLines Flist { get; }
		int ComboCount{ get; set; }

		// 防御スキル＆反撃スキルの演出タスク
		// 投げるだけでいい
		Routine2 PhysicalProtectionTrapTask { get; }
		Routine2 PhysicalCounterDamageTask { get; }
		Routine2 PhysicalCounterTrapTask { get; }
		Routine2 SkillProtectionTask { get; }
		Routine2 SkillCounterDamageTask { get; }
		Routine2 SkillCounterTrapTask { get; }
		bool HasPhysicalCounterDamageTask { get; }
		bool HasPhysicalTrapTask { get; }

		/// <summary>
		/// [一時的]演出的に攻撃回避した扱い
		/// </summary>
		/// <value><c>true</c> if has physical protection; otherwise, <c>false</c>.</value>
		bool HasPhysicalProtection { get; set; }

		// 行動妨害の演出タスク
		// 入れると出る止まる
		Routine2 AvoidTask_Trap { get; }
		Routine2 AvoidTask { get; }
		Routine2 TearDownTask { get; }
		/// <summary>
		/// Maps each board location to a list of routines. SetHock_5A below takes one routine for
		/// one location.
		/// </summary>
		Dictionary<ILocation, List<Routine2>> Hock_5A{ get; set; }

		bool IsPlayersTurn { get; }
		bool HasLastShooting { get; set; }
		bool HasComboVoice { get; set; }
		Routine2 TurnCompleteTask { get; set; }
		bool IsSummoning { get; set; }
		string ForceEntrieUqID { get; set; }
		float ATK_SKILL_Delay { get; }

		//skill保護演出系リクエスト
		ProtectionType ReqCounterPresentation { get; }

		List<string> InvokedATKCounter{ get; }
		List<string> InvokedATKPieceCounter{ get; }

		void AddPresentation(string name, IEnumerator enumerator, int turnCount, RoutingVisitor visitor);

		void AddSkillProtectionTask(params IEnumerator[] tasks);

		// 入れると出る止まる
		void AddPhysicalProtectionTrapTask(params IEnumerator[] tasks);

		// 混み合っていたら演出重複してもかまわない
		void AddPhysicalCounterDamageTask(params IEnumerator[] tasks);
		void AddSkillCounterDamageTask(params IEnumerator[] tasks);

		// 入れると出る止まる
		// countされるpiece top
		// コールドウォール

		void AddPhysicalCounterTrapTask(params IEnumerator[] tasks);
		// 行動妨害演出
		// carbuncle_pink
		// 入れると出る止まる
		void AddSkillCounterTrapTask(params IEnumerator[] tasks);



		void AddPoisonTask(IEnumerator task);

		/// <summary>
		/// The delay read from ATK_SKILL_Delay is set from a RoutingVisitor, not from a number.
		/// </summary>
		void SetATK_SKILL_Delay (RoutingVisitor rVisitor);

		void SetReqCounterPresentation (ProtectionType pType);

		void SetHock_5A (ILocation location, Routine2 routine);


		// =-=-=-=-=-=-=-=-=-=-=-=-
		// Clock Bomb
		// =-=-=-=-=-=-=-=-=-=-=-=-
		void AddProcessingPieceCounterTrapPresentation(ISkill skill);
		/// <summary>
		/// Unlike its pair, this name starts with a lower-case letter, and callers must use that
		/// exact spelling.
		/// </summary>
		void removeProcessingPieceCounterTrapPresentation (ISkill skill);

		IEnumerator WaitPieceCounterTrapTask ();
		IEnumerator WaitPieceCounterEffects ();
	}

}

/*
 * Describes the battle screen around the board: the HP bar, the status displays and the backstage
 * pieces. It provides effects for attack bonuses, confusion, auras, protection, undead and curses.
 * Pieces are added with full card and skill data, then looked up, locked or removed by unique id
 * or by skill unique id. Most effects are coroutines that the caller must run, while Reset and the
 * clear and hide calls return at once.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public interface IBattleUI
	{
		HpBar Hpbar { get; }

		List<BackStageStatusDisplay> StatusDisplays { get; }

		SkillIcon_Status Icon_status { get; }

		float Slide{ set; get; }

		IList<IBackStagePiece> BackStagePieces {get;}

		Vector2 GuideRange {
			get;
		}

		void Reset ();

		IEnumerator SetATKBonus (Dictionary<BackStageStatusDisplay, float> bonus, ExpressionType type);

		IBackStagePiece GetBackStagePieceBySkillUqId (string auraUqId);
		
		IBackStagePiece GetBackStagePieceByUqID (string uqid);

		void RemoveBackStagePiece (string uqid);


		void RemoveBackStagePieceAll ();

		IBackStagePiece LockPiecesExcept(string uqid, bool useIcon=true);

		void UnLockPieces();

		IEnumerator UpdateConfuseEffect (List<string> confusedUqId);
		void HideConfuseEffect ();

		/// <summary>
		/// AddAuraDisplay takes both the aura id and its unique id. HideAuraDisplayAll takes
		/// neither and acts on all auras at once.
		/// </summary>
		IEnumerator AddAuraDisplay(string auraID, string auraUqId);
		void HideAuraDisplayAll();

		IEnumerator AddKeepProtection (ISkill skill);
		IEnumerator RemoveKeepProtection (ISkill skill);
		IEnumerator RemoveDeadProtection ();
		void ClearProtection ();

		IEnumerator AddProtectionEffect (ProtectionType type, bool isCounter);

		IEnumerator AddUndeadEffect (ISkill skill);
		IEnumerator RemoveUndeadEffect (ISkill skill);
		IEnumerator RefreshUndeadEffect ();
		/// <summary>
		/// This method takes no secondary skill unique id, matching IBackStagePiece, which exposes
		/// only SkillUqId_Primary.
		/// </summary>
		IBackStagePiece AddBackStagePiece (Region region, string assetID, string voiceID, string uqid, Tribe tribe, bool isLeader, bool isHelper, int lv, string skillID_primary, int skillLv_primary, int skillLvMax_primary, string skillUqId_primary, string skillID_secondary, int skillLv_secondary, int skillLvMax_secondary, int atk, float buffBonus, float debuffBonus, int emptySlotIndex);

		IEnumerator ShowPieceByCardUqId (string cardUqId, bool reqPopupAnim, float delay, bool withSE, bool withRichVoice);
		IEnumerator ShowAllPieces (bool reqPopupAnim, bool withSE, bool withVoice=true);

		IEnumerator Win ();
		IEnumerator Lose ();

		IEnumerator CurseEffect (string targetUqId, int curseDamage, int curseAmount);

		IEnumerator ShiftCurseEffect (string targetUqId, int shiftCurseAmount);
	}
}

/*
 * Describes one backstage piece view that can be prevented, confused and cursed. It exposes its
 * asset, card and primary skill ids and its tribe. It offers coroutines for selecting, showing,
 * winning and losing, plus aura control.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Battles.Views
{
	public interface IBackStagePiece :
		ICanPrevent,
		ICanConfuse,
		ICanCursed
	{
		string AssetId{get;}
		string CardUqId{ get; }
		string SkillUqId_Primary { get; }
		Tribe Tribe{ get;}
		IEnumerator Select ();
		IEnumerator UnSelect ();
		IEnumerator BuildTumbnail ();
		IEnumerator Show (float delay, bool reqPopupAnim, bool withSE);
		void ShowAura ();
		void HideAura ();

		IEnumerator Win();
		IEnumerator Lose();

		void AddAuraNameDisplay (SkillNameDisplay disp);
		void Destroy ();
	}
}

/*
 * Extends a display and HP bar effector into a positionable damage display. It swaps between
 * poison and heal as coroutines, carries a named label, adds protection amounts and holds
 * expression displays by type.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface IDamageDisplay : IDisplay, IHpBarEffector
	{
		void SetPosition(float x, float y);

		IEnumerator PoisonToHeal();
	    IEnumerator HealToPoison();

		bool HasLabel { get; }
		void AddLabel(IDisplay label, string labelName);
		void RemoveLabel();
		IEnumerator Show_Label();
		IEnumerator HideLabel();
		void AddProtection(float protection);
		void AddProtection_For_Undead_Convert (float protection_for_undead_convert);
		bool HasExpression (ExpressionType exprType);
		IExpressionDisplay AddExpression (ExpressionType exprType);
		IExpressionDisplay GetExpression (ExpressionType exprType);
	}
}

/*
 * Describes an effect whose value is worked out while it plays. Calc runs it as a coroutine, and
 * expression displays are attached and looked up by type.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.ViewModels;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	/// <summary>
	/// 演出中に数値計算されるべき演出。増加分を外部から指定できない
	/// </summary>
	public interface ICalculatable
	{
		IEnumerator Calc(int forceFinalValue = -1);
		bool IsCalcurating { get; }

		bool HasExpression (ExpressionType exprType);
		IExpressionDisplay GetExpression (ExpressionType exprType);
		IExpressionDisplay AddExpression (ExpressionType exprType);

		void Reset();
	}
}

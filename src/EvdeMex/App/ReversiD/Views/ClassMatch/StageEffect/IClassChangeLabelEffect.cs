/*
 * Starts a label animation, given an action to call on completion.
 */
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using System;

namespace EvdeMex.App.ReversiD.Views.ClassMatch.StageEffect
{
	public interface IClassChangeLabelEffect
	{
		void StartAnimation(Action completion);
	}
}

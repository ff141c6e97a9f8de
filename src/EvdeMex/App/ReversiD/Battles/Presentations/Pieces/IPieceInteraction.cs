using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations.Pieces
{
	// movieclipの表示と挙動部品をくみ上げ合える状態にする拡張を考慮した整理
	public interface IPieceInteraction
	{
		//@see PieceMessage
		void SetEnabled (PieceMessage message);
	}
}

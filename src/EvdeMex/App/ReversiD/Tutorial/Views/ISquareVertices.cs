/*
 * Exposes a VerticalObject and twenty-four Vector3 corner getters: TL, TR, BL and BR in three
 * plain sets and three Round sets, with the later sets suffixed 2 and 3. A Round float completes
 * the interface.
 */
using pumpkin.events;
using pumpkin.utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
	internal interface ISquareVertices
	{
		VerticalObject GetVO();
        Vector3 GetTL();
        Vector3 GetTR();
        Vector3 GetBL();
        Vector3 GetBR();
		Vector3 GetTL2();
        Vector3 GetTR2();
        Vector3 GetBL2();
        Vector3 GetBR2();
		Vector3 GetTL3();
        Vector3 GetTR3();
        Vector3 GetBL3();
        Vector3 GetBR3();
		Vector3 GetRoundTL();
		Vector3 GetRoundTR();
		Vector3 GetRoundBL();
		Vector3 GetRoundBR();
		Vector3 GetRoundTL2();
		Vector3 GetRoundTR2();
		Vector3 GetRoundBL2();
		Vector3 GetRoundBR2();
		Vector3 GetRoundTL3();
		Vector3 GetRoundTR3();
		Vector3 GetRoundBL3();
		Vector3 GetRoundBR3();
		float Round{ get; }
	}
}

using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Presentations
{
	/// <summary>
	/// ゲームオブジェクト次元＆幾何的次元で使われる子導出
	/// </summary>
	public interface IGameObjectContainer
	{
		//直下にAnimationControllerを持つ(3dviewの基底)
		List<GameObject> Children { get; }
	}
}

/*
 * Returns the first listed child whose name matches exactly, or null if none matches.
 */
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.UGUI
{
	/// <summary>
	/// 子GameObjectへのアクセスを集約するUIを格納しただけの入れ物
	/// </summary>
	public class ChildContainer : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] m_Childs;
		
		
		/// <summary>
		/// 名前で子GameObjectを取得する
		/// </summary>
		public GameObject GetChildByName (string name)
		{
			var v = Array.Find (m_Childs, (c) => c.name == name);
			return v;
		}
	}
}
